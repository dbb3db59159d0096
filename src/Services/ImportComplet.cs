using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace DalsaLix.Services;

/// <summary>Pilote l'import global depuis la racine : les dossiers « Exercice AAAA » ne servent que de regroupement
/// et sont ignorés, comme les dossiers sans fichier.</summary>
public static partial class ImportComplet
{
    /// <summary>
    /// Number of expense files handed to ImportPdf.Importer in one call.
    /// </summary>
    private const int Paquet = 50;
    private static readonly string[] ExtensionsReleve = [".txt", ".665", ".n43", ".q43"];

    // Les PDF, les relevés texte (quand ils sont permis) et les photos.
    private static List<string> Fichiers(string dossier)
        => Directory.GetFiles(dossier)
            .Where(f =>
            {
                string ext = Path.GetExtension(f).ToLowerInvariant();
                return ext == ".pdf" || (ImportReleves.TexteAutorise && ExtensionsReleve.Contains(ext))
                                     || ImportPdf.ExtensionsImage.Contains(ext);
            })
            .Order().ToList();

    /// <summary>Les dossiers prêts à importer, du haut vers le bas, avec le nombre de fichiers de chacun.</summary>
    public static List<Dossier> Dossiers(string racine)
        => Directory.GetDirectories(racine, "*", SearchOption.AllDirectories).Order()
            .Prepend(racine)
            .Where(d => !ReExercice().IsMatch(Path.GetFileName(d)))   // le dossier d'un exercice n'est que du tri
            .Select(d => new Dossier(d, d == racine ? Path.GetFileName(racine) : Path.GetRelativePath(racine, d),
                                     Fichiers(d).Count))
            .Where(d => d.Fichiers > 0)
            .ToList();                                                // sans fichier, pas la peine de le lister

