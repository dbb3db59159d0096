// Stand-in for the ERP server: photos of affaires, contacts, documents and sites; line photos.
using System.Text.Json.Nodes;
using Npgsql;

namespace ServeurErp;

public static class Photos
{
    /// La colonne qui rattache la photo à son propriétaire (enum Proprietaire) ; sa contrainte
    /// photo_* refuse la suppression d'une fiche qui a encore des photos.
    static string Colonne(string proprietaire) => proprietaire switch
    {
        "Affaire" => "affaire_id",
        "Contact" => "tiers_id",
        "Document" => "document_id",
        "Chantier" => "chantier_id",
        _ => throw ErreurApi.Argument("Propriétaire inconnu : " + proprietaire),
    };

    const string Proprio = "coalesce(affaire_id, tiers_id, document_id, chantier_id)";

    /// <summary>stockage/ajouter-photo : rend l'identifiant ; un envoi rejoué (même cleEnvoi) rend
    /// celui de la photo déjà gardée.</summary>
    public static async Task<JsonNode?> Ajouter(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var societe = a.Societe(corps.Entier("societeId"));
        if (a.Role == "chantier" && a.SalarieId is null) throw new ErreurApi(400, new() { ["erreur"] = "chantier_sans_salarie" });
        var cle = corps.TexteOuNull("cleEnvoi");
        if (cle != null && await Fiches.Commande(c, "SELECT id FROM photo WHERE cle_envoi = @k", ("k", cle)).ExecuteScalarAsync() is int deja)
            return deja;
        var proprietaire = corps.Texte("proprietaire");
        var priseLe = Valeurs.VersBase(corps["priseLe"], new("prise_le", "timestamp without time zone", "priseLe"));
        return (int)(await Fiches.Commande(c, $"INSERT INTO photo (societe_id, proprietaire, {Colonne(proprietaire)}, original, format, " +
            "miniature, annotation, prise_le, ajoutee_par, cle_envoi) VALUES (@s, @p, @pid, @o, @f, @m, @a, @d, @par, @k) " +
            "ON CONFLICT (cle_envoi) DO UPDATE SET cle_envoi = excluded.cle_envoi RETURNING id",
            ("s", societe), ("p", proprietaire), ("pid", corps.Entier("proprietaireId")), ("o", corps.Octets("original")),
            ("f", corps.TexteOuNull("format") ?? "jpeg"), ("m", corps.OctetsOuNull("miniature") ?? []),
            ("a", corps.TexteOuNull("annotation") ?? ""), ("d", priseLe), ("par", a.Login), ("k", cle)).ExecuteScalarAsync())!;
    }

    /// La condition SQL et ses paramètres pour les fiches demandées ({Proprietaire, Id}).
    static (string Condition, (string, object?)[] Parametres) DesFiches(Appel a, JsonObject corps)
    {
        var fiches = corps.Liste("fiches").OfType<JsonObject>().Select(x => (Colonne(x.Texte("Proprietaire")), x.Entier("Id"))).ToList();
        var groupes = fiches.GroupBy(x => x.Item1).ToList();
        var condition = groupes.Count == 0 ? "false"
            : string.Join(" OR ", groupes.Select((g, i) => $"{g.Key} = ANY(@f{i})"));
        return ($"societe_id = @s AND ({condition})",
            [("s", a.Societe(corps.Entier("societeId"))), .. groupes.Select((g, i) => ($"f{i}", (object?)g.Select(x => x.Item2).ToArray()))]);
    }

    /// <summary>stockage/lire-photos : les photos des fiches, les plus récentes d'abord, au plus
    /// <c>nombre</c> quand il est donné.</summary>
    public static async Task<JsonNode?> Lire(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var (condition, p) = DesFiches(a, corps);
        var limite = corps["nombre"] is null ? "" : " LIMIT " + corps.Entier("nombre");
        var photos = new JsonArray();
        await using var cmd = Fiches.Commande(c, $"SELECT id, proprietaire, {Proprio}, annotation, format, prise_le, ajoutee_par, miniature " +
            $"FROM photo WHERE {condition} ORDER BY prise_le DESC, id DESC{limite}", p);
        await using var r = await cmd.ExecuteReaderAsync();
        while (await r.ReadAsync())
            photos.Add(new JsonObject
            {
                ["Id"] = r.GetInt32(0), ["Proprietaire"] = r.GetString(1), ["ProprietaireId"] = r.GetInt32(2),
                ["Annotation"] = r.GetString(3), ["Format"] = r.GetString(4), ["PriseLe"] = Valeurs.VersJson(r.GetDateTime(5), "timestamp"),
                ["AjouteePar"] = r.GetString(6), ["Provenance"] = "", ["Miniature"] = Convert.ToBase64String((byte[])r[7]), ["Imprimable"] = false,
            });
        return photos;
    }

    public static async Task<JsonNode?> Compter(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var (condition, p) = DesFiches(a, corps);
        return (int)(long)(await Fiches.Commande(c, $"SELECT count(*) FROM photo WHERE {condition}", p).ExecuteScalarAsync())!;
    }

