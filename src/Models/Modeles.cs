using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using DalsaLix.Services;

namespace DalsaLix.Models;

/// <summary>
/// Un impôt de l'entreprise (TVA, impôt, taxe), avec ses règlements
/// et leur rapprochement avec la banque.
/// </summary>
public partial class Impot : ObservableObject
{
    public int Id { get; set; }
    public int Version { get; set; }
    [ObservableProperty] private DateTime? date;
    [ObservableProperty] private string organisme = "";
    [ObservableProperty] private string modele = "";
    [ObservableProperty] private string periode = "";
    [ObservableProperty] private string libelle = "";
    [ObservableProperty] private decimal montant;
    [ObservableProperty] private string notes = "";
    /// <summary>
    /// Le « Numero de trámite » noté sur le PDF du gestor : la clé
    /// de ses exports bancaires.
    /// </summary>
    [ObservableProperty] private string numeroGestor = "";
    [ObservableProperty] private bool exportGestor;
    public bool Calcule { get; set; }

    /// <summary>
    /// Le PDF de l'impôt, rangé parmi les pièces jointes comme une
    /// facture.
    /// </summary>
    public ObservableCollection<PdfJoint> PiecesJointes { get; set; } = new();

    /// <summary>
    /// Le signe se lit dans <see cref="Montant"/> : une fiche peut
    /// servir au rapprochement sans que l'utilisateur ait jamais
    /// tranché « à payer » ou « à recouvrer ».
    /// </summary>
    [JsonIgnore] public Sens Sens => Montant < 0 ? Sens.Fournisseur : Sens.Client;
    /// <summary>
    /// Sums every payment, including those still waiting for the bank statement, so this can
    /// exceed Rapproche.
    /// </summary>
    [JsonIgnore] public decimal Regle => Donnees.ReglementsPar.Impot[Id].Sum(r => r.Montant);
    [JsonIgnore] public List<Reglement> Reglements =>
        Donnees.ReglementsPar.Impot[Id].OrderBy(r => r.Date).ToList();
    [JsonIgnore] public decimal TotalReglements => Regle;
    /// <summary>
    /// Counts only payments no longer waiting for the bank statement, so EtatRapprochement
    /// reflects bank matching, not mere payment.
    /// </summary>
    [JsonIgnore] public decimal Rapproche =>
        Donnees.ReglementsPar.Impot[Id].Where(r => !r.EnAttente).Sum(r => r.Montant);
    /// <summary>
    /// Uses the magnitude of Montant because payments are stored positive whatever the sign:
    /// Montant -300 with 100 paid gives Reste 200.
    /// </summary>
    [JsonIgnore] public decimal Reste => Math.Abs(Montant) - Regle;
    /// <summary>
    /// A zero amount shows no state at all. One cent of tolerance absorbs rounding: 499.99 matched
    /// against -500 counts as fully reconciled.
    /// </summary>
    [JsonIgnore]
    public string EtatRapprochement =>
        Montant == 0 ? "" :
        Rapproche >= Math.Abs(Montant) - 0.01m ? T.CC_Rapprochee :
        Rapproche > 0 ? Langues.Affichage("Partiellement rapproché") : T.CC_NonRapprochee;
    [JsonIgnore] public string Nom => string.Join(" ",
        new[] { Modele, Periode }.Where(x => x != ""));
}

/// <summary>
/// Un mouvement d'un compte bancaire.
/// </summary>
public class MouvementBancaire
{
    public const string SansFacture = "Sans facture";
    public const string AReclamer = "Facture à réclamer";
    public const string PaiementCarte = "Paiement de la carte";
    public const string CompteCarte = "Carte bancaire";
    private static readonly Regex ReAchatCarte =
        new(@"^\s*Fecha de operaci[oó]n:\s*(\d{2})-(\d{2})-(\d{4})\s*",
            RegexOptions.IgnoreCase);

