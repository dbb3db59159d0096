// Stand-in for the ERP server: stockage/charger, charger-chantier, relire, nouvel-id, nouveaux-ids.
using System.Text.Json.Nodes;
using Npgsql;

namespace ServeurErp;

public static class Chargement
{
    /// Les 25 clés de DonneesSociete et leur table ; Soldes n'est pas une table de fiches.
    static readonly (string Cle, string Table)[] Listes =
    [
        ("Tiers", "tiers"), ("Documents", "document"), ("Reglements", "reglement"), ("Commandes", "commande"),
        ("Mouvements", "mouvement_bancaire"), ("Salaries", "salarie"), ("Bulletins", "bulletin"),
        ("Categories", "categorie"), ("Chantiers", "chantier"), ("Affaires", "affaire"), ("Notes", "note_suivi"),
        ("Responsables", "responsable"), ("Origines", "origine_contact"), ("Heures", "heures_chantier"),
        ("Unites", "unite"), ("Absences", "absence"), ("CorpsMetiers", "corps_metier"), ("DemandesPrix", "demande_prix"),
        ("Plannings", "planning"), ("Scenarios", "scenario"), ("ComptesCourants", "compte_courant"),
        ("Impots", "impot"), ("Budgets", "budget_chantier"),
    ];

    /// <summary>stockage/charger : la société entière ; pour un compte chantier, sa vue de chantier.</summary>
    public static async Task<JsonNode?> Charger(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var societe = a.Societe(corps.Entier("societeId"));
        if (a.Role == "chantier") return await VueChantier(a, c, f);
        var donnees = new JsonObject { ["Societe"] = (await f.Lire(c, "societe", "id = @s", ("s", societe))).Single() };
        foreach (var (cle, table) in Listes)
            donnees[cle] = new JsonArray([.. await f.Lire(c, table, "societe_id = @s", ("s", societe))]);
        donnees["Soldes"] = await Soldes(c, societe);
        return donnees;
    }

    static async Task<JsonArray> Soldes(NpgsqlConnection c, int societe)
    {
        var soldes = new JsonArray();
        await using var cmd = Fiches.Commande(c, "SELECT compte, date, solde FROM solde_bancaire WHERE societe_id = @s ORDER BY date, id", ("s", societe));
        await using var r = await cmd.ExecuteReaderAsync();
        while (await r.ReadAsync())
            soldes.Add(new JsonObject
                { ["Compte"] = r.GetString(0), ["Date"] = Valeurs.VersJson(r.GetDateTime(1), "date"), ["Solde"] = r.GetDecimal(2) });
        return soldes;
    }

    /// <summary>stockage/charger-chantier : ce que voit un ouvrier, les chantiers où il est planifié
    /// ou a pointé des heures, avec leurs documents, plannings, affaires et tiers, les unités, ses
    /// heures et les salariés de ces plannings.</summary>
    public static async Task<JsonNode?> VueChantier(Appel a, NpgsqlConnection c, Fiches f)
    {
        if (a.SalarieId is not int salarie) throw new ErreurApi(400, new() { ["erreur"] = "chantier_sans_salarie" });
        var societe = (int)(await Fiches.Commande(c, "SELECT societe_id FROM salarie WHERE id = @s", ("s", salarie)).ExecuteScalarAsync()
            ?? throw new ErreurApi(400, new() { ["erreur"] = "chantier_sans_salarie" }));
        a.Societe(societe);
        const string chantiers = "(SELECT chantier_id FROM planning WHERE salarie_id = @sal UNION SELECT chantier_id FROM heures_chantier WHERE salarie_id = @sal)";
        var conditions = new Dictionary<string, string>
        {
            ["Chantiers"] = "id IN " + chantiers,
            ["Documents"] = "chantier_id IN " + chantiers,
            ["Plannings"] = "chantier_id IN " + chantiers,
            ["Affaires"] = "chantier_id IN " + chantiers,
            ["Tiers"] = $"id IN (SELECT tiers_id FROM document WHERE chantier_id IN {chantiers} UNION SELECT tiers_id FROM affaire WHERE chantier_id IN {chantiers})",
            ["Salaries"] = $"id = @sal OR id IN (SELECT salarie_id FROM planning WHERE chantier_id IN {chantiers})",
            ["Heures"] = "salarie_id = @sal",
            ["Unites"] = "true",
        };
        var donnees = new JsonObject { ["Societe"] = (await f.Lire(c, "societe", "id = @s", ("s", societe))).Single(), ["Soldes"] = new JsonArray() };
        foreach (var (cle, table) in Listes)
            donnees[cle] = conditions.TryGetValue(cle, out var condition)
                ? new JsonArray([.. await f.Lire(c, table, $"societe_id = @s AND ({condition})", ("s", societe), ("sal", salarie))])
                : new JsonArray();
        return donnees;
    }

    /// <summary>stockage/relire : l'enveloppe de la fiche rangée, ou rien si elle n'est plus.</summary>
    public static async Task<JsonNode?> Relire(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var table = f.Table(corps.Texte("table")).Nom;
        var fiche = (await f.Lire(c, table, "id = @id", ("id", corps.Entier("id")))).SingleOrDefault();
        if (fiche is null) return null;
        a.Societe(table == "societe" ? (int)fiche["Id"]! : await SocieteDe(c, table, (int)fiche["Id"]!));
        return new JsonObject { ["table"] = table, ["fiche"] = fiche };
    }

    public static async Task<int> SocieteDe(NpgsqlConnection c, string table, int id)
        => (int)(await Fiches.Commande(c, $"SELECT societe_id FROM {table} WHERE id = @id", ("id", id)).ExecuteScalarAsync())!;

    /// <summary>stockage/nouvel-id et nouveaux-ids : la séquence de la table, commune à toutes les sociétés.</summary>
    public static async Task<JsonNode?> NouvelId(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
        => (await Ids(c, f, corps.Texte("table"), 1))[0];

    public static async Task<JsonNode?> NouveauxIds(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
        => new JsonArray([.. (await Ids(c, f, corps.Texte("table"), corps.Entier("nombre"))).Select(i => JsonValue.Create(i))]);

    static async Task<List<int>> Ids(NpgsqlConnection c, Fiches f, string table, int nombre)
    {
        if (table != "interlocuteur") f.Table(table);
        var ids = new List<int>();
        await using var cmd = Fiches.Commande(c, "SELECT nextval(pg_get_serial_sequence(@t, 'id'))::integer FROM generate_series(1, @n)",
            ("t", table), ("n", nombre));
        await using var r = await cmd.ExecuteReaderAsync();
        while (await r.ReadAsync()) ids.Add(r.GetInt32(0));
        return ids;
    }
}
