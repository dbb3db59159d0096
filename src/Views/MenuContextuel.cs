using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Controls.Metadata;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using DalsaLix.Models;
using DalsaLix.Services;
using static DalsaLix.Services.Tresorerie;
using DalsaLix.ViewModels;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.Views;

/// <summary>Le clic droit d'une ligne de tableau.
/// Les actions vivent dans la barre de la fiche, chaque outil les offre deja,
/// Avalonia ne les affiche pas sur la ligne cliquee, le menu les aligne
/// (jamais deux fois la meme) :
/// la ligne sous le point precis, sa ligne selectionnee, une ligne
/// depliee, puis ce que la fiche ouverte offre de lui-meme.</summary>
public abstract class MenuContextuel
{
    /// <summary>Le dessin d'un Button sans PathIcon, pose dans son balisage.</summary>
    public static readonly AttachedProperty<Geometry?> IconeProperty =
        AvaloniaProperty.RegisterAttached<Button, Button, Geometry?>("Icone");

    public static void SetIcone(Button b, Geometry? icone) => b.SetValue(IconeProperty, icone);

    public static Geometry? GetIcone(Button b) => b.GetValue(IconeProperty);

    /// <summary>Le dernier menu contextuel ouvert.</summary>
    public static ContextMenu? Dernier { get; private set; }

    /// <summary>Branche le clic droit d'un controle sur le menu de la fiche,
    /// ouvert au point precis de la souris.</summary>
    public static void Brancher(Control controle, IHoteFiche f) =>
        controle.AddHandler(InputElement.ContextRequestedEvent,
            (_, e) => Demande(f, e), RoutingStrategies.Direct | RoutingStrategies.Bubble);

    private static void Demande(IHoteFiche f, ContextRequestedEventArgs e)
    {
        // Right-click inside a TextBox, even when the TextBox sits in a grid cell, keeps the
        // control's own menu: no row is selected and no menu is built.
        if (e.Source is not Control source || source.FindAncestorOfType<TextBox>(true) is not null) return;
        // The clicked row is selected before the entries are built, so commands replayed from the
        // toolbar act on the row under the pointer and not on a row selected earlier.
        SelectionnerLigne(source);
        // Over a Gantt bar, the planning menu replaces every other entry. Anywhere else in the
        // planning, BarreA gives no match and the ordinary entries are built.
        var entrees = source.FindAncestorOfType<GanttPlanning>(true) is { } gantt
                      && gantt.BarreA(e) is (var barre, var dernierJour)
            ? EntreesPlanning(f, gantt, barre, dernierJour)
            : Entrees(f, source);
        // With no entry, the event stays unhandled, so the right-click goes on bubbling to the
        // ancestors.
        if (entrees.Count == 0) return;
        var menu = new ContextMenu { ItemsSource = entrees };
        Dernier = menu;
        menu.Open(source);
        e.Handled = true;
    }

    /// <summary>Le menu d'un bloc : couper ici, ouvrir la tache.</summary>
    private static IReadOnlyList<MenuItem> EntreesPlanning(IHoteFiche f, GanttPlanning gantt,
                                                           Planning barre, DateTime? dernierJour) =>
        [Entree(T.Plan_CouperIci, Icone("IconeCouper"),
                () => { f.ValiderSaisie(); gantt.Couper(barre, dernierJour.Value); },
                dernierJour.HasValue),
         Entree(T.Commun_Ouvrir, Icone("IconeVoir"), () => { f.ValiderSaisie(); gantt.Ouvrir(barre); })];

