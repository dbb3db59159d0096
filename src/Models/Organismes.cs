namespace DalsaLix.Models;

/// <summary>Catégorie d'organisme (impôt ou collectivité) d'un même relevé scanné.</summary>
public static class Organismes
{
    public const string Aeat = "AEAT";
    public const string Tgss = "TGSS";
    public const string Ayuntamiento = "Ayuntamiento";
    public const string Banque = "Banque";

    public static readonly string[] Tous = { Aeat, Tgss, Ayuntamiento, Banque };
    /// <summary>
    /// Every organisation except the bank, i.e. the tax and public bodies.
    /// </summary>
    public static readonly string[] Impots = { Aeat, Tgss, Ayuntamiento };
}
