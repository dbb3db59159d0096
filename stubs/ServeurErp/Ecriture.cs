// Stand-in for the ERP server: stockage/enregistrer, supprimer, valider-facture and the Gestor marks.
using System.Text.Json.Nodes;
using DalsaLix.Models;
using Npgsql;

namespace ServeurErp;

public static class Ecriture
{
    /// <summary>stockage/enregistrer : fiches, parents neufs, pièces en attente et suppressions, d'une
    /// seule transaction. Rend une version et un numéro (d'affaire) par fiche, dans l'ordre d'envoi.</summary>
    public static async Task<JsonNode?> Enregistrer(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var societe = a.Societe(corps.Entier("societeId"));
        var envoyees = corps.Liste("fiches").Concat(corps.Liste("parentsNeufs")).ToList();
        await using var tx = await c.BeginTransactionAsync();
        // Les pièces d'abord : l'écriture de leur propriétaire y reporte désignation et texte.
        foreach (var p in corps.Liste("pieces").OfType<JsonObject>())
        {
            var i = p.Entier("Proprio");
            if (i < 0 || i >= envoyees.Count) throw ErreurApi.Argument("Proprio hors des fiches envoyées");
            var (t, _, id, _) = f.Ouvrir(envoyees[i]);
            await Pieces.Ranger(c, societe, t.Nom, id, p.Texte("Nom"), p.TexteOuNull("Designation") ?? "", p.Octets("Contenu"));
        }
        var versions = new JsonArray();
        var numeros = new JsonArray();
        foreach (var env in envoyees)
        {
            var (version, numero) = await f.Ecrire(c, societe, env);
            versions.Add(version);
            numeros.Add(numero);
        }
        var supprimees = new List<(string, int)>();
        foreach (var env in corps.Liste("aSupprimer")) supprimees.Add(await f.Supprimer(c, societe, env));
        await f.VerifierRenvois(c, supprimees);
        await tx.CommitAsync();
        return new JsonObject { ["versions"] = versions, ["numeros"] = numeros };
    }

    /// <summary>stockage/supprimer : une fiche, à sa version, avec ses suites.</summary>
    public static async Task<JsonNode?> Supprimer(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var societe = a.Societe(corps.Entier("societeId"));
        await using var tx = await c.BeginTransactionAsync();
        await f.VerifierRenvois(c, [await f.Supprimer(c, societe, corps["fiche"])]);
        await tx.CommitAsync();
        return null;
    }

    /// <summary>stockage/valider-facture : le numéro pris au masque et au compteur de la société (ligne
    /// verrouillée), en sautant ceux des factures clients déjà numérotées ; puis la facture et ses
    /// parents neufs rangés, et le compteur avancé.</summary>
    public static async Task<JsonNode?> ValiderFacture(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var societe = a.Societe(corps.Entier("societeId"));
        var (t, fiche, id, _) = f.Ouvrir(corps["fiche"]);
        if (t.Nom != "document") throw ErreurApi.Argument("Seul un document se valide");
        await using var tx = await c.BeginTransactionAsync();
        string masque;
        int n;
        await using (var cmd = Fiches.Commande(c, "SELECT masque_facture, compteur_facture FROM societe WHERE id = @s FOR UPDATE", ("s", societe)))
        await using (var r = await cmd.ExecuteReaderAsync())
        {
            await r.ReadAsync();
            masque = r.GetString(0);
            n = Math.Max(1, r.GetInt32(1));
        }
        string numero;
        while (await Fiches.Commande(c, "SELECT EXISTS (SELECT 1 FROM document WHERE societe_id = @s AND type = 'Facture' " +
                   "AND sens = 'Client' AND numero = @n AND id <> @id)",
                   ("s", societe), ("n", numero = Societe.Numeroter(masque, DateTime.Today.Year, n)), ("id", id)).ExecuteScalarAsync() is true)
            n++;
        fiche["Numero"] = numero;
        var versions = new JsonArray();
        versions.Add((await f.Ecrire(c, societe, corps["fiche"])).Version);
        foreach (var env in corps.Liste("parentsNeufs")) versions.Add((await f.Ecrire(c, societe, env)).Version);
        var versionSociete = (int)(await Fiches.Commande(c, "UPDATE societe SET compteur_facture = @n WHERE id = @s RETURNING version",
            ("n", n + 1), ("s", societe)).ExecuteScalarAsync())!;
        await tx.CommitAsync();
        return new JsonObject { ["numero"] = numero, ["suivant"] = n + 1, ["versionSociete"] = versionSociete, ["versions"] = versions };
    }

