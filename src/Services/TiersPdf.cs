namespace DalsaLix.Services;

/// <summary>
/// Les coordonnées d'un tiers imprimées sur un document PDF.
/// Chaque champ est facultatif et vaut <c>null</c> là où la donnée manque.
/// </summary>
public record TiersPdf(
    string? Nom, string? Societe, string? NumeroFiscal,
    string? Adresse, string? CodePostal, string? Ville, string? Pays,
    string? Email, string? Telephone);
