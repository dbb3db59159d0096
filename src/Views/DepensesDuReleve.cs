using System.Globalization;
using Avalonia.Data.Converters;
using DalsaLix.Models;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>Le relevé, vu comme un dépouillement : l'argent qui en est sorti, classé par destination.</summary>
public class DepensesDuReleve : IValueConverter
{
    public static DepensesDuReleve Instance { get; } = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        MouvementBancaire m => DepenseReleve.De(m),
        LigneReleve l      => DepenseReleve.De(l.Mouvement),   // les lignes du relevé porté par la session : son contenu
        _ => null,
    };

    /// <summary>
    /// Returns the value unchanged; the spending view is never turned back into a movement.
    /// </summary>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => value;
}