    /// <summary>La barre du haut : celle du volet ou de la fenetre qui
    /// portent le point, sinon la zone d'actions de la fiche.</summary>
    public static StackPanel? Barre(Visual depart)
    {
        // La barre c'est celle sous le point, pas celle de la fiche dessous.
        foreach (var v in depart.GetSelfAndVisualAncestors())
        {
            if (v is StackPanel s && EstBarre(s)) return s;
            // A horizontal panel, or any panel that is not a vertical StackPanel, may hold a bar
            // as a direct child. Stopping at the nearest one keeps the bar of a pane or window
            // ahead of the sheet below it.
            if (v is Panel p and not StackPanel { Orientation: Orientation.Vertical }
                && p.Children.OfType<StackPanel>().FirstOrDefault(EstBarre) is { } proche)
                return proche;
        }
        // With no bar among the ancestors, the sheet's Actions panel is used, but only if it is
        // horizontal, visible and holds at least one named button.
        var actions = depart.FindAncestorOfType<FicheVue>(true)?.Actions;
        return actions is not null && EstBarre(actions) ? actions : null;
    }

    /// <summary>La barre du point, puis la barre de la fiche.</summary>
    private static IEnumerable<StackPanel> BarresDuMenu(Visual source)
    {
        var proche = Barre(source);
        if (proche is not null) yield return proche;
        var actions = source.FindAncestorOfType<FicheVue>(true)?.Actions;
        if (actions is not null && actions != proche && EstBarre(actions)) yield return actions;
    }

    private static bool EstBarre(StackPanel s)
        => s.Orientation == Orientation.Horizontal && s.IsEffectivelyVisible && Boutons(s).Count > 0;

    /// <summary>Les boutons utiles d'une barre, les invisibles et les sans nom retires.</summary>
    public static IReadOnlyList<Button> Boutons(StackPanel barre)
    {
        return barre.Children.Where(c =>
            c.GetType() == typeof(Button) && c.IsVisible && !string.IsNullOrEmpty(Nom((Button)c))).Cast<Button>().ToList();
    }

    /// <summary>Le nom d'un bouton : celui qu'il se donne, sinon son texte pour
    /// les boutons poses sans AutomationProperties.</summary>
    private static string? Nom(Button b)
        => AutomationProperties.GetName(b) is { Length: > 0 } nom ? nom : b.Content as string;