    /// <summary>La ligne de liquidation de la carte : elle reste « Paiement de la carte » et n'est pas un achat.</summary>
    private static readonly Regex ReLiquidationCarte =
        new(@"^\s*(LIQ\.?\s*PERSON\.?\s*TARJETA|LIQUIDACI[OÓ]N\s+PERSONALIZADA\s+DE\s+TARJETA|AJUSTE\s+TARJETA|AMORTIZACI[OÓ]N\s+TARJ)",
            RegexOptions.IgnoreCase);

    public int Id { get; set; }
    public int Version { get; set; }
    public string Compte { get; set; } = "";
    public DateTime? Date { get; set; }
    public DateTime? DateValeur { get; set; }
    public string Libelle { get; set; } = "";
    public string Reference { get; set; } = "";
    public string Cle { get; set; } = "";
    public decimal Montant { get; set; }
    public string Classement { get; set; } = "";
    /// <summary>
    /// Le PDF d'extrait d'où vient la ligne, sa page et l'endroit de
    /// la ligne sur cette page : c'est ce qui permet de la retrouver
    /// par un clic dans l'extrait d'origine.
    /// </summary>
    public int? RelevePdfId { get; set; }
    public int? RelevePage { get; set; }
    public decimal? ReleveHaut { get; set; }
    /// <summary>
    /// Les nº de trámite lus dans la référence de la ligne : une ligne
    /// « Organismos O Sociedades » d'un extrait peut grouper plusieurs
    /// paiements.
    /// </summary>
    [JsonIgnore]
    public IReadOnlyList<string> NumerosGestor => Document.NumerosGestorDans(ReferenceGestor);
    public string ReferenceGestor { get; set; } = "";
    public int? TiersId { get; set; }

    /// <summary>
    /// Un achat réglé par carte porte sa date dans le libellé
    /// (« Fecha de operación: … ») ; on en tire la vraie date, l'ancienne
    /// devient la date de valeur, et le mouvement passe au compte
    /// « Carte bancaire ».
    /// </summary>
    public static void FaireAchatCarte(MouvementBancaire m)
    {
        // Without a match or with an impossible date (31-02-2024), the line is left exactly as it
        // was, account included.
        Match achat = ReAchatCarte.Match(m.Libelle);
        if (!achat.Success
            || !DateTime.TryParseExact($"{achat.Groups[1].Value}-{achat.Groups[2].Value}-{achat.Groups[3].Value}",
                "dd-MM-yyyy", null, DateTimeStyles.None, out DateTime date)) return;
        // The bank date must be saved into DateValeur before Date is overwritten, or it is lost.
        m.DateValeur = m.Date;
        m.Date = date;
        // Drops the whole matched prefix, trailing spaces included: "Fecha de operación:
        // 05-03-2024 SHOP" gives date 5 March 2024 and label "SHOP".
        m.Libelle = m.Libelle[achat.Length..].Trim();
        m.Compte = CompteCarte;
    }

    [JsonIgnore] public bool EstCarte => Compte == CompteCarte;

    /// <summary>
    /// Le mode du règlement d'un rapprochement, tel qu'il s'imprime
    /// dans une fiche : « Virement » ou « Carte bancaire ».
    /// </summary>
    [JsonIgnore]
    public string ModeReglement => EstCarte
        ? CompteCarte
        : "Virement";

    /// <summary>
    /// Le mode du rapprochement, apposé au règlement s'il diffère
    /// encore : un règlement est un paiement de plus, il dit comment
    /// il a eu lieu.
    /// </summary>
    public void AccorderMode(Reglement r)
    {
        // Reads as (Mode == CompteCarte) != EstCarte: the mode is rewritten when the payment's
        // card status disagrees with this movement's, or always when the payment is outside the
        // bank.
        if (r.HorsBanque || r.Mode == CompteCarte != EstCarte)
            r.Mode = ModeReglement;
    }

