using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Threading;
using Avalonia.VisualTree;

namespace DalsaLix.Services;

/// <summary>
/// Etat de toutes les grilles imbriquees d'une feuille, leves et remis pour
/// que la ligne choisie paraisse quand on revient plutot que la premiere.
///
/// Les grilles sont reperees par leur place dans l'arbre des grilles actives
/// plutot que par leur nom, pour couvrir les grilles des dialogues superposes
/// comme la vue d'ensemble. Les grilles imbriquees se reperent par leur Tag
/// dans la rangee depliee de leur parent.
/// </summary>
public static class EtatGrilles
{
    /// <param name="exclue">
    /// Retire de l'etat une grille que le demontage detruira sans envoyer un seul
    /// evenement : son etat, lu apres remise, vaudrait zero ligne et laverait
    /// celui d'avant.
    /// </param>
    public static List<Etat> Relever(Control hote, Func<DataGrid, bool>? exclue = null)
        => Hautes(hote)
            .Select((g, i) => (g, i))
            .Where(x => exclue?.Invoke(x.g) != true)
            .Select(x => Relever(x.g, x.i.ToString()))
            .ToList();

    /// <summary>
    /// Only visible outermost grids count. Their order in the tree is the key, so a grid shown or
    /// hidden between capture and restore shifts the indices of the ones after it.
    /// </summary>
    private static IEnumerable<DataGrid> Hautes(Control hote)
        => hote.GetVisualDescendants().OfType<DataGrid>()
            .Where(g => g.IsEffectivelyVisible && g.FindAncestorOfType<DataGrid>() is null);

    /// <summary>
    /// Keeps only this grid's own rows, so rows of nested grids are never counted twice.
    /// </summary>
    private static IEnumerable<DataGridRow> Rangees(DataGrid g)
        => g.GetVisualDescendants().OfType<DataGridRow>()
            .Where(r => r.FindAncestorOfType<DataGrid>() == g);

    private static Etat Relever(DataGrid g, string cle)
    {
        var rangees = Rangees(g).ToList();

        // La plus basse des rangees visibles fait repere. On mesure d'abord la
        // position de chaque rangee dans la grille, puis on ne retient que celles
        // qui sont dans la fenetre de defilement.
        var derniere = rangees
            .Select(r => (DataContext: r.DataContext,
                Haut: r.TranslatePoint(new Avalonia.Point(0, 0), g)?.Y ?? -1))
            .Where(r => r.Haut >= 0 && r.Haut < g.Bounds.Height)
            .OrderByDescending(r => r.Haut)
            .Select(r => r.DataContext)
            .FirstOrDefault();

        // A row with no DataContext is skipped because it could not be found again by item.
        var depliees = rangees
            .Where(r => r.AreDetailsVisible && r.DataContext is not null)
            .ToList();

        // A nested grid without a Tag gets the key "". Two such grids in one row share that key,
        // and only the first is restored.
        var enfants = depliees.SelectMany(r => r.GetVisualDescendants().OfType<DataGrid>()
            .Where(d => d.FindAncestorOfType<DataGrid>() == g && d.IsEffectivelyVisible)
            .Select(d => (parent: r.DataContext!,
                etat: Relever(d, d.Tag as string ?? "")))).ToList();

        return new(cle, g.SelectedItems.Cast<object>().ToList(), g.SelectedIndex,
            derniere, depliees.Select(r => r.DataContext!).ToList(), enfants);
    }

    public record Etat(
        string Cle,
        List<object> Choisies,
        int Index,
        object? Derniere,
        List<object> Depliees,
        List<(object parent, Etat etat)> Enfants);

    public static void Remettre(Control hote, List<Etat> etats)
    {
        // Loaded priority lets the grids be rebuilt before they are looked up by index. The inner
        // Background pass runs only after that layout work.
        Dispatcher.UIThread.Post(() =>
        {
            // La hauteur d'une grille est d'abord mesuree vide, alors les faire
            // defiler cale la mauvaise place. On attend qu'elles se soient
            // remplies et on defile une fois encore.
            var hautes = Hautes(hote).ToList();
            // A key that is not a number, or is past the current number of grids, is dropped
            // rather than restored onto another grid.
            var remises = etats
                .Where(e => int.TryParse(e.Cle, out var i) && i < hautes.Count)
                .Select(e => (g: hautes[int.Parse(e.Cle)], e)).ToList();
            foreach (var (g, e) in remises)
                Remettre(g, e);
            Dispatcher.UIThread.Post(() =>
            {
                // On remet la ligne choisie une derniere fois, apres le
                // chargement des grilles.
                foreach (var (g, e) in remises)
                    MontrerChoisie(g, e);
            }, DispatcherPriority.Background);
        }, DispatcherPriority.Loaded);
    }

