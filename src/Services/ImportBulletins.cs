using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// Import en masse de PDF de bulletins de paie : chacun des documents est lu sur la
/// machine, et l'import est enregistré d'un seul tenant, de sorte qu'il aboutit en
/// entier ou pas du tout.
/// </summary>
public static class ImportBulletins
{
    /// <summary>Ce qu'une importation a fait d'un fichier.</summary>
    public record Resultat(string Fichier, BulletinSalaire? Bulletin, string? Probleme,
        bool NouveauSalarie);

    /// <summary>
    /// <param name="chemins">Les fichiers à importer.</param>
    /// <param name="progression">Appelé, à mesure, avec le nombre traité et le fichier.</param>
    /// </summary>
    public static async Task<List<Resultat>?> Importer(IReadOnlyList<string> chemins,
        Action<int, string>? progression = null)
    {
        var resultats = new List<Resultat>();
        var crees = new List<object>();
        foreach (var chemin in chemins)
        {
            var fichier = Path.GetFileName(chemin);
            progression?.Invoke(resultats.Count, fichier);

            DonneesBulletin donnees;
            try { donnees = await LecturePdfLocale.LireBulletin(chemin); }
            catch (Exception ex)
            {
                resultats.Add(new(fichier, null, Langues.F(T.Pdf_LectureImpossible, ex.Message), false));
                continue;
            }

            var nombre = Donnees.Salaries.Count;
            var salarie = Donnees.TrouverOuCreerSalarie(donnees, false);
            if (salarie is null)
                resultats.Add(new(fichier, null, Langues.F(T.Pdf_SalarieNonTrouve, donnees.Salarie), false));
            else
            {
                var b = donnees.Periode is { } p
                    ? Donnees.Bulletins.FirstOrDefault(x => x.SalarieId == salarie.Id
                        && x.Periode == p && x.PagaExtra == donnees.PagaExtra) : null;
                if (b is not null)
                    resultats.Add(new(fichier, b, Langues.F(T.Pdf_DejaBulletin,
                        salarie, b.LibellePeriode), false));
                else
                {
                    b = Donnees.NouveauBulletin(salarie.Id);
                    crees.Add(b);
                    var nom = Donnees.AttacherPdf(b, chemin).Nom;
                    resultats.Add(new(fichier, b, Appliquer(b, donnees, nom),
                        Donnees.Salaries.Count > nombre));
                }
            }
        }
        progression?.Invoke(resultats.Count, "");

        if (!Donnees.EnregistrerOuAnnuler(crees.ToArray()))
            return null;
        Donnees.Signaler();
        return resultats;
    }

    /// <summary>Le compte rendu d'un import : une ligne par fichier, avec le bulletin (salarié et
    /// période) et ce qui reste à vérifier, ou ce qui a empêché l'import.</summary>
    public static string Bilan(List<Resultat> resultats) => string.Join("\n", resultats.Select(r =>
        $"  • {r.Fichier} : " + string.Join(" — ", new[]
        {
            r.Bulletin is { } b ? $"{b.NomSalarie} {b.LibellePeriode}".Trim() : "",
            r.Probleme ?? "",
        }.Where(x => x != ""))));

    /// <summary>
    /// Pré-remplit un bulletin à partir du PDF de sa pièce jointe. Renvoie un incident
    /// — PDF illisible, ou doute sur une valeur — ou une chaîne vide si tout a été relu.
    /// </summary>
    public static async Task<string?> Remplir(BulletinSalaire b, string nom)
    {
        try
        {
            var donnees = await LecturePdfLocale.LireBulletin(Donnees.FichierPieceJointe(nom));

            if (Donnees.Salarie(b.SalarieId) is null)
            {
                var s = Donnees.TrouverOuCreerSalarie(donnees, true);
                if (s is not null) b.SalarieId = s.Id;
            }
            return Appliquer(b, donnees, nom);
        }
        catch (Exception ex)
        {
            b.Notes = ImportPdf.Noter(b.Notes, nom, new[] { $"lecture impossible : {ex.Message}" });
            return Langues.F(T.Pdf_LectureImpossible, ex.Message);
        }
    }

    /// <summary>
    /// Remplit les champs du bulletin à partir d'un PDF lu, et consigne dans les
    /// notes le nom du fichier et tout ce qui n'a pas été reconnu.
    /// </summary>
    static string Appliquer(BulletinSalaire b, DonneesBulletin d, string nom)
    {
        if (d.Periode is { } p) b.Periode = p;
        b.PagaExtra = d.PagaExtra;
        if (d.Brut != 0) b.Brut = d.Brut;
        if (d.Net != 0) b.NetAPayer = d.Net;
        if (d.Irpf != 0) b.RetenueIrpf = d.Irpf;
        // Les cotisations salariales sont le total des retenues du document, IRPF ôté.
        if (d.TotalRetenues != 0)
            b.CotisationsSalariales = d.TotalRetenues - d.Irpf;
        if (d.Patronales != 0) b.CotisationsPatronales = d.Patronales;

        var problemes = Donnees.Salarie(b.SalarieId) is { } sal
            ? LecturePdfLocale.ProblemesBulletin(d, sal)
            : new List<string>();
        b.Notes = ImportPdf.Noter(b.Notes, nom, problemes);
        return string.Join(", ", problemes);
    }
}
