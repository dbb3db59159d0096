/*
 * Binding converter that turns a string code or a TypeDocument into display text; any other value
 * passes through unchanged.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.Views;

/// <summary>
/// Convertit un code ou un type de document en libellé affichable.
/// </summary>
public sealed class CodeAffiche : IValueConverter
{
    public static CodeAffiche Instance { get; } = new();

    public object Convert(object? value, Type targetType, object? parameter,
        CultureInfo culture)
    {
        // Strings call Langues.Affichage with a null second argument; null falls to the last arm
        // and is returned as is.
        return value switch
        {
            string code => Langues.Affichage(code, null),
            TypeDocument type => TypeDocumentTexte.Libelle(type),
            _ => value!
        };
    }

    public object ConvertBack(object? value, Type targetType, object? parameter,
        CultureInfo culture)
    {
        // Nothing is converted back; the value is returned unchanged.
        return value!;
    }
}
