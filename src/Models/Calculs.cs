namespace DalsaLix.Models;

public static partial class Calculs
{
/// <summary>
/// Runs AutoTestFrancais under French UI language, then restores the two-letter language active
/// before.
/// </summary>
public static void AutoTest()
{
    // -> travailler sous culture 'fr' pour rester independant des locales.
    var languePrecedente = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
    DalsaLix.Services.Langues.Appliquer("fr");
    // The finally block restores the previous language even when the self-test throws.
    try { AutoTestFrancais(); }
    finally { DalsaLix.Services.Langues.Appliquer(languePrecedente); }
}
/// <summary>Arrondi au centime, le demi-centime vers le haut (en valeur absolue) : 1,005 donne 1,01.</summary>
public static decimal Arrondi(decimal montant) => Math.Round(montant, 2, MidpointRounding.AwayFromZero);

/// <summary>Le HT d'un TTC par remontée de la TVA, arrondi au centime : 121 à 21 % donne 100.</summary>
public static decimal HtDepuisTtc(decimal ttc, decimal tauxTva) => Arrondi(ttc / (1 + tauxTva / 100m));

/// <summary>
/// Un montant saisi, en écriture française (1 234,56), espagnole (1.234,56) ou anglaise (1,234.56),
/// signe et symbole euro admis. Des deux séparateurs, le dernier est celui des décimales ; seul,
/// un séparateur répété est celui des milliers. Vide ou illisible : null.
/// </summary>
public static decimal? LireMontant(string? texte)
{
    var t = new string((texte ?? "").Where(c => !char.IsWhiteSpace(c) && c != '€').ToArray());
    int virgule = t.LastIndexOf(','), point = t.LastIndexOf('.');
    char? decimales = virgule >= 0 && point >= 0 ? (virgule > point ? ',' : '.')
        : virgule >= 0 ? (t.IndexOf(',') == virgule ? ',' : null)
        : point >= 0 ? (t.IndexOf('.') == point ? '.' : null)
        : null;
    t = new string(t.Where(c => c is not (',' or '.') || c == decimales).ToArray()).Replace(',', '.');
    return decimal.TryParse(t, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint,
        System.Globalization.CultureInfo.InvariantCulture, out var m) ? m : null;
}

/// <summary>Les cas des calculs sous la culture française : les montants se lisent de même quelle
/// que soit la langue de l'interface.</summary>
static void AutoTestFrancais()
{
    foreach (var (texte, attendu) in new (string, decimal?)[] { ("1 234,56", 1234.56m), ("1.234,56", 1234.56m), ("-12,5", -12.5m), ("", null) })
        if (LireMontant(texte) != attendu) throw new InvalidOperationException($"LireMontant(\"{texte}\")");
    if (Arrondi(1.005m) != 1.01m || HtDepuisTtc(121m, 21m) != 100m) throw new InvalidOperationException(nameof(Arrondi));
}
}
