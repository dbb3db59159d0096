using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>Le cas d'un document qui décide des colonnes du détail à masquer (voir
/// <see cref="DocumentViewModel.MasquerLesColonnes"/>).</summary>
public enum ScenarioExtraction
{
    /// <summary>Un document d'achat : ni ouvrage ni main-d'œuvre, ses colonnes « ouvrage » partent.</summary>
    CommandeAtelier,
    /// <summary>Un devis client : pas de catégorie de commande, ses colonnes « categorie » partent.</summary>
    Tcd,
}

/// <summary>La fiche d'un devis ou d'une facture, client ou fournisseur : l'entête, les lignes
/// (ouvrages, main-d'œuvre, détail, photos), les totaux et la TVA par taux, les commandes liées,
/// les règlements, les PDF et leur envoi.</summary>
public partial class DocumentViewModel : ViewModelBase, IAccepteLesPdf, IAvecDemandesPrix
{
    public DocumentViewModel(Document document)
    {
        Document = document;
        listeTiers = [];
        categories = [];
        listeChantiers = [];
        reglements = [];
        commandesFacture = [];
        commandesALier = [];
        lignesBudget = [];
        demandesPrix = [];
        etatLecture = "";
        // Les totaux suivent la saisie des lignes, pas seulement le prochain Rafraichir.
        Document.Lignes.CollectionChanged += LignesChangees;
        foreach (var l in Document.Lignes) l.PropertyChanged += LigneChangee;
        Document.PropertyChanged += DocumentChange;
    }

    public Document Document { get; }
    public override object Element => Document;

    /// <summary>Vrai pendant une analyse en série (« Analyser les PDF » d'une liste) : aucune question,
    /// aucun message ; l'appelant fait le bilan.</summary>
    public bool EnSerie { get; init; }

    /// <summary>La vue masque les colonnes du détail propres au cas donné.</summary>
    public event Action<ScenarioExtraction>? MasquerLesColonnes;

    public bool EstClient => Document.Sens == Sens.Client;
    public bool EstFacture => Document.Type == TypeDocument.Facture;
    public bool EstDevisClient => EstClient && Document.Type == TypeDocument.Devis;

    /// <summary>Le numéro d'un document client vient du compteur (provisoire puis définitif à la
    /// validation) ; celui d'un document fournisseur est le sien, saisi.</summary>
    public bool NumeroAutomatique => EstClient;

    protected override object NouvelleFiche() => Donnees.NouveauDocument(Document.Type, Document.Sens, Document.TiersId);
    public override Func<object, bool>? Portee => DuTiers(Document.TiersId);

    public override string Titre => Langues.F(T.DocVM_Titre,
        EstFacture ? T.Type_Facture : T.Type_Devis, Document.Numero,
        Tiers?.ToString() ?? Langues.F(T.Mod_SansTiers, SensTexte.Nom(Document.Sens)));

    /// <summary>Les statuts qu'un document de ce type et de ce sens peut prendre (clés stockées).</summary>
    public List<string> Statuts => (Document.Type, Document.Sens) switch
    {
        (TypeDocument.Devis, _) => ["Brouillon", "À traduire", "Envoyé", "Accepté", "Refusé", "Remplacé"],
        (_, Sens.Client) => ["Émise", "Annulée"],
        _ => ["Reçue", "À vérifier", "Contestée", "Annulée"],
    };

    // ── Totaux ───────────────────────────────────────────────────────────────

    public decimal TotalHT => Document.TotalHT;
    public decimal TotalTTC => Document.TotalTTC;
    /// <summary>Le récapitulatif de TVA : base et montant par taux, arrondis taux par taux.</summary>
    public List<Document.TvaTaux> TvaParTaux => Document.TvaParTaux;

    /// <summary>Ce qui change avec les lignes : chaque saisie dans la grille les renouvelle.</summary>
    private static readonly string[] SuiventLesLignes =
    [
        nameof(TotalHT), nameof(TotalTTC), nameof(TvaParTaux), nameof(TtcDocument), nameof(TtcSaisi),
        nameof(AvertissementTtc), nameof(EstAvoir),
    ];

    private void LignesChangees(object? s, NotifyCollectionChangedEventArgs e)
    {
        // A Reset carries no OldItems; the lines cleared that way keep their handler, which only
        // refreshes totals.
        foreach (Ligne l in e.OldItems ?? Array.Empty<object>()) l.PropertyChanged -= LigneChangee;
        foreach (Ligne l in e.NewItems ?? Array.Empty<object>()) l.PropertyChanged += LigneChangee;
        TotauxChanges();
    }

    private void LigneChangee(object? s, PropertyChangedEventArgs e) => TotauxChanges();

