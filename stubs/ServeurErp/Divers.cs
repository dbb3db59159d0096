// Stand-in for the ERP server: e-mail imports, balances, secrets, translation, import address and
// remote-help requests.
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Npgsql;

namespace ServeurErp;

public static class Imports
{
    static readonly Colonne[] Colonnes =
    [
        new("recu_le", "timestamp with time zone", "RecuLe"), new("essais", "integer", "Essais"),
        new("message_id", "text", "MessageId"), new("expediteur", "text", "Expediteur"), new("sujet", "text", "Sujet"),
        new("statut", "text", "Statut"), new("bilan", "jsonb", "Bilan"),
    ];

    static async Task<JsonArray> Lire(NpgsqlConnection c, string condition, params (string, object?)[] p)
    {
        var imports = new JsonArray();
        await using var cmd = Fiches.Commande(c, $"SELECT id, {string.Join(", ", Colonnes.Select(x => x.Nom))} FROM import_email " +
            $"WHERE {condition} ORDER BY recu_le, id", p);
        await using var r = await cmd.ExecuteReaderAsync();
        while (await r.ReadAsync())
        {
            var o = new JsonObject { ["Id"] = r.GetInt32(0) };
            foreach (var col in Colonnes) o[col.Propriete] = Valeurs.VersJson(r[col.Nom], col.Type);
            imports.Add(o);
        }
        return imports;
    }