    /// <summary>Les entrees du menu d'une ligne ou d'une zone d'une fiche.</summary>
    public static IReadOnlyList<MenuItem> Entrees(IHoteFiche f, Visual source)
    {
        var items = new List<MenuItem>();
        bool surLigneDepliee = false, dansVolet = false;
        if (LigneCliquee(source) is { } ligne
            && GrilleOuvrable(source) is { } grille)
        {
            // The "detail" class marks the inner grid of an unfolded row. Several bank and
            // reconciliation entries are left out there because they act on the outer row.
            surLigneDepliee = grille.Classes.Contains("detail");
            dansVolet = grille.FindAncestorOfType<SectionVolet>() is not null;
            // Inside a pane, the pane's view-model element is used as the model object for New.
            // Otherwise the enclosing outer row's data is used.
            var obj = dansVolet ? (grille.DataContext as ViewModelBase)?.Element
                                : grille.FindAncestorOfType<DataGridRow>()?.DataContext;
            if (f.DataContext is BanqueViewModel banque && ligne is MouvementBancaire mb && !surLigneDepliee)
            {
                var depenses = DepenseReleve.De(mb);
                items.AddRange(depenses.Select(d => Entree(depenses.Count == 1
                    ? T.Banque_OuvrirDepense
                    : Langues.F(T.Banque_OuvrirDepenseDe,
                                Langues.Affichage(d.Type, null), d.Numero, d.Tiers),
                    Icone("IconeVoir"), () => Fenetres.Ouvrir(d.Fiche))));
                if (mb.Reglements.Count > 0)
                    items.Add(Entree(T.Banque_OuvrirReglement, Icone("IconeVoir"), () => banque.OuvrirReglementCommand.Execute(null)));
                items.Add(Entree(T.Banque_RapprocherLigne, null,
                    () => banque.Rapprocher(null, mb),
                    ViewModelBase.PeutEcrire && mb.Affecte == 0 && mb.Montant != 0));
                if (mb.Affecte == 0)
                {
                    items.Add(Entree(T.Banque_CreerReglement, Icone("IconeNouveau"),
                        () => banque.CreerReglementCommand.Execute(null), ViewModelBase.PeutEcrire));
                    items.Add(Entree(T.Banque_Frais, null,
                        () => banque.FraisCommand.Execute(null), ViewModelBase.PeutEcrire));
                    items.Add(Entree(T.Banque_Impot, null,
                        () => banque.ImpotCommand.Execute(null), ViewModelBase.PeutEcrire));
                    items.Add(Entree(T.Banque_CompteCourant, null,
                        () => banque.CompteCourantCommand.Execute(null), ViewModelBase.PeutEcrire));
                    items.Add(Entree(T.Banque_SansFacture, null,
                        () => banque.SansFactureCommand.Execute(null), ViewModelBase.PeutEcrire));
                    items.Add(Entree(T.Banque_PaiementCarte, null,
                        () => banque.PaiementCarteCommand.Execute(null), ViewModelBase.PeutEcrire));
                    if (banque.PeutReclamer && banque.FournisseurChoisi is { } fournisseur)
                        items.Add(Entree(Langues.F(T.Mod_AReclamerA, fournisseur),
                            null, () => banque.AReclamerCommand.ExecuteAsync(null),
                            ViewModelBase.PeutEcrire));
                }
                // A line that is assigned, or that already has a classification, can be sent back
                // to be processed. The test against "" means a null Classement also counts as
                // classified.
                if (mb.Affecte != 0 || mb.Classement != "")
                    items.Add(Entree(T.Banque_RemettreATraiter, null,
                        () => banque.DetacherCommand.Execute(null), ViewModelBase.PeutEcrire));
            }
            else if (ligne is not PosteBudget)
                items.Add(Entree(T.Commun_Ouvrir, Icone("IconeVoir"), () => f.OuvrirLigneChoisie(grille, ligne), true));
            if (!dansVolet && !surLigneDepliee
                && grille.FindAncestorOfType<VoletDetail>() is { EstOuvert: false })
                items.Add(Entree(T.Commun_OuvrirDetail, Icone("IconePanneau"),
                    () => { grille.SelectedItem = null; grille.SelectedItem = ligne; }));
            if (f.DataContext is TresorerieViewModel tres
                && ligne is MouvementPrevu mp)
                items.AddRange(TresorerieViewModel.ActionsSimulation(mp).Select(x =>
                    Entree(x.Libelle, Icone("IconeNouveau"),
                        () => tres.Simuler(mp, x.Type), ViewModelBase.PeutEcrire)));
            var fiche = Fenetres.Modele((ligne as LigneFiche)?.Fiche ?? ligne);
            // Les PDF d'un document se rangent par ordre d'arrivee : ouvrir le
            // dernier arrive.
            if (DernierPdf(fiche) is { } pdf)
                items.Add(Entree(T.Doc_OuvrirLePdf, Icone("IconeOuvrir"),
                    () => Fenetres.OuvrirPiece(pdf.Nom)));
            List<MouvementBancaire> releves = fiche switch
            {
                MouvementBancaire mouvement => [mouvement],
                LigneReleve lr => [lr.Mouvement],
                Reglement r => [Fenetres.ReleveDe(r)],
                _ => RelevesDe(fiche)
            };
            // A line without RelevePdfId has no statement PDF to show. Distinct drops the same
            // movement when two payments point to it.
            var surPdf = releves.OfType<MouvementBancaire>().Where(m => m.RelevePdfId != null).Distinct().ToList();
            if (surPdf.Count > 0)
                items.Add(Entree(T.Ban_VoirSurReleve, Icone("IconeOuvrir"),
                    () => surPdf.ForEach(m => Fenetres.VoirSurReleve(m))));
            if (f.DataContext is RapprochementViewModel rapprochement && !surLigneDepliee
                && ligne is LigneFiche ligneFiche)
                items.AddRange(rapprochement.Rattachements(ligneFiche).Select(x =>
                    Entree(x.Libelle, null, x.Action, ViewModelBase.PeutEcrire)));
            if (f.DataContext is RapprochementViewModel rm && !surLigneDepliee
                && ligne is LigneReleve releve)
            {
                items.Add(Entree(T.RMV_Pourquoi, Icone("IconeRecherche"),
                    () => rm.Expliquer(releve)));
                // Les traitements d'un mouvement non affecte, pour le fournisseur
                // le plus probable du releve.
                if (releve.Mouvement.Affecte == 0)
                {
                    var t = RapprochementBancaire.Fournisseur(releve.Mouvement,
                        Donnees.TiersDuSens(Sens.Fournisseur),
                        RapprochementBancaire.Appris(Donnees.Mouvements, Donnees.Reglements));
                    items.AddRange(BanqueViewModel.Traitements(releve.Mouvement, t).Select(x =>
                        Entree(x.Libelle, null, x.Faire, ViewModelBase.PeutEcrire)));
                }
            }
            // Transformer une facture fournisseur en impot, en frais ou en facture client.
            if (fiche is Document facture && facture.Type == TypeDocument.Facture
                && facture.Sens == Sens.Fournisseur && !facture.Provisoire && !surLigneDepliee
                && f.DataContext is not PropositionRapprochementViewModel)
            {
                items.Add(Entree(T.Ipt_TransformerMenu, null,
                    () => Fenetres.TransformerEnImpot(facture), ViewModelBase.PeutEcrire));
                items.Add(Entree(T.Ipt_FraisMenu, null,
                    () => Fenetres.TransformerEnImpot(facture, true), ViewModelBase.PeutEcrire));
                items.Add(Entree(T.Fcl_Menu, null,
                    () => Fenetres.TransformerEnFactureClient(facture), ViewModelBase.PeutEcrire));
            }
            if (ligne is DalsaLix.Services.ExportGestor.Incidence inc
                && inc.Objet is Document partielle
                && f.DataContext is ExportGestorViewModel export
                && FacturesFournisseursViewModel.PeutPayerPersoFacture(partielle))
                items.Add(Entree(T.FF_PayePerso, Icone("IconeUtilisateur"),
                    () => export.PayerPersoDe(partielle), ViewModelBase.PeutEcrire));
            if (ligne is LigneAReclamer { Type: "Erreur" } aRec
                && aRec.Element is Commande commandeErreur
                && f.DataContext is FacturesAReclamerListeViewModel facturesAReclamer)
                items.Add(Entree(T.Rec_MettreAJour, Icone("IconeEnregistrer"),
                    () => facturesAReclamer.MettreAJour(commandeErreur), ViewModelBase.PeutEcrire));
            if (ligne is BulletinSalaire bulletin)
                items.Add(Entree(T.Bul_NouveauPaiement, Icone("IconeNouveau"),
                    () => Fenetres.Ouvrir(Donnees.NouveauReglementSalaire(bulletin.SalarieId, bulletin)),
                    ViewModelBase.PeutEcrire));
            if (f.DataContext is FacturesFournisseursViewModel factures)
            {
                var aLire = factures.Selections.OfType<Document>().Where(x => DernierPdf(x) is not null).ToList();
                // The analyse entry appears only when the clicked row is one of the selected
                // documents that have a PDF, and it then acts on all of them.
                if (aLire?.Count > 0 && aLire.Contains<object>(ligne))
                    items.Add(Entree(T.FF_AnalyserPdf, null,
                        () => factures.AnalyserPdfs(aLire), ViewModelBase.PeutEcrire));
            }
            // Merging needs exactly two selected third parties, with the click on one of them.
            // They are passed in selection order.
            if (f.DataContext is ViewModelBase { Selections.Count: 2 } vmSel
                && vmSel.Selections[0] is Tiers a && vmSel.Selections[1] is Tiers b
                && (ligne == a || ligne == b))
                items.Add(Entree(T.Fus_Menu, null,
                    () => Fenetres.Fusionner(a, b), ViewModelBase.PeutEcrire));
            if (ligne is PosteBudget poste && f.DataContext is ChantierViewModel budget)
            {
                items.Add(Entree(T.Bud_CorrigerPoste, Icone("IconeNouveau"),
                    () => budget.CorrigerPoste(poste.CategorieId), ViewModelBase.PeutEcrire));
                items.Add(Entree(T.Commun_SupprimerPoints, Icone("IconeSupprimer"),
                    () => budget.SupprimerElement(poste), ViewModelBase.PeutEcrire));
            }
            // Sur une ligne depliee ou dans un volet, Supprimer vise l'element
            // et nul ne l'offre ailleurs.
            if ((surLigneDepliee || dansVolet)
                && ViewModelBase.Supprimable(ligne) && f.DataContext is ViewModelBase vm)
                items.Add(Entree(T.Commun_SupprimerPoints, Icone("IconeSupprimer"),
                    () => vm.SupprimerElement(ligne), ViewModelBase.PeutEcrire));
            // Sur une ligne depliee ou dans un volet : Nouveau sous la main.
            if ((surLigneDepliee || dansVolet)
                && Fenetres.NouveauComme(ligne, obj) is { } nouveau)
                items.Add(Entree(nouveau.Libelle, Icone("IconeNouveau"),
                    () => Fenetres.Ouvrir(nouveau.Objet()), ViewModelBase.PeutEcrire));
        }
        // Hors d'une ligne, les actions du volet qui porte le point sont le menu.
        if (LigneCliquee(source) is null
            && source.FindAncestorOfType<SectionVolet>(true)?.Actions is Control sectionActions)
        {
            // A pane's actions count as pane context, so the toolbar's New button is also left out
            // here.
            dansVolet = true;
            // Actions may be a single Button or a container. In a container, every logical
            // descendant Button is listed, subclasses included, unlike in Boutons.
            var boutons = (sectionActions as Button is { } seul ? new[] { seul }
                : sectionActions.GetLogicalDescendants().OfType<Button>()).Where(b => b.IsEffectivelyVisible
                                                                                   && !string.IsNullOrEmpty(Nom(b)));
            foreach (var b in boutons)
                items.Add(Entree(Nom(b)!, Icone(b), () => Rejouer(b, f), b.IsEffectivelyEnabled));
        }
        // Une action deja offerte ne revient pas de la barre : l'outil se rejoue
        // par son bouton, validation et messages compris.
        var dejaLa = items.Where(e => e.Header as string == T.FF_PayePerso).Select(e => T.FF_PayePerso).ToHashSet();
        // BarresDuMenu yields the bar under the pointer first, then the sheet's Actions bar if it
        // is a different panel, so the same bar is never replayed twice.
        foreach (var ch in BarresDuMenu(source))
            items.AddRange(Boutons(ch).Where(b => !dejaLa.Contains(Nom(b)!)
                && Proposable(f, b, source) && !((surLigneDepliee || dansVolet) && EstNouveau(b)))
                .Select(b => Entree(Nom(b)!, Icone(b), () => Rejouer(b, f), b.IsEffectivelyEnabled)));
        return items;
    }

