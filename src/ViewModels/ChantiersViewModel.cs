using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels;

/// Liste des chantiers/dossiers, triée par nom.
public partial class ChantiersViewModel : ViewModelBase
{
    private bool seulementLaRecherche;

    public ChantiersViewModel(ListeChantiers liste = ListeChantiers.Ouverts)
    {
        Listes = new[]
        {
            new ChoixListeChantiers(ListeChantiers.Ouverts, T.Chantier_ListeOuverts),
            new ChoixListeChantiers(ListeChantiers.Fermes, T.Chantier_ListeFermes),
            new ChoixListeChantiers(ListeChantiers.Internes, T.Chantier_ListeInternes),
            new ChoixListeChantiers(ListeChantiers.FraisGeneraux, T.Mod_ChantierFraisGeneraux),
            new ChoixListeChantiers(ListeChantiers.Tous, T.Chantier_ListeTous)
        };
        Liste = liste;
        ChoisirType = () => Fenetres.Demander(T.Chantier_NouveauQuel, T.Chantier_NouveauClient,
            T.Chantier_NouveauInterne);
    }

    /// Les vues juxtaposées partagent la même liste.
    public override string CleOnglet => "chantiers";

    public override void Reprendre(ViewModelBase demande)
    {
        // Only another view of this list passes on its list choice and its open job; any other
        // request is ignored.
        if (demande is not ChantiersViewModel autre) return;
        Liste = autre.Liste;
        if (autre.ChantierFiltre is { } chantier)
        {
            ChantierFiltre = chantier;
            Selection = chantier;
        }
    }

