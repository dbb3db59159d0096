using System;

namespace DalsaLix.Services;

/// <summary>Clé API Anthropic de l'utilisateur.</summary>
public static class CleApi
{
    // Stockage natif du système, via Plateforme.
    const string Service = "DalsaLix-Anthropic", Compte = "DalsaLix";

    /// <summary>La clé : le stockage du système d'abord, puis ANTHROPIC_API_KEY.</summary>
    public static string? Lire()
    {
        var stockee = Plateforme.LireCompte(Service);
        // A stored value that is empty or only whitespace counts as absent, so the environment
        // variable is used instead.
        var valeur = stockee is { } c ? c.secret.Trim() : null;
        if (!string.IsNullOrEmpty(valeur)) return valeur;
        return Environment.GetEnvironmentVariable("ANTHROPIC_API_KEY");
    }
    /// <summary>
    /// The key is trimmed before storing, matching the trim done on reading.
    /// </summary>
    public static void Ecrire(string cle) => Plateforme.EcrireSecret(Service, Compte, cle.Trim());
}
