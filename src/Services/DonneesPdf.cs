namespace DalsaLix.Services;

/// <summary>
/// Ce que la lecture d'un PDF de facture (ou de devis, de commande) en a tiré : le tiers
/// imprimé, le numéro, les dates au format aaaa-mm-jj (vides si illisibles), l'objet, les
/// conditions, les lignes et les totaux. Une facture en devise étrangère porte son code
/// (<see cref="Devise"/>, vide pour l'euro) jusqu'à sa conversion, que rappelle
/// <see cref="NoteDevise"/>. <see cref="Especes"/> : ce qui a été payé en espèces sur le ticket.
/// </summary>
public record DonneesPdf
{
    public TiersPdf Tiers { get; init; } = new("", "", "", "", "", "", "", "", "");
    public string Numero { get; init; } = "";
    public string Date { get; init; } = "";
    public string Echeance { get; init; } = "";
    public string Objet { get; init; } = "";
    public string Conditions { get; init; } = "";
    public List<LignePdf> Lignes { get; init; } = [];
    public decimal TotalHT { get; init; }
    public decimal TotalTTC { get; init; }
    /// <summary>La retenue IRPF déduite du total, en positif.</summary>
    public decimal RetenueIrpf { get; init; }
    public string Devise { get; init; } = "";
    public string NoteDevise { get; init; } = "";
    public decimal Especes { get; init; }
}

/// <summary>Une ligne lue : désignation, quantité, prix unitaire hors taxe et taux de TVA en pour cent.</summary>
public record LignePdf(string Designation, decimal Quantite, decimal PrixUnitaireHT, decimal TauxTva);