    /// <summary>
    /// Remet la ligne choisie visible quand une grille est imbriquee dans une
    /// rangee depliee, donc derriere le defilement de son parent. La premiere
    /// rangee dont la grille imbriquee a une ligne cochee fait repere, sinon la
    /// ligne choisie de la grille.
    /// </summary>
    private static void MontrerChoisie(DataGrid g, Etat e)
    {
        if (g.ItemsSource is not System.Collections.IList liste) return;

        var cochee = e.Enfants.FirstOrDefault(x => x.etat.Choisies.Count > 0).parent;
        // The row comes from the current list through IndexOf, so a parent that has left the list
        // falls back to the selected item.
        var ligne = cochee is not null && liste.IndexOf(cochee) is >= 0 and var i ? liste[i] : null;
        ligne ??= g.SelectedItem;
        if (ligne is not null) Montrer(g, ligne);
    }

    /// <summary>
    /// Fait defiler la grille jusqu'a la ligne voulue, en quelques essais au
    /// plus, tant qu'elle n'est pas entierement affichee.
    /// </summary>
    public static void Montrer(DataGrid g, object ligne)
    {
        // The limit of four tries stops the loop when row heights keep changing and the row never
        // fits.
        for (var i = 0; i < 4 && !Visible(g, ligne); i++)
        {
            g.ScrollIntoView(ligne, null);
            g.UpdateLayout();
        }
    }

    /// <summary>
    /// Oui quand la ligne est affichee a l'interieur de la zone d'affichage,
    /// deplier son detail compris. IsVisible ne suffit pas : une rangee peut
    /// rester marquee affichee tout en etant coupee par le haut.
    /// </summary>
    public static bool Visible(DataGrid g, object ligne)
    {
        var zone = g.GetVisualDescendants().OfType<DataGridRowsPresenter>()
            .FirstOrDefault(z => z.FindAncestorOfType<DataGrid>() == g);
        // With no rows presenter yet there is nothing to measure. Returning true ends the loop in
        // Montrer instead of scrolling blindly.
        if (zone is null) return true;

        var rangee = Rangees(g).FirstOrDefault(r => r.IsVisible && Equals(r.DataContext, ligne));
        if (rangee?.TranslatePoint(default, zone) is not { } haut) return false;

        // Details taller than the viewport can never fit. Capping the height at the viewport
        // counts such a row as shown once its top is in view.
        var hauteur = rangee.AreDetailsVisible
            ? Math.Min(rangee.Bounds.Height, zone.Bounds.Height)
            : rangee.Bounds.Height;
        // Half a pixel of tolerance absorbs rounding in the layout positions.
        return haut.Y >= -0.5 && haut.Y + hauteur <= zone.Bounds.Height + 0.5;
    }

    private static void Remettre(DataGrid g, Etat e)
    {
        if (g.ItemsSource is not System.Collections.IList liste) return;

        // Items are taken from the current list, so the selection holds the list's instances
        // rather than the captured ones.
        var choisies = e.Choisies.Select(o => liste.IndexOf(o) is >= 0 and var i ? liste[i] : null).OfType<object>().ToList();
        // Quand aucune des lignes choisies n'est plus dans la liste, on reprend
        // la ligne a l'index releve.
        if (choisies.Count == 0 && e.Choisies.Count > 0 && liste.Count > 0)
        {
            // The index is clamped: with 5 items, index 7 picks item 4 and index -1 picks item 0.
            choisies = new() { liste[int.Clamp(e.Index, 0, liste.Count - 1)] };
        }
        // The selection is reset only when it differs by reference or order, which avoids needless
        // selection change events.
        if (!choisies.SequenceEqual(g.SelectedItems.Cast<object>(), ReferenceEqualityComparer.Instance))
        {
            g.SelectedItems.Clear();
            foreach (var choisie in choisies)
                g.SelectedItems.Add(choisie);
        }

        foreach (var parent in e.Depliees.Select(o => liste.IndexOf(o) is >= 0 and var i ? liste[i] : null).OfType<object>())
        {
            // A row must be realized before its DataGridRow exists, so each parent is scrolled to
            // and laid out first.
            g.ScrollIntoView(parent, null);
            g.UpdateLayout();
            if (Rangees(g).FirstOrDefault(r => Equals(r.DataContext, parent)) is { } r)
                r.AreDetailsVisible = true;
        }

        // La position voulue se prend une fois les rangees depliees, sinon les
        // ScrollIntoView des depliages font la loi.
        if (e.Derniere is { } derniere
            && (liste.IndexOf(derniere) is >= 0 and var i ? liste[i] : null) is { } ligne)
        {
            g.ScrollIntoView(ligne, null);
        }
        else if (choisies.Count > 0)
        {
            g.ScrollIntoView(choisies[0], null);
        }

        if (e.Enfants.Count == 0) return;

        // Nested grids appear only after the opened details are laid out, so their restore waits
        // for the next layout pass.
        Dispatcher.UIThread.Post(() =>
        {
            foreach (var (parent, enfant) in e.Enfants)
            {
                if (Rangees(g).FirstOrDefault(r => Equals(r.DataContext, parent)) is not { } rangee)
                    continue;
                if (rangee.GetVisualDescendants().OfType<DataGrid>()
                    .FirstOrDefault(x => x.FindAncestorOfType<DataGrid>() == g && (x.Tag as string ?? "") == enfant.Cle)
                    is { } sous)
                    Remettre(sous, enfant);
            }
        }, DispatcherPriority.Loaded);
    }
}
