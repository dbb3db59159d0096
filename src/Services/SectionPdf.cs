namespace DalsaLix.Services;

/// <summary>Une grille prête pour le PDF : en-têtes, largeurs, colonnes chiffrées, lignes,
/// totaux et notes.</summary>
public record SectionPdf(string Titre, IReadOnlyList<string> EnTetes, IReadOnlyList<float> Largeurs,
    IReadOnlyList<int> Nombres, IReadOnlyList<string[]> Lignes,
    IReadOnlyList<(string Valeur, string Libelle, bool Solde)> Totaux,
    IReadOnlyList<string> Notes, int? TotalRouge = null,
    IReadOnlyList<int>? Grasses = null);
