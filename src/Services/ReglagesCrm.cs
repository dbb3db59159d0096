namespace DalsaLix.Services;

/// <summary>
/// Les réglages du CRM, en un accrochage et un fichier. Le fichier, pas la base — comme le CCTP,
/// parce qu&apos;un réglage de machine ne prend pas le chemin de la synchronisation.
/// </summary>
public static class ReglagesCrm
{
    private static readonly string Fichier =
        Path.Combine(Plateforme.DossierReglages, "crm.json");

    /// <summary>
    /// Read once when the class is first used; MoiId then returns this cached value until it is set
    /// again, so a change made elsewhere is seen only through Relire.
    /// </summary>
    private static int? moi = Relire();

    /// <summary>
    /// Le commercial observé — l&apos;identifiant choisi sur ce poste. Rien tant qu&apos;il n&apos;a pas
    /// été désigné.
    /// </summary>
    public static int? MoiId
    {
        get => moi;
        set
        {
            // The in-memory value changes even if the write below fails, so this session keeps the
            // choice while the file may still hold the old one.
            moi = value;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Fichier)!);
                File.WriteAllText(Fichier, System.Text.Json.JsonSerializer.Serialize(new Reglages(value)));
            }
            catch (IOException) { }
            catch (System.UnauthorizedAccessException) { }
        }
    }

    /// <summary>
    /// Le fichier fait foi — un autre poste, et même une autre instance de ce poste, peut avoir
    /// choisi entre deux démarrages.
    /// </summary>
    public static int? Relire()
    {
        // An absent file, bad JSON or denied access all give null, the same as no salesperson
        // chosen yet.
        try { return System.Text.Json.JsonSerializer.Deserialize<Reglages>(File.ReadAllText(Fichier))?.MoiId; }
        catch (Exception ex) when (ex is IOException or System.Text.Json.JsonException or System.UnauthorizedAccessException)
        {
            return null;
        }
    }

    private record Reglages(int? MoiId);
}
