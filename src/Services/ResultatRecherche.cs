namespace DalsaLix.Services;

/// <summary>Un résultat de la recherche rapide.</summary>
public sealed record ResultatRecherche(
    string Groupe, int Ordre, string Titre, string Detail,
    DateTime? Date, decimal? Montant, object? Fiche);
