using CommunityToolkit.Mvvm.ComponentModel;
using DalsaLix.Services;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;

namespace DalsaLix.Models;

/// <summary>Devis ou facture, avec ses lignes.</summary>
public partial class Document : ObservableObject
{
    public int Id { get; set; }
    public int Version { get; set; }
    public TypeDocument Type { get; set; }
    [ObservableProperty] private Sens sens;   // notifié : une facture fournisseur devenue client change ses statuts
    [ObservableProperty] private string numero = "";
    [ObservableProperty] private DateTime? date = DateTime.Today;
    [ObservableProperty] private DateTime? echeance;
    [ObservableProperty] private decimal? totalTtcDocument;          // TTC écrit sur le document, s'il y en a un — il prime sur le calcul
    public int TiersId { get; set; }
    /// <summary>
    /// The stored value is the French key. StatutAffiche gives the displayed text, and the status
    /// tests compare against the key.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(StatutAffiche))] private string statut = "Brouillon";
    [JsonIgnore] public string StatutAffiche => Langues.Affichage(Statut);   // ce qui s'affiche, pas ce qui se stocke
    [ObservableProperty] private string objet = "";
    [ObservableProperty] private string objetTraduction = "";   // l'objet en langue client
    [ObservableProperty] private string conditions = "";        // conditions particulières, propres à celui-ci
    [ObservableProperty] private string conditionsTraduction = "";
    [ObservableProperty] private string notes = "";
    public int? DevisOrigineId { get; set; }
    [ObservableProperty] private int? affaireId;                // l'affaire à laquelle le document est rattaché
    public int? DevisPrecedentId { get; set; }                  // la version du devis d'avant — une même cotation, retravaillée
    public int? CategorieId { get; set; }
    public int? ChantierId { get; set; }
    [ObservableProperty] [property: JsonIgnore] private bool provisoire;  // calculé pour l'affichage, pas stocké

    /// <summary>Les commandes liées au document.</summary>
    public List<int> CommandeIds { get; set; } = new();

    /// <summary>Impression : photos lues à la volée, jamais stockées.</summary>
    [JsonIgnore] public bool PhotosLues { get; set; }
    [JsonIgnore] public bool EstGagne => Type == TypeDocument.Devis && Statut == "Accepté";
    /// <summary>
    /// Any quote status other than these three counts as in progress, including Brouillon.
    /// </summary>
    [JsonIgnore] public bool EnCours => Type == TypeDocument.Devis && Statut is not ("Accepté" or "Refusé" or "Remplacé");
    [JsonIgnore] public bool EstRemplace => Type == TypeDocument.Devis && Statut == "Remplacé";
    [JsonIgnore] public Affaire? Affaire => Donnees.Affaire(AffaireId);
    [JsonIgnore] public string LibelleAffaire => Affaire?.Libelle ?? "";
    public ObservableCollection<Ligne> Lignes { get; set; } = new();
    public ObservableCollection<int> PhotosImprimees { get; set; } = new();   // celles vraiment tirées
    public ObservableCollection<PdfJoint> PiecesJointes { get; set; } = new(); // PDF joints
    public string PeriodeGeneree { get; set; } = "";
    [ObservableProperty] private string langueTraduction = "";   // la langue dans laquelle Objet et Conditions sont traduits

    /// <summary>Le libellé de la ligne, en langue client quand il est traduit.</summary>
    public string DesignationEn(Ligne l, string langue)
        => langue == LangueTraduction && l.Traduction.Trim() != "" ? l.Traduction : l.Designation;

    /// <summary>Le texte mis sur le document — celui que le client verra.</summary>
    public string ObjetImprime(string langue)
        => (langue == LangueTraduction && ObjetTraduction.Trim() != "" ? ObjetTraduction : Objet).Trim();

    /// <summary>Les conditions mises sur le document. Vides : celles de la société pour un document
    /// client, rien pour un document fournisseur.</summary>
    public string ConditionsImprimees(string langue, Societe s)
    {
        // Only empty or blank conditions fall back to the company's. Translated conditions are
        // never used in that case.
        if (Conditions.Trim() == "")
            return Sens == Sens.Client ? s.ConditionsPour(langue) : "";

        // The translation is used only for its own language and only when it is not blank.
        // Otherwise the original is used.
        return (langue == LangueTraduction && ConditionsTraduction.Trim() != "" ? ConditionsTraduction : Conditions).Trim();
    }

