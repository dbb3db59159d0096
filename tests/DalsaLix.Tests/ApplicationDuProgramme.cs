using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;

namespace DalsaLix.Tests;

/// <summary>Le bureau classique du programme, où Fenetres trouve ses fenêtres, pour l'application sans écran
/// des tests ; AppBuilder ne le pose qu'avec son démarrage, d'où son champ.</summary>
static class BureauDeTest
{
    public static AppBuilder AvecBureau(this AppBuilder builder)
    {
        typeof(AppBuilder).GetField("_lifetime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
            .SetValue(builder, new ClassicDesktopStyleApplicationLifetime { ShutdownMode = ShutdownMode.OnExplicitShutdown });
        return builder;
    }

    /// <summary>Les fenêtres ouvertes de l'application.</summary>
    public static IReadOnlyList<Window> Ouvertes => ((IClassicDesktopStyleApplicationLifetime)Application.Current!.ApplicationLifetime!).Windows;
}

/// <summary>Les ressources et les styles du programme (icônes, thèmes, CelluleNombre…) que ses vues cherchent à
/// leur chargement, le temps d'un test.</summary>
sealed class ThemeDuProgramme : IDisposable
{
    readonly IResourceDictionary ressources;
    readonly List<Avalonia.Styling.IStyle> styles;

    public ThemeDuProgramme()
    {
        var app = new App();
        app.Initialize();
        (ressources, app.Resources) = (app.Resources, new ResourceDictionary());
        styles = [.. app.Styles];
        app.Styles.Clear();
        Application.Current!.Resources.MergedDictionaries.Add(ressources);
        Application.Current.Styles.AddRange(styles);
    }

    public void Dispose()
    {
        Application.Current!.Resources.MergedDictionaries.Remove(ressources);
        foreach (var style in styles) Application.Current.Styles.Remove(style);
    }
}
