using System.Globalization;
using System.Net.Http;
using System.Text.Json;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>Les jours fériés de la société, tenus en texte en base (une date et un nom par ligne).</summary>
public static class Feries
{
    public record Ferie(DateTime Date, string Nom);

    private static (string? texte, Dictionary<DateTime, string> jours) lus = (null, new());

    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(15) };

    /// <summary>La liste entière, lue depuis le texte brut de la base, avec un cache.</summary>
    public static Dictionary<DateTime, string> Jours
    {
        get
        {
            string texte = Donnees.Societe.JoursFeries;
            // The cache is keyed on the raw text, so any edit to the stored setting rebuilds the
            // dictionary on the next read, with no explicit invalidation.
            if (texte != lus.texte) lus = (texte, Lire(texte).ToDictionary(f => f.Date, f => f.Nom));
            return lus.jours;
        }
    }

    /// <summary>
    /// Lines whose first ten characters are not a yyyy-MM-dd date are dropped silently; for a
    /// duplicate date the first line wins. "2025-01-01 Año Nuevo" gives 1 January named "Año
    /// Nuevo".
    /// </summary>
    public static List<Ferie> Lire(string texte) => texte
        .Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
        .Select(l => DateTime.TryParseExact(l.Length >= 10 ? l[..10] : l, "yyyy-MM-dd",
            CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
            ? new Ferie(date, l[10..].Trim()) : null)
        .OfType<Ferie>().DistinctBy(f => f.Date).OrderBy(f => f.Date).ToList();

    /// <summary>
    /// Writes one "yyyy-MM-dd name" per line in date order, so Lire reads the result back
    /// unchanged.
    /// </summary>
    public static string Ecrire(IEnumerable<Ferie> feries) =>
        string.Join('\n', feries.DistinctBy(f => f.Date.Date).OrderBy(f => f.Date)
            .Select(f => $"{f.Date:yyyy-MM-dd} {f.Nom.Trim()}"));

    /// <summary>
    /// The time of day is stripped, so any moment of a holiday finds its name.
    /// </summary>
    public static string? Nom(DateTime jour) => Jours.GetValueOrDefault(jour.Date);

    /// <summary>Propose les fériés d'une année depuis date.nager.at. Ne garde que les
    /// nationaux et ceux de la région, et complète : l'API ne donne pas San José.</summary>
    public static async Task<List<Ferie>> Proposer(int annee)
    {
        using HttpResponseMessage reponse = await Http.GetAsync(
            $"https://date.nager.at/api/v3/PublicHolidays/{annee}/ES");
        // A failed response throws here instead of yielding an empty proposal; the client also
        // gives up after 15 seconds.
        reponse.EnsureSuccessStatusCode();
        using JsonDocument json = JsonDocument.Parse(await reponse.Content.ReadAsStreamAsync());
        return Completer(LireNager(json.RootElement), annee);
    }

    /// <summary>Dans l'API de date.nager.at, les fériés nationaux sont marqués « global ».</summary>
    internal static List<Ferie> LireNager(JsonElement racine) => racine.EnumerateArray()
        .Where(f => f.GetProperty("global").GetBoolean() || f.TryGetProperty("counties", out var comtes)
            && comtes.ValueKind == JsonValueKind.Array
            && comtes.EnumerateArray().Any(x => x.GetString() == "ES-VC"))
        .Select(f => new Ferie(DateTime.ParseExact(f.GetProperty("date").GetString()!, "yyyy-MM-dd",
            CultureInfo.InvariantCulture), f.GetProperty("localName").GetString() ?? ""))
        .DistinctBy(f => f.Date).OrderBy(f => f.Date).ToList();

    /// <summary>
    /// The added 19 March is dropped if a day already on that date came first, so a name from the
    /// service is kept.
    /// </summary>
    internal static List<Ferie> Completer(List<Ferie> feries, int annee) => feries
        .Append(new Ferie(new DateTime(annee, 3, 19), "San José (Día del Padre)"))
        .DistinctBy(f => f.Date).OrderBy(f => f.Date).ToList();

    /// <summary>Un salarié travaille le jour, sauf férié, compensation ou week-end (si weekEnd est faux).</summary>
    public static bool Travaille(int salarieId, DateTime jour, IEnumerable<Absence> absences,
        bool weekEnd = false)
    {
        bool repose = absences.Any(a => a.SalarieId == salarieId && a.Type == TypeAbsence.Compensation
            && a.Du.Date <= jour.Date && jour.Date <= a.Au.Date);
        // A compensation, a holiday or, unless weekEnd is true, a Saturday or Sunday each means
        // the employee does not work.
        return !repose && Nom(jour) == null && (weekEnd || (jour.DayOfWeek != DayOfWeek.Sunday
            && jour.DayOfWeek != DayOfWeek.Saturday));
    }
}