    /// <summary>Recalculé à la demande : on stocke le chiffre de la ligne (HT), pas celui du total.</summary>
    [JsonIgnore] public decimal TotalHT => Lignes.Sum(l => l.TotalHT);
    /// <summary>
    /// This is derived from TotalTTC, so when the TTC written on the document is used, the VAT
    /// takes any gap with the recalculated figure. For example, HT 100 with a written TTC of 120.02
    /// gives a VAT of 20.02.
    /// </summary>
    [JsonIgnore] public decimal TotalTva => TotalTTC - TotalHT;
    /// <summary>Le TTC recalculé des lignes : le HT plus la TVA de chaque taux.</summary>
    [JsonIgnore] public decimal TotalTtcCalcule => TotalHT + TvaParTaux.Sum(t => t.Tva);
    /// <summary>Le montant de la TVA, par taux, arrondi taux par taux.</summary>
    [JsonIgnore] public List<TvaTaux> TvaParTaux => Lignes.GroupBy(l => l.TauxTva).OrderByDescending(g => g.Key).Select(g =>
    {
        var ht = g.Sum(l => l.TotalHT);
        // VAT is rounded once per rate, not per line. Lines of 50.03 and 50.02 at 20% make a base
        // of 100.05, which gives a VAT of 20.01.
        return new TvaTaux(g.Key, ht, Calculs.Arrondi(ht * g.Key / 100m));
    }).ToList();

    public record TvaTaux(decimal Taux, decimal Base, decimal Tva);
    /// <summary>
    /// The written TTC takes precedence over the lines everywhere, including Reste, EstAvoir and
    /// the payment states.
    /// </summary>
    [JsonIgnore] public decimal TotalTTC => TotalTtcDocument ?? TotalTtcCalcule;   // le chiffre de l'original quand il y en a un

    [JsonIgnore] public string NomTiers => Donnees.Tiers(TiersId)?.ToString() ?? "";
    [JsonIgnore] public string NomCategorie => Donnees.Categorie(CategorieId)?.Nom ?? "";
    [JsonIgnore] public string TitreSens => SensTexte.Titre(Sens);
    [JsonIgnore] public Document? DevisOrigine => DevisOrigineId is int v ? Donnees.Document(v) : null;
    [JsonIgnore] public List<Document> FacturesDuDevis => Type == TypeDocument.Devis
        ? Donnees.Documents.Where(f => f.Type == TypeDocument.Facture && f.DevisOrigineId == Id).OrderBy(f => f.Date).ToList()
        : new();
    [JsonIgnore] public List<Reglement> Reglements => Type == TypeDocument.Facture
        ? Donnees.ReglementsPar.Facture[Id].OrderBy(r => r.Date).ToList()
        : new();
    [JsonIgnore] public decimal TotalReglements => Reglements.Sum(r => r.Montant);

    /// <summary>Le chantier auquel le document est rattaché.</summary>
    [JsonIgnore] public Chantier? ChantierLie => Donnees.Chantier(ChantierId);
    /// <summary>
    /// Only client invoices attached to a general-expenses job site are outside the activity.
    /// </summary>
    [JsonIgnore] public bool HorsActivite => Type == TypeDocument.Facture && Sens == Sens.Client && ChantierLie is { EstFraisGeneraux: true };
    [JsonIgnore] public string NomChantier => ChantierLie?.Nom ?? "";
    [JsonIgnore] public string NomSens => Sens == Sens.Client ? T.Commun_Client : T.Commun_Fournisseur;
    [JsonIgnore] public decimal Regle => Donnees.TotalRegle(Id, Sens);
    /// <summary>
    /// Only invoices have a balance. A quote always has 0.
    /// </summary>
    [JsonIgnore] public decimal Reste => Type == TypeDocument.Facture ? TotalTTC - Regle : 0;
    [JsonIgnore] public bool EstAvoir => Type == TypeDocument.Facture && TotalTTC < 0;

    /// <summary>Inverse le signe des quantités et du TTC écrit sur le document.</summary>
    public void InverserSigne()
    {
        foreach (var ligne in Lignes) ligne.Quantite = -ligne.Quantite;
        // A document with no written TTC stays without one. Its recalculated total follows the
        // signs of the quantities.
        TotalTtcDocument = TotalTtcDocument is { } t ? -t : null;
    }