    /// <summary>L'identifiant de la photo demandée, si elle est à une société du compte.</summary>
    static async Task<int> Photo(Appel a, NpgsqlConnection c, JsonObject corps)
    {
        var id = corps.Entier("photoId");
        var societe = await Fiches.Commande(c, "SELECT societe_id FROM photo WHERE id = @id", ("id", id)).ExecuteScalarAsync();
        return societe is int s && a.Societes.Contains(s) ? id : throw ErreurApi.Introuvable("Photo introuvable : " + id);
    }

    public static async Task<JsonNode?> LireOriginal(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        await using var cmd = Fiches.Commande(c, "SELECT original, format FROM photo WHERE id = @id", ("id", await Photo(a, c, corps)));
        await using var r = await cmd.ExecuteReaderAsync();
        await r.ReadAsync();
        return new JsonObject { ["Octets"] = Convert.ToBase64String((byte[])r[0]), ["Format"] = r.GetString(1) };
    }

    public static async Task<JsonNode?> Annoter(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        await Fiches.Commande(c, "UPDATE photo SET annotation = @a WHERE id = @id",
            ("a", corps.Texte("annotation")), ("id", await Photo(a, c, corps))).ExecuteNonQueryAsync();
        return null;
    }

    /// <summary>stockage/supprimer-photo : la photo part, et des photos imprimées des documents.</summary>
    public static async Task<JsonNode?> Supprimer(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var id = await Photo(a, c, corps);
        await using var tx = await c.BeginTransactionAsync();
        await Fiches.Commande(c, Fiches.Retirer("document", "photos_imprimees"), ("id", id)).ExecuteNonQueryAsync();
        await Fiches.Commande(c, "DELETE FROM photo WHERE id = @id", ("id", id)).ExecuteNonQueryAsync();
        await tx.CommitAsync();
        return null;
    }

    /// <summary>stockage/documents-imprimant : les numéros des documents qui impriment la photo.</summary>
    public static async Task<JsonNode?> DocumentsImprimant(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var numeros = new JsonArray();
        await using var cmd = Fiches.Commande(c, "SELECT CASE WHEN numero <> '' THEN numero ELSE type || ' ' || id END FROM document " +
            "WHERE photos_imprimees @> jsonb_build_array(@id) ORDER BY id", ("id", await Photo(a, c, corps)));
        await using var r = await cmd.ExecuteReaderAsync();
        while (await r.ReadAsync()) numeros.Add(r.GetString(0));
        return numeros;
    }

    /// <summary>Le document demandé, s'il est à une société du compte.</summary>
    static async Task<int> Document(Appel a, NpgsqlConnection c, JsonObject corps)
    {
        var id = corps.Entier("documentId");
        var societe = await Fiches.Commande(c, "SELECT societe_id FROM document WHERE id = @id", ("id", id)).ExecuteScalarAsync();
        return societe is int s && a.Societes.Contains(s) ? id : throw ErreurApi.Introuvable("Document introuvable : " + id);
    }

    /// <summary>stockage/photos-a-imprimer : les photos de PhotosImprimees, dans leur ordre.</summary>
    public static async Task<JsonNode?> AImprimer(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var photos = new JsonArray();
        await using var cmd = Fiches.Commande(c, "SELECT p.original, p.format, p.prise_le, p.annotation " +
            "FROM document d CROSS JOIN LATERAL jsonb_array_elements(d.photos_imprimees) WITH ORDINALITY AS i(photo, rang) " +
            "JOIN photo p ON p.id = (i.photo)::integer WHERE d.id = @id ORDER BY i.rang", ("id", await Document(a, c, corps)));
        await using var r = await cmd.ExecuteReaderAsync();
        while (await r.ReadAsync())
            photos.Add(new JsonObject
            {
                ["Original"] = Convert.ToBase64String((byte[])r[0]), ["Format"] = r.GetString(1),
                ["PriseLe"] = Valeurs.VersJson(r.GetDateTime(2), "timestamp"), ["Annotation"] = r.GetString(3),
            });
        return photos;
    }

    /// <summary>stockage/photos-document : les photos des lignes (rang = indice de la ligne) et les
    /// photos imprimées.</summary>
    public static async Task<JsonNode?> DuDocument(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var id = await Document(a, c, corps);
        var photos = new JsonArray();
        await using (var cmd = Fiches.Commande(c, "SELECT rang, contenu FROM ligne_photo WHERE document_id = @id ORDER BY rang, ordre", ("id", id)))
        await using (var r = await cmd.ExecuteReaderAsync())
            while (await r.ReadAsync())
                photos.Add(new JsonObject { ["Rang"] = r.GetInt32(0), ["Contenu"] = Convert.ToBase64String((byte[])r[1]) });
        var imprimees = (string)(await Fiches.Commande(c, "SELECT photos_imprimees FROM document WHERE id = @id", ("id", id)).ExecuteScalarAsync())!;
        return new JsonObject { ["photos"] = photos, ["imprimees"] = JsonNode.Parse(imprimees) };
    }

    /// <summary>stockage/deplacer-photos-client : les photos d'un contact passent à un autre (fusion).</summary>
    public static async Task<JsonNode?> DeplacerClient(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var depuis = corps.Entier("depuis");
        a.Societe(await Chargement.SocieteDe(c, "tiers", depuis));
        await Fiches.Commande(c, "UPDATE photo SET tiers_id = @v WHERE tiers_id = @d", ("v", corps.Entier("vers")), ("d", depuis)).ExecuteNonQueryAsync();
        return null;
    }
}