    /// Les fiches qui portent un numéro Gestor, et ce que l'effacement y remet.
    static readonly (string Table, string Effacer, string Marquee)[] Gestor =
    [
        ("document", "numero_gestor = NULL, autres_numeros_gestor = NULL, export_gestor = false",
            "numero_gestor IS NOT NULL OR autres_numeros_gestor IS NOT NULL OR export_gestor"),
        ("bulletin", "numero_gestor = '', export_gestor = false", "numero_gestor <> '' OR export_gestor"),
        ("compte_courant", "numero_gestor = '', export_gestor = false", "numero_gestor <> '' OR export_gestor"),
        ("impot", "numero_gestor = '', export_gestor = false", "numero_gestor <> '' OR export_gestor"),
        ("mouvement_bancaire", "reference_gestor = ''", "reference_gestor <> ''"),
    ];

    /// <summary>stockage/marquer-export-gestor : chaque pièce marquée exportée, avec son numéro ; rend
    /// les versions par table et identifiant.</summary>
    public static async Task<JsonNode?> MarquerExportGestor(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var societe = a.Societe(corps.Entier("societeId"));
        var rendu = new JsonObject();
        await using var tx = await c.BeginTransactionAsync();
        foreach (var p in corps.Liste("pieces").OfType<JsonObject>())
        {
            var (t, _, id, version) = f.Ouvrir(p["fiche"]);
            if (!Gestor.Any(g => g.Table == t.Nom && g.Table != "mouvement_bancaire")) throw ErreurApi.Argument("Pas de numéro Gestor : " + t.Nom);
            var v = await Fiches.Commande(c, $"UPDATE {t.Nom} SET export_gestor = true, numero_gestor = coalesce(@n, numero_gestor) " +
                "WHERE id = @id AND societe_id = @s AND version = @v RETURNING version",
                ("n", p.TexteOuNull("numero")), ("id", id), ("s", societe), ("v", version)).ExecuteScalarAsync()
                ?? throw ErreurApi.Conflit(t.Nom, id);
            ((rendu[t.Nom] ??= new JsonObject()).AsObject())[id.ToString()] = (int)v;
        }
        await tx.CommitAsync();
        return rendu;
    }

    /// <summary>stockage/effacer-numeros-gestor : tous les numéros Gestor de la société effacés ; rend
    /// les versions des fiches touchées.</summary>
    public static async Task<JsonNode?> EffacerNumerosGestor(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var societe = a.Societe(corps.Entier("societeId"));
        var rendu = new JsonObject();
        await using var tx = await c.BeginTransactionAsync();
        foreach (var (table, effacer, marquee) in Gestor)
        {
            var versions = new JsonObject();
            await using (var cmd = Fiches.Commande(c, $"UPDATE {table} SET {effacer} WHERE societe_id = @s AND ({marquee}) RETURNING id, version", ("s", societe)))
            await using (var r = await cmd.ExecuteReaderAsync())
                while (await r.ReadAsync()) versions[r.GetInt32(0).ToString()] = r.GetInt32(1);
            rendu[table] = versions;
        }
        await tx.CommitAsync();
        return rendu;
    }

    /// <summary>stockage/noter-organismes : les tiers TGSS et HACIENDA de la société ; rend sa version.</summary>
    public static async Task<JsonNode?> NoterOrganismes(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var (_, fiche, id, version) = f.Ouvrir(corps["societe"]);
        a.Societe(id);
        return (int)(await Fiches.Commande(c, "UPDATE societe SET tiers_tgss_id = @t, tiers_hacienda_id = @h WHERE id = @id AND version = @v RETURNING version",
            ("t", fiche["TiersTgssId"]?.GetValue<int>()), ("h", fiche["TiersHaciendaId"]?.GetValue<int>()), ("id", id), ("v", version))
            .ExecuteScalarAsync() ?? throw ErreurApi.Conflit("societe", id));
    }
}
