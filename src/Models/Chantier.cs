using System.Collections.ObjectModel;
using System.Text.Json.Serialization;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.Models;

/// <summary>Les libellés des types de chantier.</summary>

public static class TypeChantierTexte
{
    /// <summary>Le nom du type de chantier, repris partout où on le montre.</summary>
    public static string Libelle(this TypeChantier t) => t switch
    {
        TypeChantier.Interne => T.Mod_ChantierInterne,
        TypeChantier.FraisGeneraux => T.Mod_ChantierFraisGeneraux,
        _ => T.Mod_ChantierType,
    };
}

/// <summary>
/// A worksite: its type, dates, budget and sale figures. Its deals, orders and invoices are looked
/// up in Donnees on every read.
/// </summary>
public class Chantier : ObservableObject
{
    public int Id { get; set; }
    public int Version { get; set; }
    public TypeChantier Type { get; set; }

    /// <summary>Le budget prévu du chantier lors de sa création.</summary>
    public decimal? BudgetPrevu { get; set; }

    /// <summary>La TVA du chantier est-elle récupérable.</summary>
    public bool TvaRecuperable { get; set; }

    /// <summary>Le prix de vente prévu.</summary>
    public decimal? PrixVentePrevu { get; set; }

    /// <summary>La date de fin réelle des travaux.</summary>
    public DateTime? DateFinReelle { get; set; }

    /// <summary>La date du procès-verbal de réception des travaux. Tant
    /// qu'elle n'est pas posée le chantier n'est pas réceptionné.</summary>
    public DateTime? DateReception { get; set; }

    /// <summary>Le prix d'achat du chantier.</summary>
    public decimal? PrixAchat { get; set; }

    /// <summary>
    /// The purchase costs that go with PrixAchat.
    /// </summary>
    public decimal? FraisAchat { get; set; }
    /// <summary>La date de fermeture d'un chantier saisie à la main.</summary>
    public DateTime? DateFermeture { get; set; }

    /// <summary>Les heures prévues pour le chantier.</summary>
    public decimal? HeuresPrevues { get; set; }
    public string Nom { get; set; } = "";
    public string Adresse { get; set; } = "";
    public string CodePostal { get; set; } = "";
    public string Ville { get; set; } = "";
    /// <summary>
    /// A new worksite opens today.
    /// </summary>
    public DateTime? DateOuverture { get; set; } = DateTime.Today;
    public string Notes { get; set; } = "";

    /// <summary>
    /// A closing date set in the future leaves the worksite open until that day has passed.
    /// </summary>
    [JsonIgnore] public bool Ouvert => DateFermeture is null || DateFermeture > DateTime.Today;

    [JsonIgnore] public bool EstClient => Type == TypeChantier.Client;

    [JsonIgnore] public bool EstFraisGeneraux => Type == TypeChantier.FraisGeneraux;

    [JsonIgnore] public bool EstInterne => Type == TypeChantier.Interne;

    /// <summary>
    /// Ordered by Id, so the first deal won and the first validated quote are the earliest ones.
    /// </summary>
    [JsonIgnore] public List<Affaire> Affaires =>
        Donnees.Affaires.Where(a => a.ChantierId == Id).OrderBy(a => a.Id).ToList();

    /// <summary>
    /// Uses the first won deal; with none, id 0 is looked up.
    /// </summary>
    [JsonIgnore] public Tiers? Client => Donnees.Tiers(
        Affaires.FirstOrDefault(a => a.Gagnee)?.TiersId ?? 0);

    /// <summary>Les responsables du chantier : ceux de ses affaires pour un chantier client.</summary>
    [JsonIgnore] public IEnumerable<int> Gestionnaires => EstClient
        ? Affaires.SelectMany(a => a.ResponsableIds).Distinct()
        : ResponsableIds;

    /// <summary>Le libellé des responsables, en ordre de saisie.</summary>
    [JsonIgnore] public string NomsResponsables => Donnees.NomsResponsables(Gestionnaires);

    /// <summary>Le client, tel qu'il s'affiche en entête des chantiers facturables.</summary>
    [JsonIgnore] public string NomClient => Client?.ToString() ?? "";

    /// <summary>Le nom du client devant le libellé du chantier.
    /// À défaut de client, le libellé seul.</summary>
    [JsonIgnore] public string NomAvecClient =>
        NomClient is { Length: > 0 } c ? $"{c} — {Nom}" : Nom;

