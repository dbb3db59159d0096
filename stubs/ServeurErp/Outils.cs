// Stand-in for the ERP server: error bodies and the reading of request bodies.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Npgsql;

namespace ServeurErp;

/// <summary>Une erreur rendue au programme sous la forme qu'il lit (Api.Erreur) : jamais 401 pour une
/// erreur de métier, qui lui ferait rouvrir la session.</summary>
public sealed class ErreurApi(int statut, JsonObject? corps) : Exception(corps?.ToJsonString() ?? statut.ToString())
{
    public int Statut { get; } = statut;
    public JsonObject? Corps { get; } = corps;

    public static ErreurApi Conflit(string table, int id)
        => new(409, new() { ["erreur"] = "conflit", ["table"] = table, ["id"] = id });
    public static ErreurApi Argument(string message)
        => new(400, new() { ["erreur"] = "argument", ["message"] = message });
    public static ErreurApi Introuvable(string message)
        => new(404, new() { ["erreur"] = "introuvable", ["message"] = message });
    public static ErreurApi Code(string code, string? message = null)
        => new(400, new() { ["code"] = code, ["message"] = message });

    /// <summary>Une erreur de la base, telle que le programme la refait en PostgresException.</summary>
    public static ErreurApi Base(string sqlState, string message, string? table = null, string? contrainte = null)
        => new(sqlState == "42501" ? 403 : 409, new()
        {
            ["erreur"] = "base", ["message"] = message, ["severity"] = "ERROR", ["invariantSeverity"] = "ERROR",
            ["sqlState"] = sqlState, ["table"] = table, ["constraint"] = contrainte,
        });
    public static ErreurApi Base(PostgresException e) => Base(e.SqlState, e.MessageText, e.TableName, e.ConstraintName);
    public static ErreurApi LectureSeule() => Base("42501", "permission refusée");
    public static readonly ErreurApi SessionRefusee = new(401, null);
}

/// <summary>La lecture des corps de requête : les clés telles que le programme les écrit.</summary>
public static class Corps
{
    public static readonly JsonSerializerOptions Sortie = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static JsonNode Exiger(this JsonObject o, string cle)
        => o[cle] ?? throw ErreurApi.Argument($"« {cle} » manque");
    public static int Entier(this JsonObject o, string cle) => Lire(o, cle, n => n.GetValue<int>());
    public static string Texte(this JsonObject o, string cle) => Lire(o, cle, n => n.GetValue<string>());
    public static string? TexteOuNull(this JsonObject o, string cle) => o[cle] is null ? null : o.Texte(cle);
    public static byte[] Octets(this JsonObject o, string cle) => Convert.FromBase64String(o.Texte(cle));
    public static byte[]? OctetsOuNull(this JsonObject o, string cle) => o[cle] is null ? null : o.Octets(cle);
    public static JsonObject Objet(this JsonObject o, string cle) => Lire(o, cle, n => n.AsObject());
    public static JsonArray Liste(this JsonObject o, string cle) => o[cle] is null ? [] : Lire(o, cle, n => n.AsArray());

    static T Lire<T>(JsonObject o, string cle, Func<JsonNode, T> lire)
    {
        var n = o.Exiger(cle);
        try { return lire(n); }
        catch (Exception e) when (e is InvalidOperationException or FormatException)
        { throw ErreurApi.Argument($"« {cle} » mal formé : {e.Message}"); }
    }
}
