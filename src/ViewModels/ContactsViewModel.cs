using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels;

/// <summary>Les contacts : une liste de ceux à voir (tous, prospects, clients, perdus, sans
/// affaire ou apporteurs) et la fiche du compte courant. Le même tableau sert à chaque liste ; un onglet
/// par liste, c'est juste le raccourci pour y aller tout de suite (<see cref="Liste"/>).</summary>
public partial class ContactsViewModel : ViewModelBase
{
    public ContactsViewModel(ListeContacts liste = ListeContacts.Tous)
    {
        Listes = NouvellesListes();
        // A requested list that is not offered, for example prospects without the CRM module,
        // falls back to the list of all.
        Liste = Listes.Any(l => l.Valeur == liste) ? liste : ListeContacts.Tous;
    }

    public override string CleOnglet => "contacts";

    /// <summary>Le même onglet rouvert sur une autre liste ; on ne l'ouvre pas à deux.</summary>
    public override void Reprendre(ViewModelBase demande)
    {
        if (demande is not ContactsViewModel contacts)
            return;
        // The pane is closed before switching lists, so the reopened tab starts without a record.
        TiersFiltre = null;
        Liste = contacts.Liste;
    }

    /// <summary>Sans le module CRM, il ne reste que la liste de tous et celle des clients.</summary>
    public static IReadOnlyList<ChoixListeContacts> NouvellesListes() =>
        ToutesLesListes().Where(l => Modules.Ouvert(Module.Crm) || l.Valeur is ListeContacts.Tous or ListeContacts.Clients).ToList();

    private static ChoixListeContacts[] ToutesLesListes() =>
    [
        new(ListeContacts.Tous, T.Contact_ListeTous), new(ListeContacts.Prospects, T.Contact_ListeProspects),
        new(ListeContacts.Clients, T.Contact_ListeClients), new(ListeContacts.Perdus, T.Contact_ListePerdus),
        new(ListeContacts.SansAffaire, T.Contact_ListeSansAffaire), new(ListeContacts.Apporteurs, T.Contact_ListeApporteurs),
    ];

    /// <summary>Les listes offertes, chacune avec son nombre de comptes.</summary>
    public IReadOnlyList<ChoixListeContacts> Listes { get; }

    /// <summary>La liste affichée.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Titre))]
    public partial ListeContacts Liste { get; set; }

