using System.Collections;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.VisualTree;
using DalsaLix.Services;

namespace DalsaLix.Views;

/// <summary>Dépliage et repli : les lignes dépliées d'une grille gardent leur état quand les lignes sont réutilisées,
/// les listes longues placées sous un titre de section se replient au-delà d'un seuil et se montrent par pages
/// avec un lien « voir plus ».</summary>
public static class Depliables
{
    public const int SeuilRepliee = 20;
    public const int TaillePage = 100;

    /// <summary>
    /// Keyed weakly on the grid, so a discarded grid takes its set of expanded items with it.
    /// </summary>
    private static readonly ConditionalWeakTable<DataGrid, HashSet<object>> ouvertes = new();
    private static readonly ConditionalWeakTable<DataGrid, object> suivies = new();

    /// <summary>
    /// Compared by reference, so two rows whose items are equal but distinct objects keep separate
    /// expanded states.
    /// </summary>
    private static HashSet<object> De(DataGrid g) =>
        ouvertes.GetValue(g, _ => new HashSet<object>(ReferenceEqualityComparer.Instance));

    public static void Retenir(DataGrid g, object element, bool deplie)
    {
        if (deplie) De(g).Add(element);
        else De(g).Remove(element);
    }
    public static bool EstDeplie(DataGrid g, object element) => ouvertes.TryGetValue(g, out var e) && e.Contains(element);

    public static void Activer()
    {
        // Déplier ou replier une section.
        Button.ClickEvent.AddClassHandler<ToggleButton>((t, _) =>
        {
            // Records the row's state after the click, keyed by the row's item rather than the
            // row, since rows are recycled.
            if (t.Classes.Contains("deplier") && t.FindAncestorOfType<DataGridRow>() is { DataContext: { } ligne } rangee && rangee.FindAncestorOfType<DataGrid>() is { } grille)
                Retenir(grille, ligne, rangee.AreDetailsVisible);
            if (t.Classes.Contains("section") && t.Parent is Panel parent)
            {
                var i = parent.Children.IndexOf(t);
                if (i >= 0 && i + 1 < parent.Children.Count)
                {
                    // The section's content is the very next sibling of its title; a title with
                    // nothing after it is left alone.
                    parent.Children[i + 1].Classes.Set("sectionRepliee", !(t.IsChecked ?? false));
                    MontrerVoirPlus(parent.Children[i + 1]);
                }
            }
        });
        // Liste recréée (changement d'élément dans la même vue) : la page est relue au jeton, comme à la première fois.
        DataGrid.ItemsSourceProperty.Changed.AddClassHandler<DataGrid>((g, _) => { Paginer(g); ReplierSiLongue(g); });
        ItemsControl.ItemsSourceProperty.Changed.AddClassHandler<ItemsControl>((c, _) => { Paginer(c); ReplierSiLongue(c); });
        // La liste rendue, premier rendu comme recréation du contenu.
        Control.LoadedEvent.AddClassHandler<DataGrid>((g, _) => { Paginer(g); ReplierSiLongue(g); });
        Control.LoadedEvent.AddClassHandler<ItemsControl>((c, _) => { Paginer(c); ReplierSiLongue(c); });
        // Retenue : un contrôle virtualisé réutilise ses lignes, le fil serait tombé sur la première fiche déroulée.
        Control.LoadedEvent.AddClassHandler<DataGrid>((g, _) =>
        {
            // TryAdd makes the LoadingRow handler attach once per grid, however often the grid is
            // loaded again.
            if (g.RowDetailsTemplate is null || !suivies.TryAdd(g, true)) return;
            // Every reused row is reset from the remembered set, so it shows an item's own state
            // and not the state of the row it last held.
            g.LoadingRow += (_, e) => e.Row.AreDetailsVisible = e.Row.DataContext is { } ligne && EstDeplie(g, ligne);
        });
    }

