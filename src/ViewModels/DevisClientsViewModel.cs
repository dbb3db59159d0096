using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

// Les DEVIS envoyés aux CLIENTS (documents type 0, sens client).
// La liste vit ici ; une fiche s'ouvre dans un VOLET, dont le volet porte DocumentViewModel tel quel.
public partial class DevisClientsViewModel : ViewModelBase
{
    public DevisClientsViewModel()
    {
    }

    // Les compteurs partent de `Listes` : une onglet ajouté y apparaît sans rien d'autre.
    public IReadOnlyList<ChoixListeDevis> Listes { get; } =
    [
        new(ListeDevis.EnCours, T.Devis_ListeEnCours),
        new(ListeDevis.Envoyes, T.Devis_ListeEnvoyes),
        new(ListeDevis.AFacturer, T.Devis_ListeAFacturer),
        new(ListeDevis.Factures, T.Devis_ListeFactures),
        new(ListeDevis.Refuses, T.Devis_ListeRefuses),
        new(ListeDevis.Tous, T.Devis_ListeTous),
    ];

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Titre))]
    private ListeDevis _liste;
    /// <summary>
    /// Changing the tab or the search recomputes states, counters and list each time.
    /// </summary>
    partial void OnListeChanged(ListeDevis value) => Rafraichir();

    [ObservableProperty]
    private string _recherche = "";
    partial void OnRechercheChanged(string value) => Rafraichir();

    public override IEnumerable<string> Filtres => new[] { nameof(Liste) };

    // Ce qu'on voit : la liste choisie + la recherche. Les COMPTEURS
    // des onglets partent du même périmètre (statut/état calculé) pour s'y retrouver.
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EstVide))]
    private List<Document> _devis = [];

    public bool EstVide => Devis.Count == 0;

    // La sélection met le devis au volet.
    [ObservableProperty]
    private Document? _selection;
    partial void OnSelectionChanged(Document? value)
    {
        // A null selection leaves the panel open; only FermerVolet or a refresh closes it.
        if (value is not null) DevisFiltre = value;
    }

    // Ce que la SURPRESSION emporte ici : le devis sélectionné.
    protected override object? ASupprimer => Selection;

    // Ce que la suppression fauche ici : un devis de la liste.
    public override Func<object?, bool> Portee => o => o is Document dv && Devis.Contains(dv);

    // Le volet : le devis dont la fiche (DocumentViewModel) est ouverte à droite.
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EstVoletOuvert), nameof(Titre))]
    private Document? _devisFiltre;
    public bool EstVoletOuvert => DevisFiltre is not null;

    /// <summary>
    /// QuitterFicheIntegree can refuse the change (unsaved sheet) and restore the previous quote
    /// through the callback, so nothing below runs then.
    /// </summary>
    partial void OnDevisFiltreChanged(Document? oldValue, Document? newValue)
    {
        if (!this.QuitterFicheIntegree(oldValue, newValue, d =>
            {
                DevisFiltre = d;
                Selection = d;
            }))
            return;
        // Integrer may keep the current sheet or build a new DocumentViewModel for the new quote.
        Fiche = Integrer(Fiche, newValue, () => new DocumentViewModel(newValue));
        Fiche?.Rafraichir();
        // Closing the panel also clears the list selection, keeping both in step.
        if (newValue is null) Selection = null;
    }

    // La fiche du devis choisi s'affiche au volet.
    protected override ViewModelBase? FicheIntegree => Fiche;

    public override bool AvecFicheIntegree => true;

    [ObservableProperty]
    private DocumentViewModel? _fiche;

    [RelayCommand]
    private async Task FermerVolet()
    {
        // An unsaved sheet that the user keeps blocks the close.
        if (!await FicheQuittable()) return;
        // The close is done without the line question, since FicheQuittable has already asked.
        SansQuestionDeLigne(() => DevisFiltre = null);
    }

    // La fiche COMPLÈTE du devis du volet, dans sa propre fenêtre.
    [RelayCommand]
    private async Task FicheComplete()
    {
        // Captured before the await so the window opens on the quote chosen at the click, even if
        // the panel changes meanwhile.
        var doc = DevisFiltre;
        if (doc is null || !await FicheQuittable()) return;
        Fenetres.Ouvrir(doc, Portee, false);
    }

    // Vrai si la fiche au volet peut se quitter (non modifiée, oublier confirmé).
    private async Task<bool> FicheQuittable()
    {
        if (Fiche is not { } fiche) return true;
        fiche.VerifierModifie();
        // Quittable when unchanged, or when the user agrees to drop the changes.
        return !(fiche.Modifie && !await fiche.PeutFermer());
    }

    /// <summary>
    /// First throws if Liste has no entry in Listes, so every ListeDevis value shown needs one.
    /// </summary>
    public override string Titre =>
        $"{T.Tit_DevisClients} — {Listes.First(l => l.Valeur == Liste).Nom}"
        + (DevisFiltre is { } d ? $" — {d.NomTiers} {d.Numero}" : "")
        + $" · {Donnees.Societe.Nom}";

    // Ce qui appartient à un onglet (le compteur et la vue partagent la même règle).
    private static bool Dans(Document d, ListeDevis liste) => liste switch
    {
        ListeDevis.EnCours   => d.Statut is "Brouillon" or "À traduire"
                                || (d.Statut == "Accepté" && d.EtatDevisCode == "ouverte"),
        ListeDevis.Envoyes   => d.Statut == "Envoyé",
        ListeDevis.AFacturer => d.EtatDevis == T.Devis_ListeAFacturer,
        ListeDevis.Factures  => d.EtatDevis == T.Devis_Facture,
        ListeDevis.Refuses   => d.Statut == "Refusé",
        _                    => true, // Tous
    };

    /// <summary>
    /// Tags each quote with a state from its invoices and work site; Dans and the counters read
    /// these, so this must run before them.
    /// </summary>
    private static void PoserEtats(List<Document> devis)
    {
        // Sums invoice TotalHT per originating quote; invoices without DevisOrigineId count toward
        // no quote.
        var factureParDevis = Donnees.Documents.Where(d => d is
        {
            Type: TypeDocument.Facture, DevisOrigineId: not null,
        })
            .GroupBy(f => f.DevisOrigineId!.Value)
            .ToDictionary(g => g.Key, g => g.Sum(f => f.TotalHT));
        foreach (var dv in devis)
        {
            // A quote with no invoice gets 0, so it is never seen as invoiced.
            var montantFacture = factureParDevis.GetValueOrDefault(dv.Id);
            // The quote's own work site wins; otherwise the one of its affaire, if any.
            var ch = Donnees.Chantier(dv.ChantierId ?? dv.Affaire?.ChantierId);
            (dv.EtatDevis, dv.EtatDevisCode) = dv.Statut switch
            {
                "Accepté" when dv.TotalHT > 0 && montantFacture >= dv.TotalHT - 0.01m
                    => (T.Devis_Facture, "signee"),
                "Accepté" when ch is not null and not
                    { DateFinReelle: null, DateReception: null } => (T.Devis_ListeAFacturer, "attente"),
                "Accepté" => (dv.Statut.Affichage(), "ouverte"),
                "Refusé" => (dv.Statut.Affichage(), "alerte"),
                "Envoyé" => (dv.Statut.Affichage(), "ouverte"),
                "À traduire" => (dv.Statut.Affichage(), "attente"),
                "Brouillon" => (dv.Statut.Affichage(), "cloturee"),
                _ => (dv.Statut.Affichage(), "perdu"),
            };
        }
    }

    public override void Rafraichir()
    {
        // One pass feeds both the counters and the visible list, so a counter always matches its
        // tab before the search is applied.
        var devisClients = Donnees.Documents.Where(d =>
            d is { Type: TypeDocument.Devis, Sens: Sens.Client, TiersId: not 0 }).ToList(); // devis ORPHELINS (TiersId = 0) hors liste
        PoserEtats(devisClients);
        // Compteurs fidèles à `Dans`.
        foreach (var choix in Listes)
            choix.Nombre = devisClients.Count(d => Dans(d, choix.Valeur));
        // The search narrows only the visible list, never the counters.
        Devis = devisClients.Where(d => Dans(d, Liste) && ListesViewModel.Correspond(
                Recherche, d.Numero, d.Objet, d.Statut, d.Statut.Affichage(), d.NomTiers,
                d.LibelleAffaire, d.NomChantier, ListesViewModel.NomsPdf(d)))
            .OrderByDescending(d => d.Numero).ToList();
        // La fiche déjà ouverte suit la liste rafraîchie (devis encore visible).
        if (DevisFiltre is { } f && !Devis.Contains(f))
            DevisFiltre = null;
        // Posted to the UI thread so the selection is restored after the view has taken the new
        // Devis list; set right away it could be lost when the list rebinds.
        Dispatcher.UIThread.Post(() =>
        {
            // ReferenceEquals avoids reassigning the same quote, which would re-run
            // OnSelectionChanged for nothing.
            if (DevisFiltre is { } ff && Devis.Contains(ff) && !ReferenceEquals(Selection, ff))
                Selection = ff;
        });
        Fiche?.Rafraichir();
        OnPropertyChanged(nameof(Fiche));
        base.Rafraichir();
    }

    // L'impression du gisement visible, sous l'en-tête de la page.
    protected override string HtmlImpression() =>
        $"<h1>{Impression.E(Titre)}</h1><p class=discret>{Impression.Date(DateTime.Today)}</p>"
        + Impression.Tableau(new[] { T.Commun_Numero, T.Commun_Date, T.Commun_Client, T.Aff_Singulier,
                T.Commun_Objet, T.Commun_TotalHT, T.Commun_Statut },
            Devis.Select(d => new[]
            {
                Impression.E(d.Numero), Impression.Date(d.Date), Impression.E(d.NomTiers),
                Impression.E(d.LibelleAffaire), Impression.E(d.Objet),
                Impression.Euro(d.TotalHT), Impression.E(d.Statut.Affichage()),
            }));
}