    /// <summary>Supprimer ne se propose sur une ligne que si elle peut
    /// etre supprimee.</summary>
    private static bool Proposable(IHoteFiche f, Button b, Visual source)
    {
        // Only the shared delete command is checked, and only when the click lands on a grid row.
        // The view model then decides whether that row's item can be deleted.
        if (f.DataContext is ViewModelBase vm && b.Command == vm.SupprimerCommand
            && source.FindAncestorOfType<DataGridRow>(true) is { } ligne)
            return vm.SupprimerVise(ligne.DataContext);
        return true;
    }

    /// <summary>Le bouton porte le dessin Nouveau, quoi qu'il le dise.</summary>
    private static bool EstNouveau(Button b) =>
        ((b.Content as PathIcon)?.Data ?? GetIcone(b)) is { } d && ReferenceEquals(Application.Current!.FindResource("IconeNouveau"), d);

    /// <summary>Le dernier PDF joint a une fiche : le plus recent fait foi.</summary>
    public static PdfJoint? DernierPdf(object? fiche)
        => Donnees.Pieces(fiche).OrderBy(p => p.DateAjout).LastOrDefault();

    /// <summary>Les releves des reglements rattaches a la fiche : facture,
    /// bulletin, compte courant ou impot.</summary>
    private static List<MouvementBancaire> RelevesDe(object? fiche)
        => Donnees.Reglements
            .Where(r => fiche is Document d && r.FactureId == d.Id
                     || fiche is BulletinSalaire b && r.BulletinId == b.Id
                     || fiche is LigneCompteCourant c && r.CompteCourantId == c.Id
                     || fiche is Impot i && r.ImpotId == i.Id)
            .Select(Fenetres.ReleveDe)
            .ToList();