    /// <summary>Listes déjà jugées, avec l'élément pour lequel elles l'ont été : un changement d'élément les fait
    /// juger à nouveau, tant qu'il reste le même une liste dépliée à la main n'est pas repliée.</summary>
    private static readonly ConditionalWeakTable<Control, object> jugees = new();

    /// <summary>Replie une liste longue, comptée chez elle. Les collections sans comptage commode — l'IEnumerable
    /// porté par un IValueConverter — s'énumèrent une fois.</summary>
    private static void ReplierSiLongue(Control liste)
    {
        if (liste.Parent is not Panel parent || parent.Children.IndexOf(liste) is not (var i and > 0)
            || parent.Children[i - 1] is not ToggleButton titre || !titre.Classes.Contains("section")) return;
        if (liste.DataContext is not { } ligne) return;
        // The same item as last time means the user may have opened the list by hand, so it is not
        // folded again.
        if (jugees.TryGetValue(liste, out var dejaJugee) && ReferenceEquals(dejaJugee, ligne)) return;
        var n = Nombre(liste);
        // Zero is treated as not rendered yet, so an empty list is never marked as judged and is
        // checked again on the next event.
        if (n == 0) return;                              // liste pas encore rendue : on juge au jeton qui suit
        jugees.AddOrUpdate(liste, ligne);                // une recréation redonne la main, comme à la première fois
        // With a threshold of 20, a list of 20 stays open and a list of 21 opens folded.
        titre.IsChecked = n <= SeuilRepliee;             // ouvert jusqu'au seuil inclus
        liste.Classes.Set("sectionRepliee", n > SeuilRepliee);
        MontrerVoirPlus(liste);
    }

    /// <summary>La liste et le titre qui la précède, si c'en est un : le motif que Paginer et le repli partagent.</summary>
    private static bool EstSection(Control liste, out Panel panneau, out ToggleButton titre)
    {
        panneau = null!; titre = null!;
        if (liste.Parent is not Panel parent || parent.Children.IndexOf(liste) is not (var i and > 0)
            || parent.Children[i - 1] is not ToggleButton t || !t.Classes.Contains("section")) return false;
        panneau = parent; titre = t;
        return true;
    }

    private static AvaloniaProperty<IEnumerable?> Source(Control liste) =>
        liste is DataGrid ? DataGrid.ItemsSourceProperty : ItemsControl.ItemsSourceProperty;

    /// <summary>État de pagination de chaque liste longue : la liste complète, la page montrée et le lien « voir plus ».</summary>
    private static readonly ConditionalWeakTable<Control, Pagination> paginations = new();

    private sealed class Pagination
    {
        public int Montrees;                             // oubliées dès que l'élément change — l'utilisatrice change de fiche
        public object? Element;
        public List<object> Tout = [], Page = [];
        public Button? VoirPlus;
    }

    /// <summary>Pagine une liste placée sous un titre de section dès qu'elle dépasse une page.</summary>
    private static void Paginer(Control liste)
    {
        var source = (System.Collections.IEnumerable?)liste.GetValue(Source(liste));
        var etat = paginations.TryGetValue(liste, out var existante) ? existante : null;
        // La page qu'on vient de poser revient par le changement de source : rien à refaire.
        if (etat is not null && ReferenceEquals(source, etat.Page)) return;
        if (!EstSection(liste, out var p, out var t)) return;               // pas encore entourée du titre
        var tout = source is null ? [] : source.Cast<object>().ToList();    // l'enchaînement se lit et se ferme sur place
        if (etat is null)
        {
            // A list is only tracked once it exceeds one page, so 100 items never get a link while
            // 101 do.
            if (tout.Count <= TaillePage) return;
            paginations.Add(liste, etat = new());
        }
        // A new item resets the count to one page; the same item keeps the pages already shown
        // when its list is rebuilt.
        if (!ReferenceEquals(etat.Element, liste.DataContext)) { etat.Element = liste.DataContext; etat.Montrees = TaillePage; }
        etat.Tout = tout;
        Montrer(liste, etat, p, t);
    }

