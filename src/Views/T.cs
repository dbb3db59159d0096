/*
 * Returns the string stored under a resource key, preferring a Windows-specific entry on Windows,
 * and passes it through Plateforme.AvecCmd.
 */
using System;
using Avalonia.Markup.Xaml;
using DalsaLix.Services;

[assembly: Avalonia.Metadata.XmlnsDefinition("https://github.com/avaloniaui", "DalsaLix.Views")]

namespace DalsaLix.Views;

internal class T : DalsaLix.T
{
    public T(string nom) => Nom = nom;

    public string Nom { get; set; }

    public object ProvideValue(IServiceProvider serviceProvider)
    {
        var r = DalsaLix.T.ResourceManager;
        // On Windows the key with "Windows" appended is tried first. Elsewhere brut starts null,
        // so only the plain key is used.
        var brut = OperatingSystem.IsWindows()
            ? r.GetString(Nom + "Windows", System.Globalization.CultureInfo.CurrentUICulture)
            : null;
        // If neither key has an entry, the key itself is used: Nom "Save" with no entry yields
        // "Save".
        brut ??= r.GetString(Nom, System.Globalization.CultureInfo.CurrentUICulture) ?? Nom;
        return Plateforme.AvecCmd(brut);
    }
}
