using System;
using System.Globalization;
using System.IO;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;

namespace DalsaLix.Views;

/// <summary>
/// Des octets d'image (la miniature d'une photo, le logo de la société) en image affichable ;
/// rien pour un tableau vide.
/// </summary>
public sealed class OctetsEnImage : IValueConverter
{
    public static OctetsEnImage Instance { get; } = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is byte[] { Length: > 0 } octets ? new Bitmap(new MemoryStream(octets)) : null;

    /// <summary>L'image ne se relit pas en octets : les liaisons vont de la donnée à l'écran.</summary>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