    /// <summary>Montre ce qui reste, met le lien à jour, l'insère au premier rendu, le recache au clic.</summary>
    private static void Montrer(Control liste, Pagination etat, Panel p, ToggleButton t)
    {
        // A fresh list each time, so the reference check above tells our page apart from a source
        // set elsewhere.
        etat.Page = [.. etat.Tout.Take(etat.Montrees)];
        // SetCurrentValue keeps any binding on the source in place instead of replacing it with a
        // local value.
        liste.SetCurrentValue(Source(liste), etat.Page);
        if (etat.VoirPlus is null)
        {
            etat.VoirPlus = new() { Classes = { "lien" }, HorizontalAlignment = HorizontalAlignment.Left, Margin = new(0, 4, 0, 0) };
            etat.VoirPlus.Click += (_, _) =>
            {
                // Each click adds 100; Take stops at the end, so 250 items show 100, 200, then
                // 250.
                etat.Montrees += TaillePage;
                if (EstSection(liste, out var panneau, out var titre)) Montrer(liste, etat, panneau, titre);
            };
            // In a DockPanel a bottom-docked child must come before the filling list, so the link
            // is inserted before the title.
            if (p is DockPanel) { DockPanel.SetDock(etat.VoirPlus, Avalonia.Controls.Dock.Bottom); p.Children.Insert(p.Children.IndexOf(t), etat.VoirPlus); }
            else p.Children.Insert(p.Children.IndexOf(liste) + 1, etat.VoirPlus);     // juste après la liste
        }
        etat.VoirPlus.Content = Langues.F(T.Liste_VoirPlus, etat.Page.Count, etat.Tout.Count);
        AutomationProperties.SetName(etat.VoirPlus, (string?)etat.VoirPlus.Content);    // relu à chaque page montrée : le compte s'actualise à voix haute
        MontrerVoirPlus(liste);
    }

    /// <summary>Le lien sert pour une liste ouverte ; replié, l'en-tête signale déjà ce qui reste.</summary>
    private static void MontrerVoirPlus(Control liste)
    {
        if (paginations.TryGetValue(liste, out var etat) && etat.VoirPlus is { } v)
            v.IsVisible = !liste.Classes.Contains("sectionRepliee") && etat.Page.Count < etat.Tout.Count;
    }

    private static int Nombre(Control liste) => (liste is DataGrid g ? g.ItemsSource
        : liste is ItemsControl c ? c.ItemsSource : null) is { } s
            ? s is ICollection coll ? coll.Count : s.Cast<object>().Count() : 0;
}

#region DetailRecherche

/// <summary>La fiche de la recherche, par son type : la recherche connaît les types, les vues les leurs.</summary>
public sealed class DetailRecherche : IDataTemplate
{
    public static DetailRecherche Instance { get; } = new();

    public static readonly IValueConverter Fleche = new FuncValueConverter<object?, bool>(r =>
        r is Services.ResultatRecherche { Fiche: var fiche } && Cle(fiche) is not null && ADetail.Contient(fiche));

    private static string? Cle(object? fiche) => fiche switch
    {
        Models.Tiers => "DetailTiers", Models.Document => "LignesDocument",
        Models.Reglement => "DetailReglement", Models.MouvementBancaire => "DepensesDuReleve",
        Models.Salarie => "BulletinsSalarie", Models.Affaire => "ActionsAffaire",
        Models.Chantier => "ActionsChantier",
        Models.BulletinSalaire or Models.LigneCompteCourant or Models.Impot => "ReglementsDepense",
        _ => null,
    };

    public bool Match(object? data) => data is Services.ResultatRecherche;

    /// <summary>
    /// Null when the item's type has no key or the application lacks that resource, so unknown
    /// results show nothing.
    /// </summary>
    public Control? Build(object? param) => param is not Services.ResultatRecherche { Fiche: var fiche }
        || Cle(fiche) is not { } cle || Application.Current?.FindResource(cle) is not IDataTemplate gabarit ? null
        : new ContentControl { Content = fiche, ContentTemplate = gabarit };
}

#endregion
