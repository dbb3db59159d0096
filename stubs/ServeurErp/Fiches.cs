// Stand-in for the ERP server: the fiches, one row each on the columns of Stockage.Colonnes, their
// nested lists in child tables or jsonb, their pieces rebuilt from the piece table.
using System.Text.Json.Nodes;
using Npgsql;

namespace ServeurErp;

/// <summary>Une liste de la fiche rangée dans une table fille : des identifiants (<c>Valeur</c>, la
/// colonne qui les porte) ou des objets dans l'ordre de leur rang.</summary>
public sealed record Enfant(string Table, string Parent, string Propriete, string? Valeur, List<Colonne> Colonnes,
    bool AvecSociete, bool AvecRang);

public sealed record TableFiche(string Nom, List<Colonne> Colonnes, List<Colonne> Listes, List<Enfant> Enfants, bool Pieces);

/// <summary>Le rangement des fiches : lecture, écriture à version contrôlée, suppression avec ses
/// suites, telles que le programme les suppose.</summary>
public sealed class Fiches
{
    /// Les fiches qui ont des pièces jointes (PiecesJointes).
    static readonly HashSet<string> AvecPieces =
        ["document", "commande", "reglement", "salarie", "bulletin", "demande_prix", "compte_courant", "impot"];

    /// Les listes que le SQL du programme (Avertissements, MessagesSite) lit dans des tables filles.
    static readonly (string Fiche, string Table, string Parent, string Propriete, string? Valeur)[] Filles =
    [
        ("tiers", "interlocuteur", "tiers_id", "Interlocuteurs", null),
        ("societe", "etape_paiement_defaut", "societe_id", "EcheancierDefaut", null),
        ("affaire", "affaire_responsable", "affaire_id", "ResponsableIds", "responsable_id"),
        ("affaire", "affaire_etape_paiement", "affaire_id", "Echeancier", null),
        ("note_suivi", "note_responsable", "note_id", "ResponsableIds", "responsable_id"),
    ];

    /// La table que désigne une colonne <c>…_id</c> quand son nom ne la dit pas.
    static readonly Dictionary<string, string> Cibles = new()
    {
        ["payeur"] = "tiers", ["apporteur"] = "tiers", ["tiers_tgss"] = "tiers", ["tiers_hacienda"] = "tiers",
        ["devis_origine"] = "document", ["devis_precedent"] = "document", ["facture"] = "document",
        ["devis_valide"] = "document", ["mouvement"] = "mouvement_bancaire", ["origine"] = "origine_contact",
    };

    /// Ce que la suppression d'une fiche entraîne (Donnees.Supprimer le refait en mémoire).
    static readonly Dictionary<string, string[]> Suites = new()
    {
        ["tiers"] = ["UPDATE mouvement_bancaire SET tiers_id = NULL, classement = '' WHERE tiers_id = @id"],
        ["mouvement_bancaire"] = ["UPDATE reglement SET mouvement_id = NULL WHERE mouvement_id = @id"],
        ["chantier"] = ["DELETE FROM budget_chantier WHERE chantier_id = @id"],
        ["affaire"] = ["DELETE FROM note_suivi WHERE affaire_id = @id"],
        ["planning"] = ["UPDATE heures_chantier SET planning_id = NULL WHERE planning_id = @id"],
        ["commande"] = ["UPDATE reglement SET commande_id = NULL WHERE commande_id = @id", Retirer("document", "commande_ids")],
    };

    /// Ôte un identifiant d'une liste jsonb de la table.
    public static string Retirer(string table, string liste) =>
        $"UPDATE {table} SET {liste} = (SELECT coalesce(jsonb_agg(e), '[]') FROM jsonb_array_elements({liste}) e " +
        $"WHERE e <> to_jsonb(@id)) WHERE {liste} @> jsonb_build_array(@id)";

    public Dictionary<string, TableFiche> Tables { get; } = [];
    /// Par table, les colonnes des autres qui désignent ses fiches.
    readonly Dictionary<string, List<(string Table, string Colonne)>> renvois = [];