    public static async Task<JsonNode?> ParMessage(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
        => (await Lire(c, "societe_id = @s AND message_id = @m", ("s", a.Societe(corps.Entier("societeId"))),
            ("m", corps.Texte("messageId")))).FirstOrDefault()?.DeepClone();

    /// <summary>stockage/enregistrer-import : ajout (Id 0, ou même message) ou mise à jour ; rend l'identifiant.</summary>
    public static async Task<JsonNode?> Enregistrer(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var societe = a.Societe(corps.Entier("societeId"));
        var import = corps.Objet("import");
        var id = import["Id"]?.GetValue<int>() ?? 0;
        var noms = Colonnes.Select(x => x.Nom).ToList();
        var sql = id == 0
            ? $"INSERT INTO import_email (societe_id, {string.Join(", ", noms)}) VALUES (@s, {string.Join(", ", noms.Select((_, i) => "@p" + i))}) " +
              $"ON CONFLICT (societe_id, message_id) DO UPDATE SET {string.Join(", ", noms.Select(n => $"{n} = excluded.{n}"))} RETURNING id"
            : $"UPDATE import_email SET {string.Join(", ", noms.Select((n, i) => $"{n} = @p{i}"))} WHERE id = @id AND societe_id = @s RETURNING id";
        await using var cmd = Fiches.Commande(c, sql, ("s", societe), ("id", id));
        for (int i = 0; i < Colonnes.Length; i++)
            cmd.Parameters.Add(new NpgsqlParameter("p" + i, Valeurs.TypeBase(Colonnes[i].Type))
                { Value = Valeurs.VersBase(import[Colonnes[i].Propriete] ?? (Colonnes[i].Type == "jsonb" ? new JsonArray() : null), Colonnes[i]) });
        return (int)(await cmd.ExecuteScalarAsync() ?? throw ErreurApi.Introuvable("Import introuvable : " + id));
    }

    public static async Task<JsonNode?> NonVus(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
        => await Lire(c, "societe_id = @s AND NOT vu", ("s", a.Societe(corps.Entier("societeId"))));

    public static async Task<JsonNode?> MarquerVus(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        await Fiches.Commande(c, "UPDATE import_email SET vu = true WHERE id = ANY(@ids) AND societe_id = ANY(@s)",
            ("ids", corps.Liste("ids").Select(x => x!.GetValue<int>()).ToArray()), ("s", a.Societes)).ExecuteNonQueryAsync();
        return null;
    }

    /// <summary>import/adresse : la boîte où le client envoie ses pièces à importer.</summary>
    public static async Task<JsonNode?> Adresse(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
        => await Fiches.Commande(c, "SELECT adresse_import FROM client WHERE id = @c", ("c", a.ClientId)).ExecuteScalarAsync() is string adresse
            ? new JsonObject { ["adresse"] = adresse }
            : throw new ErreurApi(404, new() { ["code"] = "import_absent" });
}

public static class Reglages
{
    /// <summary>stockage/noter-solde : un solde identique n'est pas noté deux fois ; le « Solde saisi »
    /// remplace le précédent.</summary>
    public static async Task<JsonNode?> NoterSolde(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var societe = a.Societe(corps.Entier("societeId"));
        var solde = corps.Objet("solde");
        var compte = solde.Texte("Compte");
        var date = Valeurs.VersBase(solde["Date"], new("date", "date", "Date"));
        await using var tx = await c.BeginTransactionAsync();
        if (compte == "Solde saisi")
            await Fiches.Commande(c, "DELETE FROM solde_bancaire WHERE societe_id = @s AND compte = @c", ("s", societe), ("c", compte)).ExecuteNonQueryAsync();
        await Fiches.Commande(c, "INSERT INTO solde_bancaire (societe_id, compte, date, solde) SELECT @s, @c, @d, @m " +
            "WHERE NOT EXISTS (SELECT 1 FROM solde_bancaire WHERE societe_id = @s AND compte = @c AND date = @d AND solde = @m)",
            ("s", societe), ("c", compte), ("d", date), ("m", solde.Exiger("Solde").GetValue<decimal>())).ExecuteNonQueryAsync();
        await tx.CommitAsync();
        return null;
    }

    public static async Task<bool> SecretDefini(NpgsqlConnection c, int societe, string cle)
        => await Fiches.Commande(c, "SELECT EXISTS (SELECT 1 FROM parametres_secrets WHERE societe_id = @s AND cle = @c)",
            ("s", societe), ("c", cle)).ExecuteScalarAsync() is true;

    public static async Task<JsonNode?> Defini(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
        => await SecretDefini(c, a.Societe(corps.Entier("societeId")), corps.Texte("cle"));

    /// <summary>stockage/ecrire-secret : écrit (ou, vide, efface) le secret ; aucune route ne le relit.</summary>
    public static async Task<JsonNode?> EcrireSecret(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var valeur = corps.Texte("valeur");
        await Fiches.Commande(c, valeur == ""
                ? "DELETE FROM parametres_secrets WHERE societe_id = @s AND cle = @c"
                : "INSERT INTO parametres_secrets VALUES (@s, @c, @v) ON CONFLICT (societe_id, cle) DO UPDATE SET valeur = excluded.valeur",
            ("s", a.Societe(corps.Entier("societeId"))), ("c", corps.Texte("cle")), ("v", valeur)).ExecuteNonQueryAsync();
        return null;
    }

    /// <summary>traduction/textes : DeepL ne se joint pas d'ici ; sans clé deepl_cle, deepl_absent, avec
    /// une clé, les textes reviennent tels quels, un par texte.</summary>
    public static async Task<JsonNode?> Traduire(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
        => await SecretDefini(c, a.Societe(corps.Entier("societeId")), "deepl_cle")
            ? corps.Liste("textes").DeepClone()
            : throw ErreurApi.Code("deepl_absent");
}

/// <summary>Les demandes d'aide à l'écran : un jeton à usage unique que l'application présente au relais.</summary>
public static class Aide
{
    /// Vrai quand le relais écoute (session.AideDisponible).
    public static bool Disponible { get; set; }

    public static async Task<JsonNode?> Demander(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var jeton = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
        var id = (int)(await Fiches.Commande(c, "INSERT INTO aide_demande (client_id, compte, jeton) VALUES (@c, @l, @j) RETURNING id",
            ("c", a.ClientId), ("l", a.Login), ("j", jeton)).ExecuteScalarAsync())!;
        return new JsonObject { ["Id"] = id, ["Jeton"] = jeton };
    }

    public static async Task<JsonNode?> Terminer(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        await Fiches.Commande(c, "UPDATE aide_demande SET terminee_le = now() WHERE id = @id AND client_id = @c AND terminee_le IS NULL",
            ("id", corps.Entier("Id")), ("c", a.ClientId)).ExecuteNonQueryAsync();
        return null;
    }

    /// <summary>Le relais reçoit un jeton : la demande ouverte qui le porte, jeton consommé, et le nom du client.</summary>
    public static async Task<(int Session, string Client)?> Ouvrir(NpgsqlDataSource source, string jeton)
    {
        await using var c = await source.OpenConnectionAsync();
        await using var cmd = Fiches.Commande(c, "UPDATE aide_demande d SET jeton = NULL FROM client cl " +
            "WHERE d.jeton = @j AND d.terminee_le IS NULL AND cl.id = d.client_id RETURNING d.id, cl.nom", ("j", jeton));
        await using var r = await cmd.ExecuteReaderAsync();
        return await r.ReadAsync() ? (r.GetInt32(0), r.GetString(1)) : null;
    }

    public static async Task Noter(NpgsqlDataSource source, string sql, int session, int? port = null)
    {
        await using var c = await source.OpenConnectionAsync();
        await Fiches.Commande(c, sql, ("id", session), ("p", port)).ExecuteNonQueryAsync();
    }

    public static async Task<bool> Terminee(NpgsqlDataSource source, int session)
    {
        await using var c = await source.OpenConnectionAsync();
        return await Fiches.Commande(c, "SELECT terminee_le IS NOT NULL FROM aide_demande WHERE id = @id", ("id", session))
            .ExecuteScalarAsync() is not false;
    }
}