    public static bool EstReleve(string chemin)   // le format du premier enregistrement
    {
        // A file that cannot be opened or parsed is treated as a non-statement, so one bad file
        // does not stop the sort.
        try
        {
            // PDF statements are recognised from their text rows; any other file is judged only by
            // its first line, read as Latin-1.
            if (Path.GetExtension(chemin).Equals(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                var lignes = LecturePdfLocale.Rangees(chemin).Select(r => r.Texte).ToList();
                return ReleveCaixaPdf.Reconnait(lignes) || ReleveCartePdf.Reconnait(lignes);
            }
            string premiere = File.ReadLines(chemin, Encoding.Latin1).FirstOrDefault() ?? "";
            // A text file is never a statement while text statements are turned off, whatever its
            // first line holds.
            return ImportReleves.TexteAutorise
                && (premiere.StartsWith("11") || ReleveCarte.Reconnait(premiere));
        }
        catch { return false; }
    }

    /// <summary>Lance le tout. Renvoie le rapport complet (affiché ensuite).</summary>
    public static async Task<string> Executer(IReadOnlyList<string> dossiers, Action<int, int, string>? progression = null)
    {
        // Each file is read once even when a folder and one of its subfolders are both ticked,
        // since Fichiers returns full paths and duplicates collapse here.
        var fichiers = dossiers.SelectMany(Fichiers).Distinct().ToList();
        var bilan = new StringBuilder(Langues.F(T.Tout_Debut, DateTime.Now.ToString("g"), fichiers.Count,
            string.Join(", ", dossiers.Select(Path.GetFileName))) + "\n");

        // Les fichiers déjà importés (nom en base).
        var enBase = ImportPdf.NomsEnBase();
        // A photo is matched by the name of the PDF written beside it, so a photo whose PDF is
        // already stored counts as imported too.
        var connus = fichiers.Where(f => enBase.Contains(Path.GetFileName(
            ImportPdf.EstImageFichier(f) ? Path.ChangeExtension(f, ".pdf") : f))).ToList();
        fichiers = fichiers.Except(connus).ToList();   // les déjà importés ne repassent pas

        var releves = new List<string>();
        // Sorting runs one file at a time on the thread pool, so progress can be reported per file
        // without blocking the interface.
        for (int i = 0; i < fichiers.Count; i++)
        {
            progression?.Invoke(i, fichiers.Count, Langues.F(T.Tout_Tri, Path.GetFileName(fichiers[i])));
            string f = fichiers[i];
            if (await Task.Run(() => EstReleve(f))) releves.Add(f);
        }
        // Pas du relevé : ce qu'un outil formaté produit (PDF) ou une photo — on garde les deux.
        var depenses = fichiers.Except(releves)
            .Where(f => Path.GetExtension(f).Equals(".pdf", StringComparison.OrdinalIgnoreCase) || ImportPdf.EstImageFichier(f))
            .Select(ImportPdf.EnPdf).ToList();   // les photos passent par le PDF qu'on écrit à côté

        progression?.Invoke(0, 1, T.Tout_Releves);
        bilan.Append("\n" + Langues.F(T.Tout_TitreReleves, releves.Count) + "\n");
        foreach (string? rapport in Fenetres.ImporterReleves(releves))
            bilan.Append(rapport!.Replace(T.Fen_CarteFin.Trim(), "").TrimEnd() + "\n\n");

        // Statements are already stored at this point, so the display is refreshed before the
        // longer expense import.
        Donnees.Signaler();   // le travail déjà fait s'affiche, même si la suite tourne mal
        var resultats = new List<ImportPdf.Resultat>();
        var bulletins = new List<string>();
        int refuses = 0;
        // Expenses go in batches of Paquet files; a batch that returns null is counted as refused
        // and the following batches still run.
        foreach (var paquet in depenses.Chunk(Paquet))
        {
            // Files already handled, including those diverted to payslips, offset the progress so
            // the bar keeps rising across batches.
            int deja = resultats.Count + bulletins.Count;
            var partie = await ImportPdf.Importer(paquet, DalsaLix.Models.TypeDocument.Facture, DalsaLix.Models.Sens.Fournisseur,
                                                    (fait, fichier) => progression?.Invoke(deja + fait, depenses.Count,
                                                        fichier == "" ? T.Prog_Enregistrement : Langues.F(T.Prog_Lecture, fichier)), bulletins);
            if (partie == null) refuses += paquet.Length;
            else resultats.AddRange(partie);
        }
        bilan.Append("\n" + Langues.F(T.Tout_TitreDepenses, depenses.Count) + "\n");
        // Duplicates found by name during the import are added to those skipped before sorting,
        // giving one total.
        var dejaEnBase = connus.Count + resultats.Count(x => x.Probleme == T.Pdf_DejaNom);
        if (dejaEnBase > 0) bilan.Append(Langues.F(T.Pdf_DejaNomCompte, dejaEnBase).TrimStart('\n') + "\n");
        // Results already known by content are left out of the per-section counts; the rest are
        // grouped by the kind of record they produced.
        foreach (var (section, n) in resultats.Where(x => x.Fiche != null && !x.Probleme.StartsWith(T.Pdf_DejaPref))
                                              .GroupBy(x => x.Fiche is DalsaLix.Models.Impot t ? (t.Organisme == "Banque" ? T.Menu_Frais : T.Menu_Impots)
                                                          : x.Fiche is DalsaLix.Models.LigneCompteCourant ? T.Menu_CompteCourant : T.Type_Facture)
                                              .Select(g => (g.Key, g.Count())))
            bilan.Append($"  {section} : {n}\n");
        if (refuses > 0) bilan.Append(Langues.F(T.Tout_PaquetRefuse, refuses) + "\n");
        // Duplicates by name were already summed above, so only the other problems are listed file
        // by file.
        foreach (var x in resultats.Where(x => x.Probleme != "" && x.Probleme != T.Pdf_DejaNom)) bilan.Append($"  • {x.Fichier} : {x.Probleme}\n");

        // Payslips are only those that the expense import set aside in bulletins.
        if (bulletins.Count > 0)
        {
            var rb = await ImportBulletins.Importer(bulletins, (fait, fichier) => progression?.Invoke(fait, bulletins.Count,
                fichier == "" ? T.Prog_Enregistrement : Langues.F(T.Prog_Lecture, fichier)));
            bilan.Append("\n" + Langues.F(T.Tout_TitreBulletins, bulletins.Count) + "\n" + (rb == null ? T.Fen_EnregistrementImpossible : ImportBulletins.Bilan(rb)) + "\n");
        }

        // Pour finir, le rapprochement avec la banque.
        progression?.Invoke(0, 1, T.Tout_Rapprochement);
        var compteRendu = new List<string>();
        await new DalsaLix.ViewModels.BanqueViewModel().Rapprocher(compteRendu);
        bilan.Append("\n" + T.Tout_TitreRapprochement + "\n" + string.Join("\n", compteRendu) + "\n");
        Donnees.Signaler();
        return bilan.ToString();
    }

    /// <summary>Un dossier prêt à importer et le nombre de fichiers qu'il contient.</summary>
    public record Dossier(string Chemin, string Nom, int Fichiers);

    /// <summary>
    /// Matches a folder named exactly like "Exercice 2023", in any case; such folders are only for
    /// grouping.
    /// </summary>
    [GeneratedRegex(@"^Exercice \d{4}$", RegexOptions.IgnoreCase)] private static partial Regex ReExercice();
}
