namespace DalsaLix.Services;

/// <summary>
/// Import chez le serveur, par les routes `import/...`.
/// </summary>
public static class ImportServeur
{
    private static string? adresse;

    /// <summary>Adresse du service d'import, lue chez le serveur et gardée. `null` si le serveur ne la donne
    /// pas ou n'a pas été joint.</summary>
    public static string? Adresse()
    {
        // Only a value that is not null is kept, so an address the server did not return is asked
        // for again on the next call.
        if (adresse is not null)
        {
            return adresse;
        }
        // If the route is missing or the server cannot be reached, the result is null; any other
        // server error still propagates to the caller.
        try
        {
            var valeur = Api.Appeler("import/adresse", new { })?["adresse"]?.GetValue<string>();
            adresse = valeur;
            return valeur;
        }
        catch (FileNotFoundException) { return null; }
        catch (Npgsql.NpgsqlException) { return null; }
    }
}