    private void DocumentChange(object? s, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Models.Document.TotalTtcDocument)) TotauxChanges();
        else if (e.PropertyName == nameof(Models.Document.Numero)) OnPropertyChanged(nameof(Titre));
        // A supplier invoice turned into a client invoice changes its list of statuses: the status
        // box must offer the new one, or it would write back an empty status.
        else if (e.PropertyName == nameof(Models.Document.Sens)) OnPropertyChanged(nameof(Statuts));
    }

    private void TotauxChanges()
    {
        foreach (var p in SuiventLesLignes) OnPropertyChanged(p);
        // The budget of a quote follows its lines too; other documents have none.
        if (EstDevisClient) LignesBudget = Depenses.BudgetDevis(Document, Donnees.Categories);
    }

    /// <summary>L'onglet ferme : les lignes du document ne tiennent plus cette fiche en vie.</summary>
    public override void Ferme()
    {
        Document.Lignes.CollectionChanged -= LignesChangees;
        foreach (var l in Document.Lignes) l.PropertyChanged -= LigneChangee;
        Document.PropertyChanged -= DocumentChange;
    }

    // ── Enregistrement ───────────────────────────────────────────────────────

    /// <summary>Une échéance avant la date du document, ou des commandes liées d'un autre
    /// fournisseur, se confirment ; en série, rien n'est demandé.</summary>
    protected override async Task<bool> PeutEnregistrer()
    {
        if (EnSerie) return true;
        if (Document.Echeance < Document.Date
            && !await Fenetres.Confirmer(T.DocVM_EcheanceAvantDate, T.Commun_Enregistrer))
            return false;
        return !Document.CommandeIds.Select(Donnees.Commande).Any(c => c is not null && c.TiersId != Document.TiersId)
            || await Fenetres.Confirmer(T.DocVM_CommandesAutreFournisseur, T.Commun_Enregistrer);
    }

    /// <summary>Les lignes vides (ni désignation, ni prix, ni détail) ne partent pas en base.</summary>
    protected override void AvantEnregistrement() => Donnees.RetirerLignesVides(Document);

    protected override bool Sauver()
    {
        if (!base.Sauver()) return false;
        // Le tiers proposé par la lecture est parti avec le document : il n'est plus une proposition.
        TiersPropose = null;
        return true;
    }

    // ── Rafraîchissement ─────────────────────────────────────────────────────

    /// <summary>Les propriétés calculées sur le document et ses voisins, annoncées à chaque
    /// rafraîchissement.</summary>
    private static readonly string[] Calculees =
    [
        nameof(Tiers), nameof(NomTiers), nameof(TiersModifiable), nameof(Affaire), nameof(AvecAffaire),
        nameof(Categorie), nameof(Chantier), nameof(ChantierVisible),
        nameof(ChantierDevis), nameof(ChantierDevisVisible), nameof(HorsActivite), nameof(DevisOrigine),
        nameof(DevisVisible), nameof(FrequenceId), nameof(RecurrenceActiveSiFrequence), nameof(MontantRegle),
        nameof(ClientAyantMail), nameof(ClientAyantMobile), nameof(PdfJointExiste), nameof(TraductionVisible),
        nameof(LibelleObjetTraduit), nameof(Statuts), nameof(Acceptable), nameof(TransformableEnFacture),
    ];

    public override void Rafraichir()
    {
        RechargerListes();
        Reglements = Document.Reglements;
        ListerCommandes();
        LignesBudget = EstDevisClient ? Depenses.BudgetDevis(Document, Donnees.Categories) : [];
        DemandesPrix = Document.AffaireId is int a ? Donnees.DemandesDeLAffaire(a) : [];
        foreach (var p in Calculees.Concat(SuiventLesLignes)) OnPropertyChanged(p);
        // The view hides the detail columns that do not apply to this document.
        if (!EstClient) MasquerLesColonnes?.Invoke(ScenarioExtraction.CommandeAtelier);
        if (EstDevisClient) MasquerLesColonnes?.Invoke(ScenarioExtraction.Tcd);
        base.Rafraichir();
    }

    protected override string HtmlImpression()
    {
        var d = Document;
        var taux = d.TotalTtcDocument == null
            ? d.TvaParTaux.Select(t => $"<tr><td>{T.Commun_TVA} {t.Taux:0.##} %</td><td>{Impression.Euro(t.Tva)}</td></tr>")
            : [$"<tr><td>{T.Commun_TVA}</td><td>{Impression.Euro(d.TotalTva)}</td></tr>"];
        return $"""
            <div class=entete><div>{Impression.Coordonnees(Donnees.Societe, null)}</div>
              <div><h1>{Impression.E(Titre)}</h1>{Langues.Deux(T.Commun_Date)}{Impression.Date(d.Date)}<br>{Langues.Deux(T.Commun_Statut)}{Impression.E(d.StatutAffiche)}</div></div>
            <h2>{Impression.E(d.NomSens)}</h2><p>{(Tiers is { } t ? Impression.Coordonnees(t, null) : "")}</p>
            <p>{Langues.Deux(T.Commun_Objet)}{Impression.E(d.Objet)}</p>
            {Impression.Tableau([T.Commun_Designation, T.Imp_Qte, T.Doc_PrixUnitaireHT, T.Doc_TvaPourcent, T.Commun_TotalHT],
                d.Lignes.Select(l => new[] { Impression.EnForme(l.Designation), l.Quantite.ToString("0.##"), Impression.Euro(l.PrixApplique), l.TauxTva.ToString("0.##"), Impression.Euro(l.TotalHT) }))}
            <table class=totaux>
              <tr><td>{T.Commun_TotalHT}</td><td>{Impression.Euro(d.TotalHT)}</td></tr>{string.Concat(taux)}
              <tr><td><b>{T.Commun_TotalTTC}</b></td><td><b>{Impression.Euro(d.TotalTTC)}</b></td></tr>
              {(EstFacture ? $"<tr><td>{T.Imp_DejaRegle}</td><td>{Impression.Euro(d.Regle)}</td></tr><tr><td><b>{T.Chantier_ResteAPayer}</b></td><td><b>{Impression.Euro(d.Reste)}</b></td></tr>" : "")}
            </table>
            {(d.ConditionsImprimees(Langues.Courante, Donnees.Societe) is { Length: > 0 } c ? $"<h2>{T.Imp_Conditions}</h2><p>{Impression.E(c)}</p>" : "")}
            {(string.IsNullOrWhiteSpace(d.Notes) ? "" : $"<h2>{T.Commun_Notes}</h2><p>{Impression.E(d.Notes)}</p>")}
            """;
    }
}