    /// <summary>La fiche du compte ouvert dans le volet ; ses titres suivent (voir
    /// <see cref="OnFicheChanged"/>).</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(TitreAffaires), nameof(TitreSuivi), nameof(TitreDocuments),
        nameof(TitreInterlocuteurs))]
    public partial TiersViewModel? Fiche { get; set; }

    private void TitreDeLaFiche(object? sender, PropertyChangedEventArgs e)
    {
        // The record's notes title feeds TitreSuivi; other property names are ignored.
        var titre = e.PropertyName switch
        {
            nameof(TiersViewModel.TitreAffaires) => nameof(TitreAffaires),
            nameof(TiersViewModel.TitreNotes) => nameof(TitreSuivi),
            nameof(TiersViewModel.TitreDocuments) => nameof(TitreDocuments),
            nameof(TiersViewModel.TitreInterlocuteurs) => nameof(TitreInterlocuteurs),
            _ => null,
        };
        if (titre is not null)
            OnPropertyChanged(titre);
    }

    protected override ViewModelBase? FicheIntegree => Fiche;
    public override bool AvecFicheIntegree => true;

    // Les titres du fil (« Affaires de DUPONT », « Notes de DUPONT »…).
    public string TitreAffaires => Fiche?.TitreAffaires ?? Langues.F(T.Contact_AffairesCompte, 0);
    /// <summary>Le titre des notes de la fiche, sous le nom de suivi.</summary>
    public string TitreSuivi => Fiche?.TitreNotes ?? Langues.F(T.Contact_SuiviCompte, 0);
    public string TitreDocuments => Fiche?.TitreDocuments ?? Langues.F(T.Contact_DocumentsCompte, 0);
    public string TitreInterlocuteurs => Fiche?.TitreInterlocuteurs ?? Langues.F(T.Contact_InterlocuteursCompte, 0);

    public string TipPrecedent => Langues.F(T.LVM_Precedent, T.Contact_Singulier);
    public string TipSuivant => Langues.F(T.LVM_Suivant, T.Contact_Singulier);

    // --- La liste -----------------------------------------------------------

    [ObservableProperty, NotifyPropertyChangedFor(nameof(EstVide))]
    public partial List<Tiers>? Tiers { get; set; } = [];

    /// <summary>
    /// A null list counts as empty.
    /// </summary>
    public bool EstVide => (Tiers ?? []).Count == 0;

    [ObservableProperty]
    public partial object? Selection { get; set; }

    protected override object? ASupprimer => Selection;

    // --- La fiche du compte courant (un volet sous la liste) ---------------

    /// <summary>Le compte dont la fiche est ouverte ; <c>null</c> : pas de fiche.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(EstVoletOuvert))]
    public partial Tiers? TiersFiltre { get; set; }

    public bool EstVoletOuvert => TiersFiltre != null;

    [RelayCommand]
    private async Task FermerVolet()
    {
        // Une fiche modifiée demande avant de se fermer.
        if (Fiche is { } fiche)
        {
            fiche.VerifierModifie();
            // The confirmation is asked only when the record reports changes after
            // VerifierModifie; declining keeps the pane open.
            if (fiche.Modifie && !await fiche.PeutFermer())
                return;
        }
        SansQuestionDeLigne(() => TiersFiltre = null);
    }

    /// <summary>Seuls les éléments du compte de la fiche quand elle est ouverte.</summary>
    public override Func<object, bool>? Portee => TiersFiltre is { } t ? DuTiers(t.Id) : null;

    // --- Filtrage ----------------------------------------------------------

    public override string Titre => $"{Listes.First(l => l.Valeur == Liste).Nom}"
        + (TiersFiltre is null ? "" : $" — {TiersFiltre}") + $" · {Donnees.Societe.Nom}";

    /// <summary>Le compte précédent ou suivant de la liste ; sa fiche s'ouvre.</summary>
    [RelayCommand(CanExecute = nameof(PeutPrecedente))]
    private void LignePrecedente() => AllerAuContact(-1);
    [RelayCommand(CanExecute = nameof(PeutSuivante))]
    private void LigneSuivante() => AllerAuContact(1);

    private bool PeutPrecedente() => APrecedente(Tiers, TiersFiltre);
    private bool PeutSuivante() => ASuivante(Tiers, TiersFiltre);

    private void AllerAuContact(int pas)
    {
        // Voisine's result is cast with as, so anything that is not a Tiers becomes null and
        // closes the pane. The selection follows, so the table highlight stays in step with the
        // record.
        TiersFiltre = Voisine(Tiers, TiersFiltre, pas) as Tiers;
        Selection = TiersFiltre;
    }

    /// <summary>Les boutons précédent et suivant revoient leur état.</summary>
    private void RevoirBoutons()
    {
        LignePrecedenteCommand.NotifyCanExecuteChanged();
        LigneSuivanteCommand.NotifyCanExecuteChanged();
    }

    /// <summary>Le mot de recherche, en direct.</summary>
    [ObservableProperty]
    public partial string Recherche { get; set; } = "";

    /// <summary>Une autre liste : le tableau se refait.</summary>
    partial void OnListeChanged(ListeContacts value) => Rafraichir();

    /// <summary>Les titres suivent la fiche du volet.</summary>
    partial void OnFicheChanged(TiersViewModel? oldValue, TiersViewModel? newValue)
    {
        // Unhooking the old record stops its title changes from reaching this view after it has
        // been replaced.
        if (oldValue is not null)
            oldValue.PropertyChanged -= TitreDeLaFiche;
        if (newValue is not null)
            newValue.PropertyChanged += TitreDeLaFiche;
    }

    /// <summary>Choisir un compte ouvre sa fiche.</summary>
    partial void OnSelectionChanged(object? value)
    {
        // A selection that is not a Tiers, such as null, leaves the pane as it is; the buttons are
        // still rechecked.
        if (value is Tiers tiers)
            TiersFiltre = tiers;
        RevoirBoutons();
    }

    /// <summary>Le volet : ouvert sur le compte choisi, fermé sans compte.</summary>
    partial void OnTiersFiltreChanged(Tiers? oldValue, Tiers? newValue)
    {
        // When leaving the open record is refused, the rest is skipped. The callback lets
        // QuitterFicheIntegree put back both the pane's account and the table selection.
        if (!QuitterFicheIntegree(oldValue, newValue, t => { TiersFiltre = t; Selection = t; }))
            return;
        var tiers = newValue;
        Fiche = Integrer(Fiche, tiers, () => new TiersViewModel(tiers!));
        Fiche?.Rafraichir();
        // With no account the table selection is cleared too, so the table does not keep
        // highlighting a row whose record is closed.
        if (tiers == null)
            Selection = null;
        RevoirBoutons();
        OnPropertyChanged(nameof(Titre));
    }

    /// <summary>Le mot, en direct : le tableau filtré suit ; les nombres des listes ne
    /// se refont pas.</summary>
    partial void OnRechercheChanged(string value)
    {
        // The flag keeps the list counts from being recomputed on each keystroke, and finally
        // resets it even if the refresh throws, so later refreshes count again.
        seulementLaRecherche = true;
        try { Rafraichir(); } finally { seulementLaRecherche = false; }
    }
    private bool seulementLaRecherche;

    public override void Rafraichir()
    {
        // An open account that is no longer in the data closes the pane before the table is
        // rebuilt, so no record is shown for a vanished account.
        if (TiersFiltre is { } opened && !Donnees.TousLesTiers.Contains(opened))
            TiersFiltre = null;

        if (!seulementLaRecherche)
        {
            // The data is read once into lists and shared by every list count, instead of being
            // enumerated again for each list.
            var affaires = Donnees.Affaires.ToList();
            var tous = Donnees.TousLesTiers.ToList();
            foreach (var choix in Listes) choix.Nombre = Relations.Liste(choix.Valeur, tous, affaires).Count;
        }

        // Rows are sorted by display name before the search filter. The counts above ignore the
        // search, so a count can exceed the rows shown.
        Tiers = Relations.Liste(Liste, Donnees.TousLesTiers.OrderBy(t => t.ToString()), Donnees.Affaires)
            .Where(c => ListesViewModel.Correspond(Recherche, c.ToString(), c.Email, c.Telephone,
                c.Ville, c.CodePostal, c.NumeroFiscal,
                string.Join(" ", c.Interlocuteurs.Select(i => i.Nom)))).ToList();

        // This is posted to the UI thread so the table has taken the new list before the row is
        // reselected. It only fires when the account is still listed and not already selected, so
        // it does not re-trigger OnSelectionChanged needlessly.
        Dispatcher.UIThread.Post(() =>
        {
            if (TiersFiltre is { } t && Tiers.Contains(t) && Selection != t)
                Selection = TiersFiltre;
        });

        Fiche?.Rafraichir();
        // These notifications are raised even when Fiche is unchanged, so bindings reread the
        // refreshed record and its titles.
        OnPropertyChanged(nameof(Fiche));
        OnPropertyChanged(nameof(TitreAffaires));
        OnPropertyChanged(nameof(TitreSuivi));
        OnPropertyChanged(nameof(TitreDocuments));
        OnPropertyChanged(nameof(TitreInterlocuteurs));
        RevoirBoutons();
        base.Rafraichir();
    }

    // ---- Nouveau compte --------------------------------------------------

    /// <summary>Un compte vierge : la recherche s'efface, la liste revient à tous et sa fiche
    /// s'ouvre.</summary>
    [RelayCommand]
    private void Nouveau()
    {
        var nouveau = Donnees.NouveauTiers();
        // The search is cleared and the list set to all first, then the table is rebuilt even when
        // neither changed, so the new blank account is in the table when it gets selected.
        Recherche = "";
        Liste = ListeContacts.Tous;
        Rafraichir();
        // The new account's data signal has the open tab re-read, and its table is put back on the
        // old row once laid out: the account is opened after that, or that row would ask to save it.
        Dispatcher.UIThread.Post(() =>
        {
            TiersFiltre = nouveau;
            Selection = nouveau;
        }, DispatcherPriority.Background);
    }

    protected override string HtmlImpression() =>
        $"<h1>{Impression.E(Titre)}</h1><p class=discret>{Impression.Date(DateTime.Today)}</p>"
        + Impression.Tableau([T.Contact_Singulier, T.Commun_Statut, T.Commun_Telephone, T.Commun_Email, T.Commun_Ville],
            (Tiers ?? []).Select(c => new[] { Impression.E(c.ToString()), Impression.E(c.Statut), Impression.E(c.Telephone),
                Impression.E(c.Email), Impression.E(c.Ville) }));
}
