using System.Text.Json;

namespace DalsaLix.Services;

/// <summary>
/// Les notes des versions, au format de <c>nouveautes.json</c> : celles livrées avec
/// l'application et celles publiées sur le site. Une entrée par version :
/// <c>{"version":"1.2.3","date":"12/05/2025","lignes":{"fr":[…],"es":[…],"en":[…]}}</c>.
/// </summary>
public static class Nouveautes
{
    /// <summary>Le <c>nouveautes.json</c> livré dans l'application.</summary>
    public static string Embarquees()
    {
        using var flux = typeof(Nouveautes).Assembly.GetManifestResourceStream("DalsaLix.nouveautes.json")!;
        using var lecteur = new StreamReader(flux);
        return lecteur.ReadToEnd();
    }

    /// <summary>
    /// Les notes des versions postérieures à <paramref name="depuis"/> jusqu'à
    /// <paramref name="jusqua"/> comprise, la plus récente en tête, dans la langue demandée
    /// (en français quand elle manque). Un fichier absent ou illisible n'en donne aucune.
    /// </summary>
    public static IReadOnlyList<NotesVersion> Lire(string? json, Version depuis, Version jusqua, string langue)
    {
        if (json is null) return [];
        List<Entree>? entrees;
        try { entrees = JsonSerializer.Deserialize<List<Entree>>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true }); }
        catch (JsonException) { return []; }
        return (entrees ?? [])
            .Select(e => (Numero: Version.TryParse(e.Version, out var v) ? v : null, e))
            .Where(x => x.Numero is { } v && v > depuis && v <= jusqua)
            .OrderByDescending(x => x.Numero)
            .Select(x => new NotesVersion(x.Numero!, x.e.Date ?? "",
                x.e.Lignes?.GetValueOrDefault(langue) ?? x.e.Lignes?.GetValueOrDefault("fr") ?? []))
            .ToList();
    }

    private sealed record Entree(string? Version, string? Date, Dictionary<string, List<string>>? Lignes);
}