    /// <summary>Écart d'arrondi : une facture dont le reste, non nul, ne dépasse pas 5 centimes, et dont un règlement n'est plus en attente du relevé.</summary>
    [JsonIgnore] public bool EcartArrondi => Type == TypeDocument.Facture && Reste != 0 && Math.Abs(Reste) <= 0.05m
        && Donnees.ReglementsPar.Facture[Id].Any(r => !r.EnAttente);
    /// <summary>Le total des règlements rapprochés, compté selon le sens du document.</summary>
    [JsonIgnore] public decimal Rapproche => Donnees.ReglementsPar.Facture[Id].Where(r => !r.EnAttente).Sum(r => r.Sens == Sens ? r.Montant : -r.Montant);

    /// <summary>Devis récurrent : tous les combien de mois. Null, ponctuel.</summary>
    public int? RecurrenceMois { get; set; }
    public DateTime? RecurrenceFin { get; set; }   // la fin voulue

    /// <summary>Le jour du mois des documents générés.</summary>
    public int RecurrenceJour { get; set; } = 1;

    [ObservableProperty] private bool exportGestor;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(NumerosGestorTexte))] private string? numeroGestor;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(NumerosGestorTexte))] private string? autresNumerosGestor;

    /// <summary>Les deux champs du numéro, recollés en un seul texte.</summary>
    [JsonIgnore] public string NumerosGestorTexte => (NumeroGestor + " " + AutresNumerosGestor).Trim();

    /// <summary>Les numéros de dossier de la facture, lus de NumerosGestorTexte, sans doublon.
    /// Mis en cache tant que le texte ne change pas.</summary>
    [JsonIgnore] public IReadOnlyList<string> NumerosGestorFacture
    {
        get
        {
            var texte = NumerosGestorTexte;
            // The cache starts with a null text, so even an empty text is parsed on the first
            // read. After that it is parsed again only when the concatenated text changes.
            if (texte != numerosLus.Texte) numerosLus = (texte, NumerosGestorDans(texte));
            return numerosLus.Liste;
        }
    }

    private (string? Texte, IReadOnlyList<string> Liste) numerosLus = (null, Array.Empty<string>());

    /// <summary>Retire de cette facture le numéro de dossier lu dans le nom d'un de ses fichiers —
    /// seulement quand elle en porte au moins deux et qu'aucune de ses pièces jointes ne porte
    /// celui-là. Le premier numéro restant devient le principal, les autres les secondaires.</summary>
    public void RetirerNumeroGestor(string fichier)
    {
        var n = NumeroGestorNormalise(fichier);
        var nums = NumerosGestorFacture;
        // Does nothing when the file has no number, when the invoice has fewer than two numbers,
        // or when the number is not among them. An invoice always keeps at least one number.
        if (n == null || nums.Count < 2 || !nums.Contains(n)) return;
        // A number still carried by another attached PDF stays on the invoice.
        if (PiecesJointes.Any(p => NumeroGestorNormalise(Donnees.NomOrigine(p.Nom)) == n)) return;

        var restants = nums.Where(x => x != n).ToList();
        // The list is distinct, has at least two entries, and loses exactly one, so at least one
        // number remains.
        NumeroGestor = restants[0];
        // With a single number left, the secondary field goes back to null rather than an empty
        // string.
        AutresNumerosGestor = restants.Count > 1 ? string.Join(" ", restants.Skip(1)) : null;
        // ErreursLecture has no NotifyPropertyChangedFor, so the warning about several numbers is
        // refreshed here by hand.
        OnPropertyChanged(nameof(NumerosGestorTexte));
        OnPropertyChanged(nameof(ErreursLecture));
    }

    /// <summary>Le numéro de dossier en tête d'un nom de fichier : une lettre majuscule et six ou sept
    /// chiffres, suivis d'un séparateur (tiret, plus, espace, point, souligné) ou de la fin du nom.
    /// Un fichier qui n'en a pas : null.</summary>
    public static string? NumeroGestorDuFichier(string nomFichier)
    {
        var m = System.Text.RegularExpressions.Regex.Match(nomFichier, @"^([A-Z]\d{6,7})(?:[-+ ._]|$)");
        return m.Success ? m.Groups[1].Value : null;
    }

    /// <summary>Le numéro de dossier d'un nom de fichier, sous la forme que lui donne NumerosGestorDans.</summary>
    internal static string? NumeroGestorNormalise(string nom)
    {
        var n = NumeroGestorDuFichier(nom);
        if (n == null) return null;
        // The file number goes through the same rules as the invoice text, including ZeroOublie,
        // so the two can be compared with plain equality.
        return NumerosGestorDans(n).FirstOrDefault() ?? n;
    }

    /// <summary>Les numéros de dossier d'un texte : une lettre et six ou sept chiffres, suivis au besoin
    /// d'autres numéros joints par « + » — complets, ou en chiffres seuls. Distincts et dans l'ordre
    /// du texte.</summary>
    public static IReadOnlyList<string> NumerosGestorDans(string texte)
    {
        var trouves = new List<string>();
        // The text is uppercased first, so lowercase numbers are found too. The file name pattern
        // at line 171 does not uppercase, so only uppercase file names match there.
        foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(
                     texte.ToUpperInvariant(), @"\b([A-Z]\d{6,7})((?:\s*\+\s*(?:[A-Z]\d{6,7}|\d{1,7})\b)*)"))
        {
            var claire = ZeroOublie(m.Groups[1].Value);
            trouves.Add(claire);

            var prec = claire;
            foreach (var suiv in m.Groups[2].Value.Split('+', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                // Des chiffres seuls remplacent la fin du numéro d'avant : S2329840 + 41 donne S2329841.
                prec = char.IsLetter(suiv[0]) ? ZeroOublie(suiv)
                    : suiv.Length >= prec.Length ? prec
                    : prec[..^suiv.Length] + suiv;
                trouves.Add(prec);
            }
        }
        // Distinct keeps the first occurrence of each number, so the order of the text is kept and
        // the first number can become the principal one.
        return trouves.Distinct().ToList();
    }

    /// <summary>Un numéro d'une lettre et six chiffres dont les deux premiers font 26 ou plus a perdu
    /// un zéro : on le remet avant les deux derniers chiffres.</summary>
    public static string ZeroOublie(string numero) =>
        numero.Length == 7 && char.IsLetter(numero[0]) && numero[1..].All(char.IsDigit) && int.Parse(numero[1..3]) >= 26
            ? numero[..5] + '0' + numero[5..]
            : numero;

    /// <summary>
    /// The order matters. Nothing paid or a negative amount counts as unpaid first. Any remaining
    /// balance counts as partly paid before the reconciliation check is made.
    /// </summary>
    [JsonIgnore] public string EtatPaiement => Type == TypeDocument.Facture ? Langues.Affichage(
        Regle <= 0 ? "Impayée" :
        Reste > 0 ? "Partiellement réglée" :
        Donnees.ReglementsPar.Facture[Id].Any(r => r.EnAttente) ? "Réglée non rapprochée" :
        "Réglée") : "";

    /// <summary>Le code de l'état de paiement d'une facture, pour la puce du tableau : impayée,
    /// partiellement réglée, réglée non rapprochée, réglée.</summary>
    [JsonIgnore] public string PaiementCode => Type == TypeDocument.Facture
        ? Regle <= 0 ? "alerte"
        : Reste > 0 ? "attente"
        : Donnees.ReglementsPar.Facture[Id].Any(r => r.EnAttente) ? "ouverte"
        : "signee"
        : "";

    [JsonIgnore] public string EtatRapprochement => Donnees.EtatRapprochement(this, Donnees.Reglements);

    /// <summary>Problèmes relevés à la lecture, un par ligne.</summary>
    [JsonIgnore] public string ErreursLecture => string.Join('\n', new[]
    {
        ImportPdf.Erreurs(Notes, TotalTTC != 0 ? "détail des lignes non lu" : null),
        // Plusieurs numéros de dossier sur la facture : on le signale.
        string.IsNullOrWhiteSpace(AutresNumerosGestor) ? "" : Langues.F(T.Doc_DeuxNumerosGestor, string.Join(", ", NumerosGestorFacture))
    }.Where(e => e != ""));

    [JsonIgnore] public string EtatDevis { get; set; } = "";
    [JsonIgnore] public string EtatDevisCode { get; set; } = "";

    /// <summary>Quand on change l'objet, sa traduction part avec — sinon le document traduit montre l'ancien.</summary>
    partial void OnObjetChanged(string value) => ObjetTraduction = "";

    /// <summary>Même logique pour les conditions.</summary>
    partial void OnConditionsChanged(string value) => ConditionsTraduction = "";
}
