using System.Collections.ObjectModel;
using System.Text.Json.Serialization;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.Models;

/// <summary>Un règlement, pointé sur le relevé du compte, avec des pièces jointes optionnelles.</summary>
public partial class Reglement : ObservableObject
{
    /// <summary>Un règlement se rattache à au plus un document.</summary>
    int? facture;
    /// <summary>
    /// Every link setter notifies Donnees.ReglementsDeplaces after storing, so any code relying on
    /// that notification must assign the property rather than the backing field.
    /// </summary>
    public int? FactureId { get => facture; set { facture = value; Donnees.ReglementsDeplaces(); } }

    /// <summary>Le salarié, s'il s'agit de son salaire : il n'a pas de facture.</summary>
    public int? SalarieId { get; set; }

    /// <summary>Le montant vu des salaires : de signe inversé pour un règlement client.</summary>
    [JsonIgnore] public decimal MontantSalaire => Sens == Sens.Client ? -Montant : Montant;

    /// <summary>Un salaire : le règlement porte un salarié.</summary>
    [JsonIgnore] public bool EstSalaire => SalarieId != null;

    /// <summary>
    /// HorsBanque compares Mode against these exact strings, so a payment with either mode is never
    /// counted as waiting for a bank statement line.
    /// </summary>
    public const string Especes = "Espèces", PayePerso = "Payé perso";
    /// <summary>
    /// Like the invoice link, moving the payment to another payslip triggers the same notification.
    /// </summary>
    public int? BulletinId { get => bulletin; set { bulletin = value; Donnees.ReglementsDeplaces(); } }
    int? bulletin;
    public int? CommandeId { get => commande; set { commande = value; Donnees.ReglementsDeplaces(); } }
    int? commande;

    /// <summary>
    /// The current-account and tax links notify as well, even though nothing here reads them back.
    /// </summary>
    public int? CompteCourantId { get => compteCourant; set { compteCourant = value; Donnees.ReglementsDeplaces(); } }
    int? compteCourant;
    public int? ImpotId { get => impot; set { impot = value; Donnees.ReglementsDeplaces(); } }
    int? impot;
    public int Id { get; set; }
    public int Version { get; set; }
    /// <summary>
    /// A new payment defaults to today; the date stays nullable, so display code must cope with no
    /// date.
    /// </summary>
    public DateTime? Date { get; set; } = DateTime.Today;
    public decimal Montant { get; set; }
    public Sens Sens { get; set; }
    public int TiersId { get; set; }
    /// <summary>
    /// The default mode is a bank transfer, so a new payment counts as pending until it is matched.
    /// </summary>
    public string Mode { get; set; } = "Virement";
    /// <summary>Le pointage : la ligne du relevé à laquelle ce règlement
    /// correspond, une fois rapprochés.</summary>
    public int? MouvementId { get => mouvement; set { mouvement = value; Donnees.ReglementsDeplaces(); } }
    int? mouvement;
    public string Reference { get; set; } = "";
    public string Notes { get; set; } = "";
    [JsonIgnore] public bool HorsBanque => Mode is Especes or PayePerso;
    /// <summary>Un mode à pointer sur le relevé qui ne l'est pas encore : il est en
    /// attente. Un mode hors banque ne l'est pas : rien ne viendra le pointer.</summary>
    [JsonIgnore] public bool EnAttente => MouvementId == null && !HorsBanque;

    /// <summary>Le relevé pointé, le cas échéant.</summary>
    [JsonIgnore] public List<MouvementBancaire> Releve =>
        MouvementId is int id && Donnees.Mouvements.FirstOrDefault(m => m.Id == id) is { } m
            ? [m] : [];

    /// <summary>Le libellé du gestionnaire pour le mouvement relevé, quand il y a un relevé.</summary>
    [JsonIgnore] public string GestorReleve =>
        MouvementId is int id ? Donnees.Mouvements.FirstOrDefault(m => m.Id == id)?.ReferenceGestor ?? "" : "";