    /// <summary>Les tables telles que la base les décrit, sur les colonnes que donne le programme.</summary>
    public static async Task<Fiches> Lire(NpgsqlDataSource source)
    {
        var types = new Dictionary<string, List<(string Nom, string Type)>>();
        await using (var cmd = source.CreateCommand(
            "SELECT table_name, column_name, data_type FROM information_schema.columns " +
            "WHERE table_schema = 'public' ORDER BY table_name, ordinal_position"))
        await using (var r = await cmd.ExecuteReaderAsync())
            while (await r.ReadAsync())
                (types.TryGetValue(r.GetString(0), out var l) ? l : types[r.GetString(0)] = []).Add((r.GetString(1), r.GetString(2)));
        var f = new Fiches();
        string Type(string table, string nom) => types[table].FirstOrDefault(c => c.Nom == nom).Type
            ?? throw new InvalidOperationException($"schema.sql : {table}.{nom} manque");
        foreach (var (table, noms) in Programme.Colonnes(types))
        {
            var enfants = Filles.Where(x => x.Fiche == table).Select(x => new Enfant(x.Table, x.Parent, x.Propriete, x.Valeur,
                [.. types[x.Table].Where(c => c.Nom is not ("societe_id" or "rang") && c.Nom != x.Parent)
                    .Select(c => new Colonne(c.Nom, c.Type, Valeurs.Pascal(c.Nom)))],
                types[x.Table].Any(c => c.Nom == "societe_id") && x.Parent != "societe_id",
                types[x.Table].Any(c => c.Nom == "rang"))).ToList();
            f.Tables[table] = new(table,
                [.. noms.Select(n => new Colonne(n, Type(table, n), Programme.Propriete(table, n)))],
                [.. types[table].Where(c => c.Type == "jsonb").Select(c => new Colonne(c.Nom, c.Type, Valeurs.Pascal(c.Nom)))],
                enfants, AvecPieces.Contains(table));
        }
        foreach (var t in f.Tables.Values)
        {
            var liens = t.Colonnes.Select(c => (t.Nom, c.Nom)).Concat(t.Enfants.Where(e => e.Valeur != null).Select(e => (e.Table, e.Valeur!)));
            foreach (var (table, colonne) in liens.Where(x => x.Item2.EndsWith("_id")))
            {
                var racine = colonne[..^3];
                var cible = Cibles.GetValueOrDefault(racine, racine);
                if (f.Tables.ContainsKey(cible))
                    (f.renvois.TryGetValue(cible, out var l) ? l : f.renvois[cible] = []).Add((table, colonne));
            }
        }
        return f;
    }

    public TableFiche Table(string nom)
        => Tables.GetValueOrDefault(nom) ?? throw ErreurApi.Argument("Table inconnue : " + nom);

    public static NpgsqlCommand Commande(NpgsqlConnection c, string sql, params (string Nom, object? Valeur)[] p)
    {
        var cmd = new NpgsqlCommand(sql, c);
        foreach (var (nom, valeur) in p) cmd.Parameters.AddWithValue(nom, valeur ?? DBNull.Value);
        return cmd;
    }

    /// <summary>Les fiches de la table qui répondent à la condition (SQL écrit ici, valeurs en
    /// paramètres), avec leurs listes et leurs pièces.</summary>
    public async Task<List<JsonObject>> Lire(NpgsqlConnection c, string table, string condition, params (string, object?)[] p)
    {
        var t = Table(table);
        var parId = new Dictionary<int, JsonObject>();
        await using (var cmd = Commande(c, $"SELECT * FROM {t.Nom} WHERE {condition} ORDER BY id", p))
        await using (var r = await cmd.ExecuteReaderAsync())
            while (await r.ReadAsync())
            {
                var o = new JsonObject { ["Id"] = r.GetInt32(r.GetOrdinal("id")), ["Version"] = r.GetInt32(r.GetOrdinal("version")) };
                foreach (var col in t.Colonnes.Concat(t.Listes)) o[col.Propriete] = Valeurs.VersJson(r[col.Nom], col.Type);
                parId[(int)o["Id"]!] = o;
            }
        if (parId.Count == 0) return [];
        var ids = parId.Keys.ToArray();
        foreach (var e in t.Enfants)
        {
            foreach (var o in parId.Values) o[e.Propriete] = new JsonArray();
            var ordre = e.AvecRang ? ", rang" : e.Valeur != null ? ", " + e.Valeur : "";
            await using var cmd = Commande(c, $"SELECT * FROM {e.Table} WHERE {e.Parent} = ANY(@ids) ORDER BY {e.Parent}{ordre}", ("ids", ids));
            await using var r = await cmd.ExecuteReaderAsync();
            while (await r.ReadAsync())
            {
                JsonNode? element = e.Valeur != null ? Valeurs.VersJson(r[e.Valeur], "integer")
                    : new JsonObject(e.Colonnes.Select(col => KeyValuePair.Create(col.Propriete, Valeurs.VersJson(r[col.Nom], col.Type))));
                parId[(int)r[e.Parent]][e.Propriete]!.AsArray().Add(element);
            }
        }
        if (t.Pieces)
        {
            foreach (var o in parId.Values) o["PiecesJointes"] = new JsonArray();
            await using var cmd = Commande(c, "SELECT nom, designation, texte, proprietaire_id FROM piece " +
                "WHERE proprietaire_table = @t AND proprietaire_id = ANY(@ids) ORDER BY ajoute_le, nom", ("t", t.Nom), ("ids", ids));
            await using var r = await cmd.ExecuteReaderAsync();
            while (await r.ReadAsync())
                parId[r.GetInt32(3)]["PiecesJointes"]!.AsArray().Add(new JsonObject
                    { ["Nom"] = r.GetString(0), ["Designation"] = r.GetString(1), ["Texte"] = r.GetString(2) });
        }
        return [.. parId.Values];
    }