    public IReadOnlyList<ChoixListeChantiers> Listes { get; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(Titre))]
    public partial ListeChantiers Liste { get; set; }

    partial void OnListeChanged(ListeChantiers value) => Rafraichir();

    [ObservableProperty, NotifyPropertyChangedFor(nameof(EstVide))]
    public partial List<Chantier> Chantiers { get; set; } = new();
    public bool EstVide => Chantiers.Count == 0;

    [ObservableProperty]
    public partial object? Selection { get; set; }

    partial void OnSelectionChanged(object? value)
    {
        // Only a Chantier opens the pane; a null or other selection leaves the open record as it
        // is.
        if (value is Chantier chantier) ChantierFiltre = chantier;
        RevoirBoutons();
    }

    protected override object? ASupprimer => Selection;

    // ----- Fiche du chantier choisi, dans le volet de droite -----

    /// <summary>La fiche du chantier choisi, affichée au côté de la liste.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(EstVoletOuvert), nameof(Titre))]
    public partial Chantier? ChantierFiltre { get; set; }

    partial void OnChantierFiltreChanged(Chantier? oldValue, Chantier? newValue)
    {
        // When the open record has unsaved edits, the switch can be refused; the callback puts
        // both the record and the selection back on the chosen job so the list and the pane stay
        // in step.
        if (!this.QuitterFicheIntegree<Chantier>(oldValue, newValue, c =>
            {
                ChantierFiltre = c;
                Selection = c;
            })) return;
        // The pane's record is rebuilt for the new job, or cleared when newValue is null; clearing
        // the record also clears the list selection.
        Fiche = Integrer(Fiche, newValue, () => new ChantierViewModel(newValue));
        Fiche?.Rafraichir();
        if (newValue is null) Selection = null;
        RevoirBoutons();
    }

    public bool EstVoletOuvert => ChantierFiltre is not null;
    protected override ViewModelBase? FicheIntegree => Fiche;
    public override bool AvecFicheIntegree => true;

    [ObservableProperty]
    public partial ChantierViewModel? Fiche { get; set; }

    [RelayCommand]
    private async Task FermerVolet()
    {
        // Unsaved edits in the pane must be kept or dropped before it closes; a refusal leaves the
        // pane open.
        if (!await FicheQuittable()) return;
        SansQuestionDeLigne(() => ChantierFiltre = null);
    }

    /// <summary>« Fiche complète » : le chantier s'ouvre dans son propre panel, avec tous les
    /// onglets.</summary>
    [RelayCommand]
    private async Task FicheComplete()
    {
        Chantier? chantier = ChantierFiltre;
        if (chantier is null || !await FicheQuittable()) return;
        Fenetres.Ouvrir(chantier);
    }

    /// <summary>La fiche intégrée laisse-t-elle partir le contexte que la liste lui a prêté ?</summary>
    private async Task<bool> FicheQuittable()
    {
        ChantierViewModel? fiche = Fiche;
        if (fiche is null) return true;
        // Modifie is brought up to date first, so the question is only asked when something really
        // changed.
        fiche.VerifierModifie();
        return !fiche.Modifie || await fiche.PeutFermer();
    }

    /// <summary>
    /// Example: open list, job "Dupont", company "Welta" gives "Ouverts — Dupont · Welta" (with the
    /// list's own translated name).
    /// </summary>
    public override string Titre => Listes.First(l => l.Valeur == Liste).Nom
        + (ChantierFiltre is { } chantier ? " — " + chantier.Nom : "")
        + " · " + Donnees.Societe.Nom;

    /// Les flèches parcourent +/- la sélection dans l'ordre affiché.
    [RelayCommand(CanExecute = nameof(PeutPrecedente))]
    private void LignePrecedente() => AllerAuChantier(-1);

    [RelayCommand(CanExecute = nameof(PeutSuivante))]
    private void LigneSuivante() => AllerAuChantier(1);

    private bool PeutPrecedente() => APrecedente(Chantiers, ChantierFiltre);
    private bool PeutSuivante() => ASuivante(Chantiers, ChantierFiltre);

    private void AllerAuChantier(int pas)
    {
        // Voisine steps by pas in the displayed, name-sorted order; the selection follows so the
        // row and the pane match.
        ChantierFiltre = Voisine(Chantiers, ChantierFiltre, pas) as Chantier;
        Selection = ChantierFiltre;
    }

    private void RevoirBoutons()
    {
        LignePrecedenteCommand.NotifyCanExecuteChanged();
        LigneSuivanteCommand.NotifyCanExecuteChanged();
    }

    [ObservableProperty]
    public partial string Recherche { get; set; } = "";

    partial void OnRechercheChanged(string value)
    {
        // Marks this refresh as search-only; the finally clears the flag even if the refresh
        // throws, so a later load or save still recounts the lists.
        seulementLaRecherche = true;
        try
        {
            Rafraichir();
        }
        finally
        {
            seulementLaRecherche = false;
        }
    }

    private static IEnumerable<Chantier> Source(ListeChantiers liste) => liste switch
    {
        // « Ouverts » : tous les chantiers ouverts sauf les frais généraux et les internes.
        ListeChantiers.Ouverts => Donnees.Chantiers.Where(c => c.Ouvert && !c.EstFraisGeneraux && !c.EstInterne),
        ListeChantiers.Internes => Donnees.Chantiers.Where(c => c.EstInterne),
        ListeChantiers.FraisGeneraux => Donnees.Chantiers.Where(c => c.EstFraisGeneraux),
        ListeChantiers.Fermes => Donnees.Chantiers.Where(c => !c.Ouvert),
        _ => Donnees.Chantiers
    };

    /// Ce que la fiche ouverte devient après un chargement ou un enregistrement : celle qui existe
    /// encore, ou rien quand la liste affichée ne la contient plus.
    public override void Rafraichir()
    {
        // La fiche d'un chantier supprimé (dans l'onglet ou au panel) disparaît avec lui.
        if (ChantierFiltre is { } chantierOuvert
            && !Donnees.Chantiers.Contains(chantierOuvert)) ChantierFiltre = null;
        // The per-list counts only change when the data changes, so a keystroke in the search box
        // skips recounting every list and only refilters the shown one.
        if (!seulementLaRecherche)
            foreach (ChoixListeChantiers entree in Listes)
                entree.Nombre = Source(entree.Valeur).Count();
        Chantiers = Source(Liste)
            .Where(c => ListesViewModel.Correspond(Recherche, c.Nom, c.NomClient, c.NomType,
                c.Etat, c.Avancement, c.Ville))
            .OrderBy(c => c.Nom)
            .ToList();
        // La liste est reconstruite : la ligne choisie (volet ou panel) y est une nouvelle instance,
        // qui reprend la sélection sans changer la fiche, ouverte sur l'objet.
        Dispatcher.UIThread.Post(() =>
        {
            if (ChantierFiltre is { } chantier && Chantiers.Contains(chantier)
                && !ReferenceEquals(Selection, chantier)) Selection = chantier;
        });
        Fiche?.Rafraichir();
        // Raised by hand because Fiche may keep the same instance while its content has been
        // refreshed.
        OnPropertyChanged(nameof(Fiche));
        RevoirBoutons();
        base.Rafraichir();
    }

    /// Choix du type (client ou interne) par la fenêtre centrale : une nouvelle mission client ou un
    /// chantier interne à part entière.
    internal Func<Task<bool?>> ChoisirType { get; set; }

    [RelayCommand]
    private async Task Nouveau()
    {
        // A null answer means the question was dismissed and nothing is created; true gives a
        // client mission, false an internal job.
        if (await ChoisirType() is not { } client) return;
        Fenetres.Ouvrir(Donnees.NouveauChantier(client
            ? TypeChantier.Client : TypeChantier.Interne));
    }

    protected override string HtmlImpression() =>
        $"<h1>{Impression.E(Titre)}</h1>"
        + $"<p class=discret>{Impression.Date(DateTime.Today)}</p>"
        + Impression.Tableau([T.Commun_Nom, T.Commun_Client, T.Commun_Type, T.Commun_Etat,
            T.Chantier_Avancement, T.Chantier_Ouverture, T.Chantier_Fermeture],
            Chantiers.Select(c => new[] { Impression.E(c.Nom), Impression.E(c.NomClient),
                Impression.E(c.NomType), Impression.E(c.Etat), Impression.E(c.Avancement),
                Impression.Date(c.DateOuverture), Impression.Date(c.DateFermeture) }));
}
