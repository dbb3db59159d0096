using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

public partial class ReglagesViewModel : ObservableObject
{
    /// <summary>0 = automatique, 1 = clair, 2 = sombre — l'ordre de <see cref="Themes"/>.</summary>
    [ObservableProperty] private int _themeIndex = (int)ReglagesShell.Lire().Theme;
    /// <summary>
    /// Each initializer reads the stored settings separately.
    /// </summary>
    [ObservableProperty] private bool _reduireTransparence = ReglagesShell.Lire().ReduireTransparence;

    public IReadOnlyList<string> Themes { get; } =
    [
        (OperatingSystem.IsWindows() ? T.Reg_ThemeAutoWindows : T.Reg_ThemeAuto),
        T.Reg_ThemeClair, T.Reg_ThemeSombre
    ];

    /// <summary>Choisir applique et retient le même jour : un réglage qui
    /// n'était que dans la fenêtre se perdait à sa fermeture.</summary>
    public void Enregistrer()
    {
        // Re-read the stored settings so fields this screen does not edit keep their saved values.
        var v = ReglagesShell.Lire() with
        {
            Theme = (ThemeShell)ThemeIndex,
            ReduireTransparence = ReduireTransparence
        };
        // Saved before applying, so the choice survives even if applying it fails.
        ReglagesShell.Ecrire(v);
        ApparenceShell.Appliquer(v);
    }
}
