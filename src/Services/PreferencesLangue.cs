using System.Globalization;

namespace DalsaLix.Services;

/// <summary>
/// La langue de l'interface choisie sur ce poste : un fichier à part du dossier des réglages,
/// relu à l'ouverture de l'écran de connexion.
/// </summary>
public static class PreferencesLangue
{
    /// <summary>Le fichier de la langue ; son dossier est celui des réglages du poste.</summary>
    public static string Fichier { get; } = Path.Combine(Plateforme.DossierReglages, "langue.txt");

    /// <summary>
    /// La langue retenue. Sans choix lisible, celle du système si l'interface la parle, sinon le
    /// français.
    /// </summary>
    public static string Lire()
    {
        try
        {
            if (File.ReadAllText(Fichier).Trim() is var code && Langues.Codes.Contains(code)) return code;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException) { }
        var systeme = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        return Langues.Codes.Contains(systeme) ? systeme : "fr";
    }

    /// <summary>Retient la langue choisie ; un dossier en lecture seule laisse le choix d'avant.</summary>
    public static void Choisir(string code)
    {
        try { File.WriteAllText(Fichier, code); }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException) { }
    }
}
