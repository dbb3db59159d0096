using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using DalsaLix.Models;

namespace DalsaLix.Views;

/// <summary>
/// Le gras, l’italique et le souligné.
///
/// Mise en forme d’une chaîne, par leurs propriétés attachées :
///
///   EnForme.Texte   → <see cref="TextBlock"/> montrant la chaîne **gras**, //ital//, __sou__
///   EnForme.Apercu  → un aperçu tronqué à <see cref="LignesApercu"/> lignes
///   EnForme.Saisie  → <see cref="TextBox"/> où Ctrl+B, Ctrl+I et Ctrl+U basculent
///                     le gras ou l’italique ou le souligné du passage
/// </summary>
public static class EnForme
{
    /// <summary>Les lignes d’un aperçu tronqué.</summary>
    public const int LignesApercu = 5;

    public static readonly AttachedProperty<string> TexteProperty =
        AvaloniaProperty.RegisterAttached<TextBlock, string>("Texte", typeof(EnForme));

    public static readonly AttachedProperty<string> ApercuProperty =
        AvaloniaProperty.RegisterAttached<TextBlock, string>("Apercu", typeof(EnForme));

    public static readonly AttachedProperty<bool> SaisieProperty =
        AvaloniaProperty.RegisterAttached<TextBox, bool>("Saisie", typeof(EnForme));

    /// <summary>
    /// Police du texte en italique : Helvetica Neue sur macOS et iOS. Ailleurs il
    /// n’y en a pas, et l’italique n’est pas appliqué.
    /// </summary>
    private static readonly Lazy<FontFamily?> PoliceItalique = new(() =>
    {
        if (!OperatingSystem.IsMacOS() && !OperatingSystem.IsIOS()) return null;
        return new FontFamily("Helvetica Neue");
    });

    public static string GetTexte(TextBlock t) => t.GetValue(TexteProperty);

    public static void SetTexte(TextBlock t, string valeur) => t.SetValue(TexteProperty, valeur);

    public static string GetApercu(TextBlock t) => t.GetValue(ApercuProperty);

    public static void SetApercu(TextBlock t, string valeur) => t.SetValue(ApercuProperty, valeur);

    public static bool GetSaisie(TextBox t) => t.GetValue(SaisieProperty);

    public static void SetSaisie(TextBox t, bool valeur) => t.SetValue(SaisieProperty, valeur);

    static EnForme()
    {
        TexteProperty.Changed.AddClassHandler<TextBlock>((t, e) =>
            Remplir(t, MiseEnForme.Decouper(e.NewValue as string)));
        ApercuProperty.Changed.AddClassHandler<TextBlock>((t, e) =>
            Remplir(t, MiseEnForme.Apercu(e.NewValue as string, LignesApercu)));

        // Tunnel routing runs this handler before the TextBox's own key handling, so the shortcut
        // is seen first. Only a change to true adds the handler.
        SaisieProperty.Changed.AddClassHandler<TextBox>((t, e) =>
        {
            // Le raccourci passe par l’événement de touche plutôt que par un geste.
            if (e.NewValue is true)
                t.AddHandler(InputElement.KeyDownEvent, Touche, RoutingStrategies.Tunnel);
        });
    }

    private static void Remplir(TextBlock t, IEnumerable<MorceauTexte> morceaux)
    {
        // Inlines may still be null on the first fill, so the collection is created here. Clearing
        // it makes each new value replace the old inlines rather than append to them.
        var liste = t.Inlines ??= new InlineCollection();
        liste.Clear();

        foreach (var morceau in morceaux)
        {
            // Avalonia veut le saut de ligne comme un objet et non dans le texte.
            var bouts = morceau.Texte.Split('\n');
            // Splitting "a\nb" gives ["a", "b"], which becomes Run a, LineBreak, Run b. A piece
            // count of n always yields n − 1 breaks.
            for (int i = 0; i < bouts.Length; i++)
            {
                if (i > 0) liste.Add(new LineBreak());
                // An empty piece adds no Run, but its LineBreak was already added, so blank lines
                // and a trailing newline are kept.
                if (bouts[i] == "") continue;
                var run = new Run(bouts[i]);
                if (morceau.Gras) run.FontWeight = FontWeight.Bold;
                if (morceau.Italique)
                {
                    // Outside macOS and iOS, italic is dropped entirely for the run, while bold
                    // and underline still apply.
                    if (PoliceItalique.Value is { } police)
                    {
                        run.FontStyle = FontStyle.Italic;
                        run.FontFamily = police;  // Helvetica Neue, italique explicite
                    }
                }
                if (morceau.Souligne) run.TextDecorations = TextDecorations.Underline;
                liste.Add(run);
            }
        }
    }

    // ── Raccourci clavier dans les champs de saisie ──────────────────────────

    private static void Touche(object? sender, KeyEventArgs e)
    {
        if (sender is not TextBox t) return;
        if (e.KeyModifiers is not (KeyModifiers.Control or KeyModifiers.Meta)) return;

        // Ctrl/⌘+B, Ctrl/⌘+I, Ctrl/⌘+U — comme dans un traitement de texte.
        string? repere = e.Key switch
        {
            Key.B => MiseEnForme.Gras,
            Key.I => MiseEnForme.Italique,
            Key.U => MiseEnForme.Souligne,
            _ => null,
        };
        if (repere == null) return;

        Basculer(t, repere);
        // Marking the event handled keeps the TextBox from also acting on the same key.
        e.Handled = true;
    }

    // Deux bascules à moins de 100 ms d’intervalle n’en font qu’une.
    private static long dernier;

    /// <summary>
    /// Bascule un passage dans un champ de saisie.
    /// </summary>
    public static void Basculer(TextBox t, string repere)
    {
        // The timestamp is static, so the 100 ms window is shared by every field. A second toggle
        // within it is ignored, even in another field.
        if (Environment.TickCount64 - dernier < 100) return;
        dernier = Environment.TickCount64;

        // The current selection goes in, and the returned bounds replace it, so the selection
        // follows the markers that were added or removed.
        var (texte, debut, fin) = MiseEnForme.Basculer(t.Text ?? "", t.SelectionStart, t.SelectionEnd, repere);
        t.Text = texte;
        t.SelectionStart = debut;
        t.SelectionEnd = fin;
    }

    /// <summary>
    /// Bascule un passage dans le champ de saisie qui a le focus ; faux s’il n’y
    /// en a pas.
    /// </summary>
    public static bool Basculer(TopLevel? fenetre, string repere)
    {
        // Only a focused TextBox whose Saisie is true is toggled. Any other focus returns false
        // and leaves the text alone.
        if (fenetre?.FocusManager?.GetFocusedElement() is not TextBox t || !GetSaisie(t)) return false;
        Basculer(t, repere);
        return true;
    }
}
