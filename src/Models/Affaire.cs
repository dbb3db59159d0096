using System.Collections.ObjectModel;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using DalsaLix.Services;

namespace DalsaLix.Models;

/// L'affaire : le cœur du CRM. Porte le client (le Tiers contact) et le
/// suivi. Les montants se dérivent de ses devis via Services.Relations,
/// sans colonne au compteur à tenir à jour.
public partial class Affaire : ObservableObject
{
    /// <summary>
    /// Id links notes and documents to this affair through their AffaireId; derived lists stay
    /// empty while no item carries it.
    /// </summary>
    public int Id { get; set; }
    public int Version { get; set; }

    /// Numéro et Intitule sont les deux cases saisissables du titre d'une
    /// affaire : les blocs Libelle/Titre/SousTitre se calculent là-dessus,
    /// donc chaque changement doit les prévenir.
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Libelle), nameof(Titre), nameof(SousTitre))]
    private string _numero = "";   // Num
    /// <summary>
    /// Trimmed-empty checks in Titre and SousTitre decide which of Numero or Intitule leads, so
    /// both notify the same three titles.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Libelle), nameof(Titre), nameof(SousTitre))]
    private string _intitule = ""; // Intitulé
    public DateTime DateCreation { get; set; } = DateTime.Today; // DateAff
    [ObservableProperty]
    private string _adresse = "";
    [ObservableProperty]
    private string _codePostal = "";
    [ObservableProperty]
    private string _ville = "";

    /// Le client de l'affaire : un Tiers du carnet.
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Libelle), nameof(NomContact), nameof(SousTitre))]
    private int _tiersId; // Tiers

    /// <summary>
    /// Ouverte, Gagnee, EtapeTexte and EtapeCode all read Etape, so each must be notified here or
    /// bound views go stale.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Ouverte), nameof(Gagnee), nameof(EtapeTexte), nameof(EtapeCode))]
    private EtapeAffaire _etape;

    [ObservableProperty]
    private int? _origineId;
    [ObservableProperty]
    private int? _apporteurId;
    [ObservableProperty]
    private bool _clientExistant;
    [ObservableProperty]
    private int? _chantierId;
    [ObservableProperty]
    private int _pourcentageReussite; // CentRéus
    [ObservableProperty]
    private decimal? _montantEstime;

    /// Le payeur : quand la facture doit partir à quelqu'un d'autre que
    /// l'interlocuteur. Null quand le payeur c'est le client ; le payeur
    /// effectif, voir plus bas.
    [ObservableProperty]
    private int? _payeurId;

    [ObservableProperty]
    private DateTime? _dateSignaturePrevue;
    [ObservableProperty]
    private DateTime? _dateDebutPrevue;
    [ObservableProperty]
    private int? _dureeSemaines;
    [ObservableProperty]
    private DateTime? _dateFinPrevue;

    [ObservableProperty]
    private DateTime? _dateSignature;
    /// Le devis signé, choisi à la main.
    [ObservableProperty]
    private int? _devisValideId;
    [ObservableProperty]
    private decimal? _montantSigne;
    [ObservableProperty]
    private string _motifPerte = ""; // MotifPerte

    public string Notes { get; set; } = "";
    /// <summary>
    /// Plain collections with no change notification for NomsResponsables; a view showing it
    /// refreshes only when the property is read again.
    /// </summary>
    public ObservableCollection<int> ResponsableIds { get; set; } = new();
    public ObservableCollection<EtapePaiement> Echeancier { get; set; } = new();
    public ObservableCollection<Intervenant> Intervenants { get; set; } = new();

    // --- calculé ---

    [JsonIgnore]
    public bool Ouverte => EtapeAffaireTexte.Ouverte(Etape);
    [JsonIgnore]
    public bool Gagnee  => EtapeAffaireTexte.Gagnee(Etape);
    [JsonIgnore]
    public string EtapeTexte => EtapeAffaireTexte.Libelle(Etape);

    /// Étape → le texte attendu par l'API cloud.
    [JsonIgnore]
    public string EtapeCode => Etape switch
    {
        EtapeAffaire.Signee   => "signee",
        EtapeAffaire.Cloturee => "cloturee",
        EtapeAffaire.Perdue   => "perdu",
        _                     => "ouverte",
    };

    /// <summary>
    /// Looked up on each read from the shared Donnees store; null when no Tiers matches TiersId,
    /// which NomContact turns into "".
    /// </summary>
    [JsonIgnore]
    public Tiers? Contact => Donnees.Tiers(TiersId);
    [JsonIgnore]
    public string NomContact => Contact?.ToString() ?? "";

    /// Le payeur effectif : le payeur quand il est posé, sinon le client.
    [JsonIgnore]
    public int PayeurEffectifId => PayeurId ?? TiersId;
    /// <summary>
    /// Falls back to the client when PayeurId is null, so an empty payer still prints the client's
    /// name.
    /// </summary>
    [JsonIgnore]
    public string NomPayeur => Donnees.Tiers(PayeurEffectifId)?.ToString() ?? "";
    /// L'origine : le client existant prime, puis l'apporteur quand il est
    /// posé, sinon la liste.
    [JsonIgnore]
    public string NomOrigine => ClientExistant ? T.Aff_ClientExistant
        : ApporteurId is int apporteurId
            ? Donnees.Tiers(apporteurId)?.ToString() ?? ""
            : Donnees.Origine(OrigineId)?.Nom ?? "";

    [JsonIgnore]
    public string NomsResponsables => Donnees.NomsResponsables(ResponsableIds);
    [JsonIgnore]
    public string NomChantier => Donnees.Chantier(ChantierId)?.Nom ?? "";

    /// <summary>
    /// These totals are recomputed from Donnees.Documents on every read; nothing here caches them,
    /// so they follow edits to the shared lists.
    /// </summary>
    [JsonIgnore]
    public List<Document> Versions => Relations.Versions(this, Donnees.Documents);
    /// Le devis que l'affaire pointe. Null quand il n'y en a pas — la fiche
    /// affiche un état plutôt qu'un montant à zéro inventé.
    [JsonIgnore]
    public Document? DevisActif => Relations.DevisActif(this, Donnees.Documents);
    [JsonIgnore]
    public List<Document> Factures => Relations.Factures(this, Donnees.Documents);
    [JsonIgnore]
    public decimal? MontantHT => Relations.MontantHT(this, Donnees.Documents);
    [JsonIgnore]
    public decimal Facture => Relations.FactureHT(this, Donnees.Documents);
    /// Ce que le client a réglé sur les factures émises.
    [JsonIgnore]
    public decimal Encaisse => Relations.Encaisse(this, Donnees.Documents, Donnees.Reglements);
    /// <summary>
    /// Nullable like MontantHT: no amount to bill against gives null rather than zero.
    /// </summary>
    [JsonIgnore]
    public decimal? ResteAFacturer => Relations.ResteAFacturer(this, Donnees.Documents);
    /// L'état du recouvrement de l'affaire.
    [JsonIgnore]
    public string Financier => Relations.Financier(this, Donnees.Documents);
    /// <summary>
    /// Earliest date among this affair's pending notes; null when none is pending or all pending
    /// dates are null, since Min over nullable dates skips nulls.
    /// </summary>
    [JsonIgnore]
    public DateTime? ProchaineAction => Donnees.Notes
        .Where(n => n.AffaireId == Id && n.EnAttente)
        .Min(n => n.DateAction);
    /// Toutes les actions pas clôturées, la plus ancienne d'abord.
    [JsonIgnore]
    public List<NoteSuivi> ActionsDepliees => Donnees.Notes
        .Where(n => n.AffaireId == Id && !n.Cloturee)
        .OrderBy(n => n.DateAction ?? DateTime.MaxValue)
        .ToList();
    /// Les devis en cours de l'affaire, par numéro.
    [JsonIgnore]
    public List<Document> DevisEnCours => Donnees.Documents
        .Where(d => d.AffaireId == Id && d.EnCours)
        .OrderBy(d => d.Numero)
        .ToList();

    /// Numéro, intitulé et client, les cases vides omises.
    [JsonIgnore]
    public string Libelle => string.Join(" · ",
        new[] { Numero, Intitule, NomContact }.Where(x => x.Trim() != ""));
    /// Le titre de la fiche : l'Intitule en tête, sinon le Num.
    [JsonIgnore]
    public string Titre => Intitule.Trim() != "" ? Intitule
        : Numero.Trim() != "" ? Numero : T.Aff_Singulier;
    /// Sous le titre : le Num quand l'Intitule fait le titre, puis le client.
    [JsonIgnore]
    public string SousTitre => string.Join(" · ",
        new[] { Intitule.Trim() != "" ? Numero : "", NomContact }.Where(x => x.Trim() != ""));
    /// <summary>
    /// The display string is the Libelle, so list controls show number, title and client joined by
    /// " · " with blanks left out.
    /// </summary>
    public override string ToString() => Libelle;
}