    private static object? LigneCliquee(Visual source) =>
        source.FindAncestorOfType<DataGridCell>(true)?.FindAncestorOfType<DataGridRow>()?.DataContext;

    /// <summary>La ligne cliquee gagne la selection, sauf si elle en fait
    /// deja partie.</summary>
    private static void SelectionnerLigne(Visual source)
    {
        if (LigneCliquee(source) is not { } ligne) return;
        var cellule = source.FindAncestorOfType<DataGridCell>(true);
        // With several rows selected, right-clicking one of them keeps the whole selection, so
        // commands on multiple rows still apply.
        if (cellule?.FindAncestorOfType<DataGrid>() is { } grille && !grille.SelectedItems.Contains(ligne))
            grille.SelectedItem = ligne;
    }

    private static DataGrid? GrilleOuvrable(Visual source)
    {
        var cellule = source.FindAncestorOfType<DataGridCell>(true);
        // Une grille ouvrable, ou une grille detail sous une grille ouvrable.
        if (cellule?.FindAncestorOfType<DataGrid>() is not { } grille) return null;
        // A detail grid qualifies only when some grid above it in the visual tree is marked
        // "ouvrable".
        if (!grille.Classes.Contains("ouvrable")
            && !(grille.Classes.Contains("detail")
                 && grille.GetVisualAncestors().OfType<DataGrid>().Any(g => g.Classes.Contains("ouvrable"))))
            return null;
        return grille;
    }

