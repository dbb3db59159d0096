namespace DalsaLix.Services;

/// <summary>
/// Le choix d&apos;ouverture WhatsApp — un fichier du poste à part.
/// </summary>
public static class ReglagesWhatsapp
{
    private static readonly string Fichier =
        Path.Combine(Plateforme.DossierReglages, "whatsapp.json");

    /// <summary>
    /// Le choix, ou rien tant qu&apos;il n&apos;a pas été fait. Un fichier illisible vaut rien :
    /// la boîte de dialogue repassera.
    /// </summary>
    public static OuvertureWhatsapp? Lire(string fichier)
    {
        // The path is taken as a parameter so tests can point it at a scratch file; the Choix
        // property uses the workstation file.
        try { return System.Text.Json.JsonSerializer.Deserialize<Reglages>(File.ReadAllText(fichier))?.Ouverture; }
        catch (Exception ex) when (ex is IOException or System.Text.Json.JsonException or System.UnauthorizedAccessException)
        {
            // Null sends the user back through the choice dialog rather than failing.
            return null;
        }
    }

    public static void Ecrire(string fichier, OuvertureWhatsapp? choix)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fichier)!);
            // Writing null stores an explicit empty choice, which reads back as not chosen.
            File.WriteAllText(fichier, System.Text.Json.JsonSerializer.Serialize(new Reglages(choix)));
        }
        catch (IOException) { }
        catch (System.UnauthorizedAccessException) { }
    }

    /// <summary>Le choix du poste — rien tant qu&apos;il n&apos;a pas été fait.</summary>
    public static OuvertureWhatsapp? Choix { get => Lire(Fichier); set => Ecrire(Fichier, value); }

    /// <summary>
    /// Serialized by property name, so renaming Ouverture makes existing files read as no choice.
    /// </summary>
    private record Reglages(OuvertureWhatsapp? Ouverture);
}
