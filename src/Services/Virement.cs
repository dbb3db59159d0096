namespace DalsaLix.Services;

/// <summary>Les données d'un avis de virement : date, donneur d'ordre et
/// bénéficiaire avec leurs IBAN, montant et motif de l'opération (CONCEPTO).</summary>
public record DonneesVirement(
    DateTime? Date,
    string Ordenante, string IbanOrdenante,
    string Beneficiaire, string IbanBeneficiaire,
    decimal Montant, string Concepto);

/// <summary>Les pays connus en français, espagnol et anglais. On compare les codes
/// de deux lettres, quelle que soit la langue de saisie, et on écrit le nom dans
/// la langue voulue.</summary>
public static class ListePays
{
    /// <summary>
    /// Column 0 is the code, then the French, Spanish and English names. All columns are searched,
    /// so a code or any language's name finds the row.
    /// </summary>
    private static readonly string[][] Connus = {
        new[] { "ES", "Espagne", "España", "Spain" },
        new[] { "FR", "France", "Francia", "France" },
        new[] { "GB", "Royaume-Uni", "Reino Unido", "United Kingdom" },
        new[] { "DE", "Allemagne", "Alemania", "Germany" },
        new[] { "IT", "Italie", "Italia", "Italy" },
        new[] { "PT", "Portugal", "Portugal", "Portugal" },
        new[] { "BE", "Belgique", "Bélgica", "Belgium" },
        new[] { "CH", "Suisse", "Suiza", "Switzerland" },
        new[] { "NL", "Pays-Bas", "Países Bajos", "Netherlands" },
        new[] { "IE", "Irlande", "Irlanda", "Ireland" },
        new[] { "AD", "Andorre", "Andorra", "Andorra" },
        new[] { "LU", "Luxembourg", "Luxemburgo", "Luxembourg" },
        new[] { "MA", "Maroc", "Marruecos", "Morocco" },
        new[] { "US", "États-Unis", "Estados Unidos", "United States" },
    };

    /// <summary>
    /// Matching is exact after trimming and ignores case, but not accents: "Espana" does not match
    /// "España".
    /// </summary>
    private static string?[]? Trouver(string pays) => Connus
        .FirstOrDefault(p => p.Any(n => string.Equals(n, pays.Trim(),
            StringComparison.OrdinalIgnoreCase)));

    /// <summary>Le code d'un pays connu, dans toute langue ; le nom saisi sinon.</summary>
    public static string Code(string? saisi) => Trouver(saisi ?? "") is { } p
        ? p[0]! : (saisi ?? "").Trim();

    /// <summary>Le nom écrit dans la langue voulue, repli sur le français.</summary>
    public static string Nom(string? pays, string langue)
    {
        if (Trouver(pays ?? "") is not { } p) return pays ?? "";
        // Any language other than "es" or "en" gets the French column.
        return p[langue switch { "es" => 2, "en" => 3, _ => 1 }]!;
    }

    /// <summary>Les noms connus dans la langue voulue, triés selon la culture
    /// courante — pour la saisie guidée.</summary>
    public static List<string> Noms(string langue) => Connus
        .Select(p => Nom(p[0], langue))
        .OrderBy(n => n, StringComparer.CurrentCulture)
        .ToList();

    /// <summary>La langue du pays saisi — celle dans laquelle lui écrire ;
    /// l'anglais par défaut.</summary>
    public static string LangueDe(string pays) => Code(pays) switch
    {
        "ES" or "AD" => "es",
        "FR" or "BE" or "CH" or "LU" or "MA" => "fr",
        _ => "en",
    };

    public static void AutoTest()
    {
    }
}
