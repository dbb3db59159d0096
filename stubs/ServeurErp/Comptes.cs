// Stand-in for the ERP server: logins, tokens, the session and the company list.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Npgsql;

namespace ServeurErp;

/// <summary>Le compte d'un appel, d'après son jeton, et ce qu'il peut toucher.</summary>
public sealed record Appel(string Login, int ClientId, string Role, int? SalarieId, int[] Societes)
{
    public bool LectureSeule => Role == "lecture";

    /// <summary>Une société d'un autre client : 42501.</summary>
    public int Societe(int id) => Societes.Contains(id) ? id : throw ErreurApi.LectureSeule();

    public void Ecriture()
    {
        if (LectureSeule) throw ErreurApi.LectureSeule();
    }
}

public static class Comptes
{
    /// Après tant d'échecs pour un compte dans la fenêtre, 429 jusqu'à sa fin.
    const int EssaisMax = 5;
    static readonly TimeSpan Fenetre = TimeSpan.FromMinutes(10);
    static readonly TimeSpan DureeJeton = TimeSpan.FromHours(12);
    static readonly ConcurrentDictionary<string, (int Nombre, DateTime Debut)> echecs = new();

    /// <summary>auth/connexion : 200 {"jeton"} ; 401 sur un mauvais mot de passe ; 429 après trop d'échecs.</summary>
    public static async Task<IResult> Connexion(HttpContext h, NpgsqlDataSource source)
    {
        var corps = await JsonNode.ParseAsync(h.Request.Body) as JsonObject ?? throw ErreurApi.Argument("Corps attendu");
        var compte = corps.Texte("compte").Trim();
        if (echecs.TryGetValue(compte, out var e) && DateTime.UtcNow - e.Debut < Fenetre && e.Nombre >= EssaisMax)
            return Results.StatusCode(429);
        await using var c = await source.OpenConnectionAsync();
        var ok = await Fiches.Commande(c, "SELECT EXISTS (SELECT 1 FROM compte co JOIN client cl ON cl.id = co.client_id " +
            "WHERE co.login = @l AND co.actif AND cl.actif AND co.mot_de_passe = crypt(@m, co.mot_de_passe))",
            ("l", compte), ("m", corps.Texte("motDePasse"))).ExecuteScalarAsync() is true;
        if (!ok)
        {
            echecs.AddOrUpdate(compte, _ => (1, DateTime.UtcNow),
                (_, v) => DateTime.UtcNow - v.Debut < Fenetre ? (v.Nombre + 1, v.Debut) : (1, DateTime.UtcNow));
            return Results.StatusCode(401);
        }
        echecs.TryRemove(compte, out _);
        var jeton = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        await Fiches.Commande(c, "DELETE FROM jeton WHERE expire_le < now(); " +
            "INSERT INTO jeton (jeton, login, expire_le) VALUES (@j, @l, now() + @d)",
            ("j", jeton), ("l", compte), ("d", DureeJeton)).ExecuteNonQueryAsync();
        return Results.Json(new JsonObject { ["jeton"] = jeton });
    }

    /// <summary>L'appel du jeton présenté (Bearer) ; sans jeton valable, 401.</summary>
    public static async Task<Appel> Authentifier(HttpContext h, NpgsqlConnection c)
    {
        var entete = h.Request.Headers.Authorization.ToString();
        if (!entete.StartsWith("Bearer ")) throw ErreurApi.SessionRefusee;
        await using var cmd = Fiches.Commande(c,
            "SELECT co.login, co.client_id, co.role, co.salarie_id, ARRAY(SELECT id FROM societe WHERE client_id = co.client_id) " +
            "FROM jeton j JOIN compte co ON co.login = j.login JOIN client cl ON cl.id = co.client_id " +
            "WHERE j.jeton = @j AND j.expire_le > now() AND co.actif AND cl.actif", ("j", entete[7..].Trim()));
        await using var r = await cmd.ExecuteReaderAsync();
        if (!await r.ReadAsync()) throw ErreurApi.SessionRefusee;
        return new(r.GetString(0), r.GetInt32(1), r.GetString(2), r.IsDBNull(3) ? null : r.GetInt32(3), r.GetFieldValue<int[]>(4));
    }

    /// <summary>session : les droits du compte d'après son rôle, les modules de son client ; la
    /// connexion est notée.</summary>
    public static async Task<JsonNode?> Session(Appel a, JsonObject corps, NpgsqlConnection c, Fiches _)
    {
        await Fiches.Commande(c, "INSERT INTO connexion (client_id, compte, appli, version) VALUES (@c, @l, @a, @v)",
            ("c", a.ClientId), ("l", a.Login), ("a", corps.TexteOuNull("appli") ?? ""), ("v", corps.TexteOuNull("version") ?? ""))
            .ExecuteNonQueryAsync();
        await using var cmd = Fiches.Commande(c, "SELECT nom, modules, (SELECT numero FROM schema_version), canal_notifications() FROM client WHERE id = @c",
            ("c", a.ClientId));
        await using var r = await cmd.ExecuteReaderAsync();
        await r.ReadAsync();
        return new JsonObject
        {
            ["LectureSeule"] = a.LectureSeule,
            ["EstChantier"] = a.Role == "chantier",
            ["Canal"] = r.GetString(3),
            ["Assistance"] = a.Role == "assistance" ? r.GetString(0) : null,
            ["Modules"] = r.IsDBNull(1) ? null : new JsonArray([.. r.GetFieldValue<string[]>(1).Select(m => JsonValue.Create(m))]),
            ["AideDisponible"] = Aide.Disponible,
            ["VersionSchema"] = r.GetInt32(2),
        };
    }

    /// <summary>base/societes : les sociétés du client du compte, fiches entières.</summary>
    public static async Task<JsonNode?> Societes(Appel a, JsonObject _, NpgsqlConnection c, Fiches fiches)
        => new JsonArray([.. await fiches.Lire(c, "societe", "client_id = @c", ("c", a.ClientId))]);
}