    /// <summary>Une ligne de liquidation de la carte : elle corrige, elle n'achète pas.</summary>
    public static bool EstLiquidationCarte(string libelle) =>
        ReLiquidationCarte.IsMatch(libelle);

    /// <summary>
    /// A zero movement counts as Client. Impot tests the sign the other way round (Montant &lt; 0)
    /// but gives the same result for zero.
    /// </summary>
    [JsonIgnore] public Sens Sens => Montant >= 0 ? Sens.Client : Sens.Fournisseur;
    [JsonIgnore] public List<Reglement> Reglements =>
        Donnees.ReglementsPar.Mouvement[Id].ToList();
    /// <summary>Ce que ses règlements prennent, dans son sens — signé comme lui.</summary>
    [JsonIgnore] public decimal Affecte => Reglements.Sum(r => r.Sens == Sens ? r.Montant : -r.Montant);
    /// <summary>Ce qu'il reste à prendre, dans son propre sens.</summary>
    [JsonIgnore] public decimal ResteAAffecter => Math.Abs(Montant) - Affecte;
    /// <summary>Le restant signé comme le mouvement : négatif pour une dépense. <see cref="ResteAAffecter"/> est une grandeur.</summary>
    [JsonIgnore] public decimal ResteSigne => Montant >= 0 ? ResteAAffecter : -ResteAAffecter;
    /// <summary>
    /// Any allocation, even opposite-signed, hides the Classement. Like EtatRapprochement, one cent
    /// of remainder still counts as fully matched.
    /// </summary>
    [JsonIgnore]
    public string Etat => Affecte == 0
        ? (Classement != "" ? Classement : "À rapprocher")
        : ResteAAffecter > 0.01m
            ? "Partiellement rapproché"
            : "Rapproché";
    /// <summary>
    /// Ce qui le rapproche, en un mot : ses règlements s'il en a,
    /// sinon, s'il est à réclamer, à qui ; sinon rien.
    /// </summary>
	[JsonIgnore]
	public string Rapprochement => Affecte != 0
		? string.Join(" ; ", Reglements.Select(r =>
			r.Cible + " · " + Impression.Euro(r.Montant)))
		: Classement == AReclamer
			? Langues.F(T.Mod_AReclamerA, Donnees.Tiers(TiersId ?? 0)?.ToString() ?? "?")
			: "";
    /// <summary>Le nom du client ou du fournisseur, tel qu'il saute aux yeux dans la liste — l'ID reste le lien, cette colonne est affichée.</summary>
    [JsonIgnore] public string NomTiers => Donnees.Tiers(TiersId ?? 0)?.ToString() ?? "";
}

/// <summary>Un courriel reçu et son import.</summary>
public class ImportEmail
{
	/// <summary>
	/// These strings are the stored Statut values; comparisons elsewhere rely on their exact
	/// spelling.
	/// </summary>
	public const string EnCours = "en_cours";
	public const string Importe = "importe";
	public const string Refuse = "refuse";
	public const string Erreur = "erreur";
	public int Id { get; set; }
	public DateTime RecuLe { get; set; }
	/// <summary>
	/// Number of import attempts for this message.
	/// </summary>
	public int Essais { get; set; }
	/// <summary>
	/// MessageId is the e-mail header value, which makes it possible to recognise a message that
	/// has already been seen.
	/// </summary>
	public string MessageId { get; set; } = "";
	public string Expediteur { get; set; } = "";
	public string Sujet { get; set; } = "";
	public string Statut { get; set; } = EnCours;
	public List<LigneBilanEmail> Bilan { get; set; } = new();
}

/// <summary>
/// Une ligne du bilan d'un courriel importé : une pièce, la fiche
/// qui en est tirée, et ce qu'il en est advenu.
/// </summary>
public record LigneBilanEmail(string Fichier, string Type, int? FicheId, string Resultat, string Probleme,
    string Libelle = "");