    /// <summary>La table, la fiche, son identifiant et sa version, d'une enveloppe de FichesJson.</summary>
    public (TableFiche Table, JsonObject Fiche, int Id, int Version) Ouvrir(JsonNode? enveloppe)
    {
        if (enveloppe is not JsonObject env) throw ErreurApi.Argument("Enveloppe de fiche attendue");
        var fiche = env.Objet("fiche");
        return (Table(env.Texte("table")), fiche, fiche.Entier("Id"), fiche.Entier("Version"));
    }

    /// <summary>Écrit la fiche : insertion pour la version 0, sinon mise à jour si la version rangée
    /// est celle-là ; autrement, conflit. Rend la nouvelle version et le numéro d'une affaire.</summary>
    public async Task<(int Version, string? Numero)> Ecrire(NpgsqlConnection c, int societeId, JsonNode? enveloppe)
    {
        var (t, fiche, id, version) = Ouvrir(enveloppe);
        if (t.Nom == "societe" && (id != societeId || version == 0)) throw ErreurApi.LectureSeule();
        var valeurs = new List<(Colonne Colonne, object Valeur)>();
        foreach (var (nom, n) in fiche)
            if (t.Colonnes.Concat(t.Listes).FirstOrDefault(x => x.Nom == Valeurs.Colonne(nom)) is { } col)
                valeurs.Add((col, Valeurs.VersBase(col.Nom == "lignes" ? SansPhotos(n) : n, col)));
        var societe = t.Nom != "societe";
        var retour = " RETURNING version" + (t.Nom == "affaire" ? ", numero" : "");
        string sql = version == 0
            ? $"INSERT INTO {t.Nom} (id{(societe ? ", societe_id" : "")}{string.Concat(valeurs.Select(v => ", " + v.Colonne.Nom))}) " +
              $"VALUES (@id{(societe ? ", @s" : "")}{string.Concat(valeurs.Select((_, i) => ", @p" + i))}) ON CONFLICT (id) DO NOTHING" + retour
            : $"UPDATE {t.Nom} SET {(valeurs.Count == 0 ? "version = version" : string.Join(", ", valeurs.Select((v, i) => $"{v.Colonne.Nom} = @p{i}")))} " +
              $"WHERE id = @id{(societe ? " AND societe_id = @s" : "")} AND version = @v" + retour;
        await using var cmd = Commande(c, sql, ("id", id), ("s", societeId), ("v", version));
        for (int i = 0; i < valeurs.Count; i++)
            cmd.Parameters.Add(new NpgsqlParameter("p" + i, Valeurs.TypeBase(valeurs[i].Colonne.Type)) { Value = valeurs[i].Valeur });
        (int Version, string? Numero) resultat;
        await using (var r = await cmd.ExecuteReaderAsync())
        {
            if (!await r.ReadAsync()) throw ErreurApi.Conflit(t.Nom, id);
            resultat = (r.GetInt32(0), t.Nom == "affaire" ? r.GetString(1) : null);
        }
        foreach (var e in t.Enfants.Where(e => fiche[e.Propriete] is JsonArray))
            await EcrireEnfants(c, e, societeId, id, fiche[e.Propriete]!.AsArray());
        if (t.Pieces && fiche["PiecesJointes"] is JsonArray pieces)
            foreach (var p in pieces.OfType<JsonObject>())
                await Commande(c, "UPDATE piece SET designation = @d, texte = coalesce(@x, texte) " +
                    "WHERE nom = @n AND proprietaire_table = @t AND proprietaire_id = @id",
                    ("d", p.TexteOuNull("Designation") ?? ""), ("x", p.TexteOuNull("Texte")), ("n", p.Texte("Nom")),
                    ("t", t.Nom), ("id", id)).ExecuteNonQueryAsync();
        // Les photos des lignes ne se remplacent que si ce poste les a lues : sinon ses listes
        // vides effaceraient celles qui sont rangées.
        if (t.Nom == "document" && (version == 0 || fiche["PhotosLues"]?.GetValue<bool>() == true))
        {
            await Commande(c, "DELETE FROM ligne_photo WHERE document_id = @id", ("id", id)).ExecuteNonQueryAsync();
            var lignes = fiche["Lignes"] as JsonArray ?? [];
            for (int rang = 0; rang < lignes.Count; rang++)
                foreach (var (photo, ordre) in (lignes[rang]?["Photos"] as JsonArray ?? []).Select((p, i) => (p, i)))
                    await Commande(c, "INSERT INTO ligne_photo (document_id, rang, ordre, contenu) VALUES (@id, @r, @o, @c)",
                        ("id", id), ("r", rang), ("o", ordre), ("c", Convert.FromBase64String(photo!.GetValue<string>()))).ExecuteNonQueryAsync();
        }
        return resultat;
    }

