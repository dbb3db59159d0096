using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Threading;
using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels;

/// <summary>Affaires, dérouleur de l'onglet Listes</summary>
public partial class AffairesViewModel(ListeAffaires liste = ListeAffaires.ASuivre) : ViewModelBase
{
    public override string CleOnglet => "affaires";

    /// <summary>Rouvrir l'onglet revient à la liste demandée, sans la fiche laissée ouverte</summary>
    public override void Reprendre(ViewModelBase demande)
    {
        if (demande is not AffairesViewModel vm) return;
        // The panel is closed before the list changes, so the reopened tab shows no deal left
        // open.
        AffaireFiltre = null;
        Liste = vm.Liste;
    }

    /// <summary>Les listes proposées, leur valeur et leur nombre</summary>
    public IReadOnlyList<ChoixListeAffaires> Listes { get; } =
    [
        new ChoixListeAffaires(ListeAffaires.ASuivre, T.Aff_ListeASuivre),
        new ChoixListeAffaires(ListeAffaires.Signees, T.Aff_ListeSignees),
        new ChoixListeAffaires(ListeAffaires.Perdues, T.Aff_ListePerdues),
        new ChoixListeAffaires(ListeAffaires.Toutes, T.Aff_ListeToutes),
    ];

    [ObservableProperty, NotifyPropertyChangedFor(nameof(Titre))]
    public partial ListeAffaires Liste { get; set; } = liste;

    partial void OnListeChanged(ListeAffaires value) => Rafraichir();

    /// <summary>Liste réduite aux affaires dont je suis responsable, Mon CRM</summary>
    [ObservableProperty]
    public partial bool MesAffaires { get; set; }

    partial void OnMesAffairesChanged(bool value) => Rafraichir();

    /// <summary>L'affaire ouverte dans son dossier, la liste cède la largeur</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(TitreDevis), nameof(TitreFactures), nameof(TitreSuivi))]
    public partial AffaireViewModel? Fiche { get; set; }

    /// <summary>La fiche intégrée, celle de l'affaire ouverte</summary>
    protected override ViewModelBase? FicheIntegree => Fiche;

    /// <inheritdoc/>
    public override bool AvecFicheIntegree => true;

    /// <summary>
    /// With no deal open, the tab titles show a count of zero.
    /// </summary>
    public string TitreDevis => Fiche?.TitreDevis ?? Langues.F(T.Aff_DevisCompte, 0);

    /// <summary>L'onglet de la fiche affiche le compte des factures</summary>
    public string TitreFactures => Fiche?.TitreFactures ?? Langues.F(T.Aff_FacturesCompte, 0);

    /// <summary>L'onglet de la fiche affiche le compte des notes</summary>
    public string TitreSuivi => Fiche?.TitreSuivi ?? Langues.F(T.Contact_SuiviCompte, 0);

    /// <summary>Info-bulle des flèches du navigateur de ligne</summary>
    public string TipPrecedent => Langues.F(T.LVM_Precedent, T.Aff_Singulier);
    public string TipSuivant => Langues.F(T.LVM_Suivant, T.Aff_Singulier);

    [ObservableProperty, NotifyPropertyChangedFor(nameof(EstVide))]
    public partial List<Affaire> Affaires { get; set; } = [];
    public bool EstVide => Affaires.Count == 0;

    [ObservableProperty]
    public partial object? Selection { get; set; }

    partial void OnSelectionChanged(object? value)
    {
        // Selecting a deal opens it; any other selected object leaves the open deal as it was.
        if (value is Affaire affaire) AffaireFiltre = affaire;
        RevoirBoutons();
    }

    protected override object? ASupprimer => Selection;

    /// <summary>L'affaire ouverte dans son volet de détail, elle réduit la liste</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(EstVoletOuvert))]
    public partial Affaire? AffaireFiltre { get; set; }
    public bool EstVoletOuvert => AffaireFiltre is not null;

    partial void OnAffaireFiltreChanged(Affaire? oldValue, Affaire? newValue)
    {
        // When leaving the open deal is refused, the callback puts the previous deal back as both
        // filter and selection, and nothing else here runs.
        if (!this.QuitterFicheIntegree(oldValue, newValue, a =>
            {
                AffaireFiltre = a;
                Selection = a;
            }))
            return;
        // Fiche follows AffaireFiltre, so a null deal yields no panel and a new deal gets its own
        // AffaireViewModel.
        Fiche = Integrer(Fiche, newValue, () => new AffaireViewModel(newValue));
        Fiche?.Rafraichir();
        // Only a closed panel clears the selection; moving to another deal keeps the highlighted
        // row.
        if (newValue is null) Selection = null;
        RevoirBoutons();
        OnPropertyChanged(nameof(Titre));
    }

    /// <summary>Fermer le volet, une fiche modifiée demande d'abord confirmation</summary>
    [RelayCommand]
    private async Task FermerVolet()
    {
        if (Fiche is { } fiche)
        {
            fiche.VerifierModifie();
            // The confirmation is only asked for when the check just above marks the form as
            // modified; declining keeps the panel open.
            if (fiche.Modifie && !await fiche.PeutFermer()) return;
        }
        SansQuestionDeLigne(() => AffaireFiltre = null);
    }

    /// <summary>L'affaire ouverte, son devis, ses factures et ses notes</summary>
    public override Func<object, bool>? Portee => AffaireFiltre is { } affaire
        ? o => ReferenceEquals(o, affaire)
            || (o is Document document && document.AffaireId == affaire.Id)
            || (o is NoteSuivi note && note.AffaireId == affaire.Id)
        : null;

    /// <summary>Le titre rappelle la liste, l'affaire ouverte et la société affichée</summary>
    public override string Titre =>
        $"{Listes.First(l => l.Valeur == Liste).Nom}{(AffaireFiltre is { } a ? " — " + a.Libelle : "")} · {Donnees.Societe.Nom}";

