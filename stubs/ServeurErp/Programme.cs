// Stand-in for the ERP server: what it takes from the program's Services — Stockage.Colonnes and
// the models' property names, LecturePdf for lecture/pdf, DocumentPdf for pdf/document. ServeurErp.csproj leaves this file out
// until those compile; Provisoire.cs stands in meanwhile.
using System.Text.Json;
using System.Text.Json.Nodes;
using DalsaLix.Services;
using Npgsql;

namespace ServeurErp;

public static class Programme
{
    public static IEnumerable<(string Table, string[] Colonnes)> Colonnes(Dictionary<string, List<(string Nom, string Type)>> _)
        => Stockage.Colonnes.Select(t => (t.Key, t.Value));

    /// La propriété du modèle de la table que range la colonne (MontantHT pour montant_ht).
    public static string Propriete(string table, string colonne)
        => Stockage.TypeDeTable(table).GetProperties().First(p => Valeurs.Colonne(p.Name) == colonne).Name;

    public static void Routes(Action<string, Traitement, bool> route)
    {
        route("lecture/pdf", LirePdf, false);
        route("pdf/document", Document, false);
    }

    /// <summary>pdf/document : le rendu du programme (DocumentPdf.Rendre) du contenu reçu ; le PDF
    /// et si le logo a dû être ignoré.</summary>
    static Task<JsonNode?> Document(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var (pdf, logoIgnore) = DocumentPdf.Rendre(corps.Deserialize<ContenuPdf>(FichesJson.Options)!);
        return Task.FromResult(JsonSerializer.SerializeToNode(new DocumentPdf.Fabrique(pdf, logoIgnore), FichesJson.Options));
    }

    /// <summary>lecture/pdf : la lecture locale du programme (LecturePdf.LireIci, l'OCR pour un PDF
    /// image) ; un bulletin de salaire rend {"code":"bulletin"}, un PDF illisible {"code":"illisible"}.</summary>
    static async Task<JsonNode?> LirePdf(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var chemin = Path.Combine(Path.GetTempPath(), $"ServeurErp-{Guid.NewGuid():N}.pdf");
        await File.WriteAllBytesAsync(chemin, corps.Octets("pdfBase64"));
        try
        {
            var societe = corps["societe"]?.Deserialize<IdentiteSociete>(FichesJson.Options);
            return JsonSerializer.SerializeToNode(await LecturePdf.LireIci(chemin, societe), FichesJson.Options);
        }
        catch (BulletinException) { throw ErreurApi.Code("bulletin"); }
        catch (InvalidOperationException e) { throw ErreurApi.Code("illisible", e.Message); }
        finally { File.Delete(chemin); }
    }
}