    static JsonNode? SansPhotos(JsonNode? lignes)
    {
        if (lignes?.DeepClone() is not JsonArray copie) return lignes;
        foreach (var l in copie.OfType<JsonObject>()) { l.Remove("Photos"); l.Remove("EmpreintePhotos"); }
        return copie;
    }

    async Task EcrireEnfants(NpgsqlConnection c, Enfant e, int societeId, int parent, JsonArray elements)
    {
        await Commande(c, $"DELETE FROM {e.Table} WHERE {e.Parent} = @p", ("p", parent)).ExecuteNonQueryAsync();
        for (int rang = 0; rang < elements.Count; rang++)
        {
            var valeurs = new List<(string Colonne, object Valeur, NpgsqlTypes.NpgsqlDbType Type)>
                { (e.Parent, parent, NpgsqlTypes.NpgsqlDbType.Integer) };
            if (e.AvecSociete) valeurs.Add(("societe_id", societeId, NpgsqlTypes.NpgsqlDbType.Integer));
            if (e.AvecRang) valeurs.Add(("rang", rang, NpgsqlTypes.NpgsqlDbType.Integer));
            if (e.Valeur != null) valeurs.Add((e.Valeur, elements[rang]!.GetValue<int>(), NpgsqlTypes.NpgsqlDbType.Integer));
            else if (elements[rang] is JsonObject o)
                foreach (var col in e.Colonnes.Where(col => o[col.Propriete] is not null))
                    // Un interlocuteur neuf sans identifiant prend le suivant de la séquence.
                    if (col.Nom != "id" || o[col.Propriete]!.GetValue<int>() != 0)
                        valeurs.Add((col.Nom, Valeurs.VersBase(o[col.Propriete], col), Valeurs.TypeBase(col.Type)));
            await using var cmd = new NpgsqlCommand($"INSERT INTO {e.Table} ({string.Join(", ", valeurs.Select(v => v.Colonne))}) " +
                $"VALUES ({string.Join(", ", valeurs.Select((_, i) => "@p" + i))})", c);
            for (int i = 0; i < valeurs.Count; i++)
                cmd.Parameters.Add(new NpgsqlParameter("p" + i, valeurs[i].Type) { Value = valeurs[i].Valeur });
            await cmd.ExecuteNonQueryAsync();
        }
    }

    /// <summary>Supprime la fiche à sa version, après ses suites ; rend sa table et son identifiant
    /// pour <see cref="VerifierRenvois"/>.</summary>
    public async Task<(string Table, int Id)> Supprimer(NpgsqlConnection c, int societeId, JsonNode? enveloppe)
    {
        var (t, _, id, version) = Ouvrir(enveloppe);
        if (t.Nom == "societe") throw ErreurApi.LectureSeule();
        foreach (var sql in Suites.GetValueOrDefault(t.Nom, []))
            await Commande(c, sql, ("id", id)).ExecuteNonQueryAsync();
        if (await Commande(c, $"DELETE FROM {t.Nom} WHERE id = @id AND societe_id = @s AND version = @v",
                ("id", id), ("s", societeId), ("v", version)).ExecuteNonQueryAsync() == 0)
            throw ErreurApi.Conflit(t.Nom, id);
        return (t.Nom, id);
    }

    /// <summary>Une fiche supprimée qu'une autre désigne encore : 23503, « utilisé ».</summary>
    public async Task VerifierRenvois(NpgsqlConnection c, IEnumerable<(string Table, int Id)> supprimees)
    {
        foreach (var (table, id) in supprimees)
            foreach (var (autre, colonne) in renvois.GetValueOrDefault(table, []))
                if ((bool)(await Commande(c, $"SELECT EXISTS (SELECT 1 FROM {autre} WHERE {colonne} = @id)", ("id", id)).ExecuteScalarAsync())!)
                    throw ErreurApi.Base("23503", $"{table} {id} est encore désigné par {autre}.{colonne}", autre, $"{autre}_{colonne}_fkey");
    }
}