    /// <summary>L'affaire précédente de la liste s'ouvre dans le volet</summary>
    [RelayCommand(CanExecute = nameof(PeutPrecedente))]
    private void LignePrecedente() => AllerALAffaire(-1);
    [RelayCommand(CanExecute = nameof(PeutSuivante))]
    private void LigneSuivante() => AllerALAffaire(1);

    private bool PeutPrecedente() => APrecedente(Affaires, AffaireFiltre);
    private bool PeutSuivante() => ASuivante(Affaires, AffaireFiltre);

    private void AllerALAffaire(int pas)
    {
        // Voisine returns an object, so a neighbour of any other type opens nothing and closes the
        // panel.
        AffaireFiltre = Voisine(Affaires, AffaireFiltre, pas) as Affaire;
        // La liste native surligne la ligne, son changement s'enchaîne
        Selection = AffaireFiltre;
    }

    private void RevoirBoutons()
    {
        LignePrecedenteCommand.NotifyCanExecuteChanged();
        LigneSuivanteCommand.NotifyCanExecuteChanged();
    }

    [ObservableProperty]
    public partial string? Recherche { get; set; } = "";

    partial void OnRechercheChanged(string? value)
    {
        // The flag is reset in the finally block, so an exception during the refresh cannot leave
        // later refreshes skipping the recount for good.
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

    /// <summary>Une recherche ne recompte pas les listes</summary>
    private bool seulementLaRecherche;

    private IEnumerable<Affaire> Source(ListeAffaires liste)
    {
        var source = liste switch
        {
            ListeAffaires.ASuivre => Relations.ASuivre(Donnees.Affaires),
            ListeAffaires.Signees => Donnees.Affaires.Where(a => a.Gagnee),
            ListeAffaires.Perdues => Donnees.Affaires.Where(a => a.Etape == EtapeAffaire.Perdue),
            _ => (IEnumerable<Affaire>)Donnees.Affaires,
        };
        // The filter only applies once a current user id is configured; without one, "my deals"
        // shows the whole list.
        return MesAffaires && ReglagesCrm.MoiId is { } moi
            ? source.Where(a => a.ResponsableIds.Contains(moi))
            : source;
    }

    public override void Rafraichir()
    {
        // An open deal that no longer exists in the data is dropped first, so the panel never
        // shows a deleted deal and the steps below work on the list as it now stands.
        if (AffaireFiltre is { } ouverte && !Donnees.Affaires.Contains(ouverte)) AffaireFiltre = null;
        // The per-list counts depend only on the stage and the "my deals" filter, so a change of
        // search text skips this recount and only rebuilds the visible list.
        if (!seulementLaRecherche)
        {
            foreach (var liste in Listes) liste.Nombre = Source(liste.Valeur).Count();
        }

        Affaires = Source(Liste)
            .Where(a => ListesViewModel.Correspond(Recherche,
                a.Numero, a.Intitule, a.NomContact, a.EtapeTexte, a.Ville, a.NomOrigine))
            .OrderByDescending(a => a.Numero)
            .ToList();
        // La liste native fixe sa ligne, le surlignage reste sur l'affaire ouverte
        Dispatcher.UIThread.Post(() =>
        {
            if (AffaireFiltre is { } affaire && Affaires.Contains(affaire) && !ReferenceEquals(Selection, affaire))
                Selection = affaire;
        });
        // The open form and the tab titles are refreshed here, because their counts may have
        // changed.
        Fiche?.Rafraichir();
        OnPropertyChanged(nameof(Fiche));
        OnPropertyChanged(nameof(TitreDevis));
        OnPropertyChanged(nameof(TitreFactures));
        OnPropertyChanged(nameof(TitreSuivi));
        RevoirBoutons();
        base.Rafraichir();
    }

    [RelayCommand]
    private void Nouveau()
    {
        // Filters are cleared after the deal is created so the new deal is in the rebuilt list
        // before it is opened and selected.
        var affaire = Donnees.NouvelleAffaire(0);
        // La nouvelle affaire doit paraître dans la liste : on lève les filtres
        Recherche = "";
        MesAffaires = false;
        // Setting Liste refreshes only when the value changes, through OnListeChanged, so the list
        // is rebuilt here as well: the grid can only select a deal it holds.
        Liste = ListeAffaires.ASuivre;
        Rafraichir();
        // The new deal's data signal has the open tab re-read, and its grid is put back on the old
        // row once laid out: the deal is opened after that, or that row would ask to save it.
        Dispatcher.UIThread.Post(() =>
        {
            AffaireFiltre = affaire;
            Selection = affaire;
        }, DispatcherPriority.Background);
    }

    /// <summary>Impression de la liste, pas du dossier</summary>
    protected override string HtmlImpression() =>
        $"<h1>{Impression.E(Titre)}</h1><p class=discret>{Impression.Date(DateTime.Today)}</p>" +
        Impression.Tableau([T.Commun_Numero, T.Aff_Intitule, T.Aff_Contact, T.Commun_Statut, T.Commun_MontantHT, T.Aff_Financier, T.Aff_Origine],
            Affaires.Select(a => new[] { Impression.E(a.Numero), Impression.E(a.Intitule), Impression.E(a.NomContact),
                Impression.E(a.EtapeTexte), a.MontantHT is { } m ? Impression.Euro(m) : "", Impression.E(a.Financier), Impression.E(a.NomOrigine) }));
}

/// <summary>Un intervenant ciblé, tiers ou interlocuteur, affiché par son nom</summary>
public record CibleIntervenant(int? TiersId, int? InterlocuteurId, string Nom)
{
    public override string ToString() => Nom;
}
