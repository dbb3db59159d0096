// Stand-in for the ERP server: what Programme.cs takes from the program, read here from the
// database until the program's Services compile. Deleted when Programme.cs enters the build.
using System.Text.Json.Nodes;

namespace ServeurErp;

public static class Programme
{
    /// Les colonnes de chaque table de fiches : celles de la base hors clés et listes.
    public static IEnumerable<(string Table, string[] Colonnes)> Colonnes(Dictionary<string, List<(string Nom, string Type)>> types)
        => types.Where(t => t.Value.Any(c => c.Nom == "version")).Select(t => (t.Key,
            t.Value.Where(c => c.Nom is not ("id" or "version" or "societe_id" or "client_id") && c.Type != "jsonb").Select(c => c.Nom).ToArray()));

    static readonly Dictionary<string, string> Sigles = new() { ["montant_ht"] = "MontantHT", ["montant_ttc"] = "MontantTTC" };

    public static string Propriete(string table, string colonne) => Sigles.GetValueOrDefault(colonne) ?? Valeurs.Pascal(colonne);

    public static void Routes(Action<string, Traitement, bool> route) { }
}
