using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Platform;

namespace DalsaLix.Services;

/// <summary>
/// Politique d’affichage de la surface des fenêtres : transparence, verre, thème imposés par
/// l’utilisateur. Point unique : c’est lui qui applique les
/// réglages lus à l’ouverture de la base, et à chaque changement dans la fenêtre Réglages.
/// </summary>
public static class ApparenceShell
{
    /// <summary>
    /// Read only once, on first use, and kept for the life of the process, so a later change of the
    /// system setting is not seen until restart; the transparency setting, by contrast, is read
    /// again on every call.
    /// </summary>
    private static readonly System.Lazy<bool> animationsReduites = new System.Lazy<bool>(DetecterAnimations);

    /// <summary>
    /// Si l’utilisateur a demandé la réduction des animations dans le système (macOS :
    /// défauts <c>com.apple.universalaccess reduceMotion</c>). Avalonia ne détecte pas ce
    /// réglage, qui n’existe pas chez tous les systèmes ; on le lit une fois au démarrage
    /// puis on le respecte sans l’imposer. Hors macOS ou en cas d’erreur : non.
    /// </summary>
    public static bool AnimationsReduitesParLeSysteme()
    {
        return animationsReduites.Value;
    }

    /// <summary>
    /// Si l’utilisateur a demandé la réduction de la transparence dans le système (macOS :
    /// défauts <c>com.apple.universalaccess reduceTransparency</c> à 1). Avalonia ne détecte pas
    /// ce réglage ; on le lit au <see cref="Appliquer"/> et on le rallie — le choix de
    /// l’utilisateur dans TelvaVel, lui, n’est jamais écrasé. Hors macOS ou en cas
    /// d’erreur : non.
    /// </summary>
    public static bool TransparenceReduiteParLeSysteme()
    {
        // Only macOS is queried; on every other system the answer is always false.
        if (!OperatingSystem.IsMacOS()) return false;
        try
        {
            using Process? processus = Process.Start(new ProcessStartInfo("/usr/bin/defaults", new[] { "read", "com.apple.universalaccess", "reduceTransparency" })
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            });
            // A process that fails to start or runs past two seconds counts as no request, so a
            // stalled defaults call never holds up the window for longer than that.
            if (processus == null || !processus.WaitForExit(2000)) return false;
            // Only the exact output 1 means reduced; an unset key writes to standard error, leaves
            // standard output empty and gives false.
            return processus.StandardOutput.ReadToEnd().Trim() == "1";
        }
        catch (Exception ex) when (ex is IOException or Win32Exception or InvalidOperationException)
        {
            // Only start and read failures are caught; any other exception still propagates to the
            // caller.
            return false;
        }
    }

    /// <summary>L’effet de verre est actif sauf si l’utilisateur ou le système demande de
    /// réduire la transparence, et seulement sur macOS ou sous Windows 11 (build 22000 et
    /// plus) — même politique au démarrage et au rechargement de la feuille,
    /// d’où cette décision commune.</summary>
    public static bool VerreActif(bool reduireReglage, bool reduireSysteme)
    {
        // Build 22000 is the threshold tested here; Windows versions below it and all other
        // systems get an opaque surface whatever the settings say.
        return !reduireReglage
            && !reduireSysteme
            && (OperatingSystem.IsMacOS()
                || (OperatingSystem.IsWindows() && Environment.OSVersion.Version.Build >= 22000));
    }

    /// <summary>Niveaux d’essai dans l’ordre de préférence ; sans verre, opaque seul.</summary>
    public static System.Collections.Generic.IReadOnlyList<Avalonia.Controls.WindowTransparencyLevel> Niveaux(bool verre)
    {
        // Without glass the list holds only None, so the window never tries a transparent level.
        if (!verre) return new[] { Avalonia.Controls.WindowTransparencyLevel.None };
        // AcrylicBlur is tried first everywhere; the fallback is Blur on macOS and Mica elsewhere.
        return OperatingSystem.IsMacOS()
            ? new[] { Avalonia.Controls.WindowTransparencyLevel.AcrylicBlur, Avalonia.Controls.WindowTransparencyLevel.Blur }
            : new[] { Avalonia.Controls.WindowTransparencyLevel.AcrylicBlur, Avalonia.Controls.WindowTransparencyLevel.Mica };
    }

    /// <summary>Le verre retenu à l’instant : les réglages hors base restent le foyer unique
    /// quand la base est fermée.</summary>
    public static bool VerreCourant() => VerreActif(ReglagesShell.Lire().ReduireTransparence, TransparenceReduiteParLeSysteme());

    /// <summary>Mapping du thème choisi vers la variante Avalonia ; « suivre le système » rend
    /// le thème de la plateforme.</summary>
    public static Avalonia.Styling.ThemeVariant Variante(ThemeShell theme)
    {
        return theme switch
        {
            ThemeShell.Clair => Avalonia.Styling.ThemeVariant.Light,
            ThemeShell.Sombre => Avalonia.Styling.ThemeVariant.Dark,
            _ => Avalonia.Styling.ThemeVariant.Default,
        };
    }

    /// <summary>Applique le thème choisi et fait suivre au cadre la surface retenue, verre ou
    /// opaque. Le thème et la transparence sont imposés par l’utilisateur, pas par le système.</summary>
    public static void Appliquer(ReglagesShell.Valeurs v)
    {
        // Without a running application there is nothing to apply to, so the call does nothing.
        if (!(Avalonia.Application.Current is { } app)) return;
        app.RequestedThemeVariant = Variante(v.Theme);
        bool verre = VerreActif(v.ReduireTransparence, TransparenceReduiteParLeSysteme());
        // Le filet sous l’ardoise suit la surface : chaque dictionnaire de thème, y compris ceux
        // chargés par un <ResourceInclude>, reçoit la variante du cadre qui convient.
        var dictionnaires = Themes(app)
            .SelectMany(t => t.Values)
            .OfType<Avalonia.Controls.ResourceDictionary>();
        foreach (Avalonia.Controls.ResourceDictionary d in dictionnaires)
        {
            // A dictionary that lacks the chosen source key keeps its current Cadre unchanged.
            if (d.TryGetValue(verre ? "CadreVerre" : "CadreOpaque", out object? valeur))
                d["Cadre"] = valeur;
        }
    }

    /// <summary>Les dictionnaires de thème de l’application et de ses dictionnaires fusionnés,
    /// ceux d’un <c>ResourceInclude</c> pris dans leur contenu chargé.</summary>
    private static System.Collections.Generic.IEnumerable<System.Collections.Generic.IDictionary<Avalonia.Styling.ThemeVariant, Avalonia.Controls.IThemeVariantProvider>> Themes(Avalonia.Application app)
    {
        // The application's own theme dictionaries come first, then those of each merged
        // dictionary.
        yield return app.Resources.ThemeDictionaries;
        foreach (Avalonia.Controls.IResourceProvider fournisseur in app.Resources.MergedDictionaries)
        {
            // An include is read through its loaded content, because the include itself holds no
            // theme dictionaries.
            Avalonia.Controls.IResourceProvider? charge = fournisseur is Avalonia.Markup.Xaml.Styling.ResourceInclude include
                ? include.Loaded
                : fournisseur;
            // Providers that are not resource dictionaries are skipped.
            if (charge is Avalonia.Controls.IResourceDictionary d)
                yield return d.ThemeDictionaries;
        }
    }

    /// <summary>Dit si, pour la variante donnée, un dictionnaire de thème fait renvoyer le
    /// <c>Cadre</c> au <c>CadreVerre</c>. Le filet diff ne montre la vitre
    /// que derrière un cadre fondé sur elle. Faux hors application, ou si la ressource n’est pas
    /// résolue.</summary>
    public static bool CadreEnVerre(Avalonia.Styling.ThemeVariant variante)
    {
        if (!(Avalonia.Application.Current is { } app)) return false;
        // Reference equality is used on purpose: Cadre counts as glass only when it is the very
        // object Appliquer copied from CadreVerre, not an equal copy.
        return Themes(app).Any(t => t.TryGetValue(variante, out Avalonia.Controls.IThemeVariantProvider? p)
            && p is Avalonia.Controls.ResourceDictionary d
            && d.TryGetValue("Cadre", out object? cadre)
            && d.TryGetValue("CadreVerre", out object? verre)
            && ReferenceEquals(cadre, verre));
    }

    /// <summary>
    /// Same query and failure rules as the transparency check, but for reduceMotion.
    /// </summary>
    private static bool DetecterAnimations()
    {
        if (!OperatingSystem.IsMacOS()) return false;
        try
        {
            using Process? processus = Process.Start(new ProcessStartInfo("/usr/bin/defaults", new[] { "read", "com.apple.universalaccess", "reduceMotion" })
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            });
            if (processus == null || !processus.WaitForExit(2000)) return false;
            return processus.StandardOutput.ReadToEnd().Trim() == "1";
        }
        catch (Exception ex) when (ex is IOException or Win32Exception or InvalidOperationException)
        {
            return false;
        }
    }
}
