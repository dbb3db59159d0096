// Stand-in for the ERP server: attachments (pieces) and bank-statement PDFs.
using System.Text.Json.Nodes;
using Npgsql;

namespace ServeurErp;

/// <summary>Les pièces, nommées par un nom de fichier unique ; leur propriétaire n'en change pas de
/// version (le programme le réenregistre lui-même).</summary>
public static class Pieces
{
    public static async Task Ranger(NpgsqlConnection c, int societe, string table, int id, string nom, string designation, byte[] contenu)
        => await Fiches.Commande(c, "INSERT INTO piece (nom, societe_id, proprietaire_table, proprietaire_id, designation, contenu) " +
            "VALUES (@n, @s, @t, @id, @d, @c) ON CONFLICT (nom) DO UPDATE SET contenu = excluded.contenu, designation = excluded.designation, " +
            "proprietaire_table = excluded.proprietaire_table, proprietaire_id = excluded.proprietaire_id",
            ("n", nom), ("s", societe), ("t", table), ("id", id), ("d", designation), ("c", contenu)).ExecuteNonQueryAsync();

    public static async Task<JsonNode?> Ajouter(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var societe = a.Societe(corps.Entier("societeId"));
        var (t, _, id, _) = f.Ouvrir(corps["proprietaire"]);
        if (!t.Pieces) throw ErreurApi.Argument("Pas de pièces pour " + t.Nom);
        await Ranger(c, societe, t.Nom, id, corps.Texte("nom"), corps.TexteOuNull("designation") ?? "", corps.Octets("contenu"));
        return null;
    }

    /// <summary>La pièce de ce nom, si elle est à une société du compte ; sinon, introuvable.</summary>
    static async Task<string> Piece(Appel a, NpgsqlConnection c, string nom)
    {
        var societe = await Fiches.Commande(c, "SELECT societe_id FROM piece WHERE nom = @n", ("n", nom)).ExecuteScalarAsync();
        if (societe is not int s || !a.Societes.Contains(s)) throw ErreurApi.Introuvable("Pièce introuvable : " + nom);
        return nom;
    }

    public static Task<JsonNode?> Renommer(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
        => Changer(a, c, corps, "UPDATE piece SET designation = @v WHERE nom = @n", corps.Texte("designation"));

    public static Task<JsonNode?> Retirer(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
        => Changer(a, c, corps, "DELETE FROM piece WHERE nom = @n", null);

    public static Task<JsonNode?> Modifier(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
        => Changer(a, c, corps, "UPDATE piece SET contenu = @v WHERE nom = @n", corps.Octets("contenu"));

    static async Task<JsonNode?> Changer(Appel a, NpgsqlConnection c, JsonObject corps, string sql, object? valeur)
    {
        await Fiches.Commande(c, sql, ("n", await Piece(a, c, corps.Texte("nom"))), ("v", valeur)).ExecuteNonQueryAsync();
        return null;
    }

    public static async Task<JsonNode?> Lire(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
        => Convert.ToBase64String((byte[])(await Fiches.Commande(c, "SELECT contenu FROM piece WHERE nom = @n",
            ("n", await Piece(a, c, corps.Texte("nom")))).ExecuteScalarAsync())!);

    /// <summary>stockage/deplacer-vers-impot : les pièces du document passent à l'impôt.</summary>
    public static async Task<JsonNode?> DeplacerVersImpot(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var document = corps.Entier("documentId");
        a.Societe(await Chargement.SocieteDe(c, "document", document));
        await Fiches.Commande(c, "UPDATE piece SET proprietaire_table = 'impot', proprietaire_id = @i " +
            "WHERE proprietaire_table = 'document' AND proprietaire_id = @d", ("i", corps.Entier("impotId")), ("d", document)).ExecuteNonQueryAsync();
        return null;
    }

    // Relevés bancaires en PDF ---------------------------------------------------------------------

    public static async Task<JsonNode?> GarderReleve(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
        => (int)(await Fiches.Commande(c, "INSERT INTO releve_pdf (societe_id, nom, contenu) VALUES (@s, @n, @c) RETURNING id",
            ("s", a.Societe(corps.Entier("societeId"))), ("n", corps.Texte("nom")), ("c", corps.Octets("contenu"))).ExecuteScalarAsync())!;

    /// <summary>La colonne du relevé de cet identifiant, s'il est à une société du compte.</summary>
    static async Task<object?> Releve(Appel a, NpgsqlConnection c, int id, string colonne)
    {
        await using var cmd = Fiches.Commande(c, $"SELECT societe_id, {colonne} FROM releve_pdf WHERE id = @id", ("id", id));
        await using var r = await cmd.ExecuteReaderAsync();
        return await r.ReadAsync() && a.Societes.Contains(r.GetInt32(0)) ? r.GetValue(1) : null;
    }

    public static async Task<JsonNode?> ModifierReleve(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var id = corps.Entier("id");
        if (await Releve(a, c, id, "id") is null) throw ErreurApi.Introuvable("Relevé introuvable : " + id);
        await Fiches.Commande(c, "UPDATE releve_pdf SET contenu = @c WHERE id = @id", ("c", corps.Octets("contenu")), ("id", id)).ExecuteNonQueryAsync();
        return null;
    }

    public static async Task<JsonNode?> LireReleve(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
        => await Releve(a, c, corps.Entier("id"), "contenu") is byte[] o ? Convert.ToBase64String(o) : null;

    public static async Task<JsonNode?> NomReleve(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
        => await Releve(a, c, corps.Entier("id"), "nom") is string nom ? nom : null;

    public static async Task<JsonNode?> Releves(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var releves = new JsonObject();
        await using var cmd = Fiches.Commande(c, "SELECT id, nom FROM releve_pdf WHERE societe_id = @s ORDER BY id", ("s", a.Societe(corps.Entier("societeId"))));
        await using var r = await cmd.ExecuteReaderAsync();
        while (await r.ReadAsync()) releves[r.GetInt32(0).ToString()] = r.GetString(1);
        return releves;
    }

    public static async Task<JsonNode?> NomsReleves(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
        => new JsonArray([.. (await Releves(a, corps, c, f))!.AsObject().Select(p => p.Value!.DeepClone())]);
}