    /// <summary>Les notes ouvertes, par date d'action, de la plus ancienne à la
    /// plus récente.</summary>
    [JsonIgnore] public List<NoteSuivi> ActionsDepliees => Donnees.Notes
        .Where(n => n.ChantierId == Id && !n.Cloturee)
        .OrderBy(n => n.DateAction ?? DateTime.MaxValue).ToList();

    /// <summary>Les commandes liées au chantier, par numéro décroissant.</summary>
    [JsonIgnore] public List<Commande> CommandesDepliees => Donnees.Commandes
        .Where(c => c.ChantierId == Id).OrderByDescending(c => c.Numero).ToList();

    /// <summary>Les factures du chantier, soit directement, soit par la commande : la
    /// plus récente en premier.</summary>
    List<Document> FacturesDepliees(Sens sens)
    {
        // Collects the worksite's order ids, so an invoice linked only through an order is still
        // included.
        var commandes = Donnees.Commandes.Where(c => c.ChantierId == Id)
            .Select(c => c.Id).ToHashSet();
        return Donnees.Documents
            .Where(d => d.Type == TypeDocument.Facture && d.Sens == sens
                        && (d.ChantierId == Id || d.CommandeIds.Any(commandes.Contains)))
            .OrderByDescending(d => d.Date).ToList();
    }

    /// <summary>
    /// Supplier invoices and client invoices are split by their Sens.
    /// </summary>
    [JsonIgnore] public List<Document> FacturesFournisseursDepliees =>
        FacturesDepliees(Sens.Fournisseur);

    [JsonIgnore] public List<Document> FacturesClientsDepliees =>
        FacturesDepliees(Sens.Client);

    /// <summary>
    /// Client worksites take the generic type label.
    /// </summary>
    [JsonIgnore] public string NomType => Type.Libelle();

    /// <summary>L'avancement du chantier, distinct de son état ouvert ou fermé :
    /// à planifier, en cours, terminé ou réceptionné.</summary>
    [JsonIgnore] public string Avancement => DateReception is not null
        ? T.Chan_Receptionne
        : DateFinReelle is not null ? T.Chan_Termine
        : Donnees.Plannings.Any(p => p.ChantierId == Id) ? T.Chan_EnCours : T.Chan_APlanifier;

    /// <summary>Les dates d'ouverture et, quand elle est posée, de fermeture, telles qu'elles
    /// s'affichent sous le nom du chantier.</summary>
    [JsonIgnore] public string Dates => $"{Langues.Deux(T.Chantier_Ouverture)}{Impression.Date(DateOuverture)}"
        + (DateFermeture is null ? "" : " — " + Langues.Deux(T.Chantier_Fermeture.ToLowerInvariant()) + Impression.Date(DateFermeture));

    /// <summary>L'état du chantier, ouvert ou fermé.</summary>
    [JsonIgnore] public string Etat => Ouvert ? T.Mod_Ouvert : T.Mod_Ferme;
    /// <summary>
    /// These codes are shared with Salarie.StatutCode.
    /// </summary>
    [JsonIgnore] public string EtatCode => Ouvert ? "ouverte" : "cloturee";

    /// <summary>Le texte de la pastille : le nom du type pour les chantiers de frais
    /// généraux et internes, l'état pour les chantiers clients.</summary>
    [JsonIgnore] public string Pastille => EstFraisGeneraux || EstInterne ? Type.Libelle() : Etat;

    /// <summary>Le code de la pastille : propre aux internes et aux frais généraux,
    /// celui de l'état pour les clients.</summary>
    [JsonIgnore] public string PastilleCode => EstInterne ? "signee" : EstFraisGeneraux ? "attente" : EtatCode;

    /// <summary>Les devis validés des affaires du chantier.</summary>
    [JsonIgnore] public List<Document> DevisValides => [.. Affaires
        .Select(a => Donnees.Document(a.DevisValideId ?? 0)).OfType<Document>()];

    /// <summary>Le devis retenu en premier, repris pour la suite de la chaîne.</summary>
    [JsonIgnore] public Document? Devis => DevisValides.FirstOrDefault();
    /// <summary>
    /// The display text is the name only; NomAvecClient adds the client in front.
    /// </summary>
    public override string ToString() => Nom;

    /// <summary>Les responsables de l'opération, dans l'ordre choisi.</summary>
    public ObservableCollection<int> ResponsableIds { get; set; } = [];
}
