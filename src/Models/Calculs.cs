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
}