    /// <summary>
    /// The resource must exist and be a Geometry, or the cast throws.
    /// </summary>
    private static PathIcon Icone(string ressource) => Icone((Geometry)Application.Current!.FindResource(ressource)!);

    private static PathIcon Icone(Geometry dessin) => new() { Data = dessin, Width = 14, Height = 14 };

    private static PathIcon? Icone(Button b)
    {
        // The icon is rebuilt from the geometry because the button's PathIcon control is already
        // parented and cannot also serve as the menu item's icon.
        if ((b.Content as PathIcon)?.Data is { } d) return Icone(d);       // le dessin du Button
        return GetIcone(b) is { } prete ? Icone(prete) : null;             // ou le dessin pose par son balisage
    }

    public static MenuItem Entree(string libelle, object? icone, Action action, bool actif = true)
    {
        var e = new MenuItem { Header = libelle, Icon = icone, IsEnabled = actif };
        // L'action est postee : elle passe apres la commande du menu.
        e.Command = new RelayCommand(() => Avalonia.Threading.Dispatcher.UIThread.Post(action));
        return e;
    }

    /// <summary>Rejoue un bouton : son evenement Click, puis sa commande.</summary>
    public static void Rejouer(Button b, IHoteFiche f)
    {
        // A button hidden or disabled since the menu opened is not replayed.
        if (!b.IsEffectivelyEnabled || !b.IsEffectivelyVisible) return;
        // The pending input is committed first, so the action sees the value being typed.
        f.ValiderSaisie();
        // Click is raised by hand so that code-behind handlers run. The bound command is then run
        // separately, because raising the routed event does not invoke Button.Command.
        b.RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
        // Whatever the Click handler changed is seen by CanExecute, so the command may be skipped
        // after the handler has run.
        if (b.Command?.CanExecute(b.CommandParameter) == true) b.Command.Execute(b.CommandParameter);
    }
}