    /// <summary>Le mode tel qu'il s'affiche : un mode non encore pointé est dit
    /// « en attente », la carte bancaire avec son propre libellé.</summary>
    [JsonIgnore] public string ModeAffiche => EnAttente
        ? Mode == "Carte bancaire" ? T.Mod_ModeAttenteCb : Langues.F(T.Mod_ModeAttente, Langues.Affichage(Mode))
        : Langues.Affichage(Mode);
    /// <summary>
    /// For a salary payment the name comes from the employee and SalarieId is assumed set;
    /// otherwise it comes from TiersId, and an unknown party gives an empty string.
    /// </summary>
    [JsonIgnore]
    public string NomTiers => EstSalaire ? Donnees.Salarie(SalarieId!.Value)?.ToString() ?? ""
        : Donnees.Tiers(TiersId)?.ToString() ?? "";

    /// <summary>Les fichiers PDF joints, quel que soit le mode.</summary>
    public ObservableCollection<PdfJoint> PiecesJointes { get; set; } = [];

    /// <summary>Le document réglé, le cas échéant.</summary>
    [JsonIgnore] public Document? Facture => FactureId is int f ? Donnees.Document(f) : null;
    /// <summary>La commande réglée lorsque le règlement est un acompte.</summary>
    [JsonIgnore] public Commande? Commande => CommandeId is int c ? Donnees.Commande(c) : null;
    /// <summary>Le bulletin réglé par ce règlement, le cas échéant.</summary>
    [JsonIgnore] public BulletinSalaire? Bulletin => BulletinId is int b ? Donnees.Bulletin(b) : null;

    /// <summary>Ce que règle ce règlement : facture, bulletin ou acompte d'une commande.</summary>
    [JsonIgnore] public string Regle => Facture is Document f
        ? Langues.F(T.Mod_RegleFacture, TypeDocumentTexte.Libelle(f.Type), f.Numero, Impression.Date(f.Date), Impression.Euro(f.TotalTTC), Impression.Euro(f.Reste))
        : Bulletin is BulletinSalaire b
            ? Langues.F(T.Mod_RegleBulletin, b.LibellePeriode, Impression.Euro(b.NetAPayer), Impression.Euro(b.Reste))
            : Commande is Commande c
                ? Langues.F(T.Mod_RegleAcompte, c.Numero, Impression.Euro(c.TotalTTC), Impression.Euro(c.ResteAPayer))
                : T.Mod_RegleRien;

    /// <summary>La cible du règlement : le document réglé, à défaut le tiers.</summary>
    [JsonIgnore] public string Cible => NumeroFacture != ""
        ? (EstSalaire ? T.Mod_CibleSalaire : CommandeId.HasValue ? T.Mod_CibleCommande : T.Mod_CibleFacture) + " " + NumeroFacture
        : Langues.F(T.Mod_CibleReglement, NomTiers).TrimEnd();

    /// <summary>Le numéro de la facture, la période du bulletin ou le numéro de la commande réglés.</summary>
    [JsonIgnore] public string NumeroFacture =>
        FactureId is int f ? Donnees.Document(f)?.Numero ?? ""
        : BulletinId is int b ? Donnees.Bulletin(b)?.LibellePeriode ?? ""
        : CommandeId is int c ? Donnees.Commande(c)?.Numero ?? ""
        : "";

    /// <summary>Le résumé du règlement sur une ligne : date, montant, tiers et document.</summary>
    [JsonIgnore] public string Description
    {
        // The pending prefix appears only for card payments; other pending modes are shown as
        // pending through ModeAffiche instead.
        get
        {
            var attente = Mode == "Carte bancaire" && EnAttente ? T.Mod_ModeAttenteCb + " · " : "";
            // With no resolvable name, the fallback text depends on whether this is a salary
            // payment or, otherwise, on the direction.
            var tiers = NomTiers != "" ? NomTiers
                : EstSalaire ? T.Mod_SansSalarie : Langues.F(T.Mod_SansTiers, SensTexte.Nom(Sens));
            // The document label is checked in the same order as NumeroFacture: salary, then
            // order, then invoice.
            var numero = NumeroFacture == "" ? ""
                : (EstSalaire ? T.Mod_DescSalaire : CommandeId.HasValue ? T.Mod_DescCommande : T.Mod_DescFacture) + NumeroFacture;
            // Example of the result: date · amount · party, followed by the document text when
            // there is one.
            return $"{attente}{Impression.Date(Date)} · {Impression.Euro(Montant)} · {tiers}{numero}";
        }
    }

    /// <summary>Les modes de règlement proposés.</summary>
    public static readonly string[] Modes = ["Virement", "Chèque", Especes, "Carte bancaire", "Prélèvement", PayePerso];
}
