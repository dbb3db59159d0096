/*
 * Renders each PDF the program produces (leave sheets, employee sheets, the cash-flow sheet, a
 * customer invoice) and reads it back with PdfPig to find expected strings. Pages and Sans strip
 * all whitespace from both sides of each comparison, so spacing and digit grouping never decide a
 * match. Charger loads one fixed company into the shared in-memory data before each render, which
 * is why the class sits in the Donnees collection. The last test draws text into a bitmap with
 * SkiaSharp, wraps it in a PDF and checks the OCR result.
 */
using System.Text.RegularExpressions;
using DalsaLix.Models;
using DalsaLix.Services;
using SkiaSharp;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Writer;

namespace DalsaLix.Tests;

/// <summary>Les fiches PDF (congés, salarié, trésorerie), le devis ou la facture, et l'OCR d'un scan,
/// relus avec PdfPig.</summary>
[Collection("Donnees")]
public class PdfTests
{
    /// <summary>Le texte de chaque page, sans aucun blanc (les espaces de milliers varient).</summary>
    private static List<string> Pages(byte[] pdf)
    {
        using var doc = PdfDocument.Open(pdf);
        // Letters are joined in PdfPig's order with no word spacing, then whitespace is dropped,
        // so "Solde 20" is matched as Solde20.
        return [.. doc.GetPages().Select(p => Sans(string.Concat(p.Letters.Select(l => l.Value))))];
    }

    /// <summary>
    /// In .NET, \s also covers Unicode space separators such as the non-breaking ones, so "2
    /// 150,00" matches however its group space is encoded.
    /// </summary>
    private static string Sans(string texte) => Regex.Replace(texte, @"\s", "");

    private static void Contient(string page, params string[] attendus)
    {
        // Expected strings are stripped the same way, so callers may write them with ordinary
        // spaces.
        foreach (var a in attendus) Assert.Contains(Sans(a), page);
    }

    /// <summary>La société en mémoire, comme après sa lecture sur le serveur.</summary>
    private static void Charger(List<Tiers>? tiers = null, List<Salarie>? salaries = null,
        List<BulletinSalaire>? bulletins = null, List<Reglement>? reglements = null, List<Absence>? absences = null) =>
        DonneesDeTest.Charger(
            new Societe { Id = 1, Nom = "Obras Dalsa S.L.", NumeroFiscal = "B87654321", Ville = "Girona", Iban = "ES12 3456" },
            tiers, reglements: reglements, salaries: salaries, bulletins: bulletins, absences: absences);

    [Fact]
    public void FicheDeCongesLongueSurDeuxPages()
    {
        var s = new Salarie { Id = 7, Nom = "Lucia Ortega", Langue = "fr", NumeroFiscal = "X1234567L",
                              DateEntree = new DateTime(2025, 1, 1), JoursVacancesAn = 30 };
        // 40 absences d'un jour : une sur quatre de congés (10 jours pris), les autres des permisos.
        Charger(salaries: [s], absences: [.. Enumerable.Range(0, 40).Select(i => new Absence
        {
            Id = i + 1, SalarieId = 7, Du = new DateTime(2025, 3, 1).AddDays(i), Au = new DateTime(2025, 3, 1).AddDays(i),
            Type = i % 4 == 0 ? TypeAbsence.Vacances : TypeAbsence.Permiso, Notes = $"Motif{i}",
        })]);

        // CongesPdf.De builds the 2025 content as seen on the given date, and FichePdf.Generer
        // renders it.
        var pages = Pages(FichePdf.Generer(CongesPdf.De(s, 2025, new DateTime(2026, 2, 1))).Pdf);

        // Forty one-day rows overflow a single page.
        Assert.Equal(2, pages.Count);
        Contient(pages[0], "Demandes de congés", "Obras Dalsa S.L.", "Lucia Ortega", "X1234567L", "01/03/2025", "Motif0", "Page 1 / 2");
        // For i from 0 to 39, i % 4 == 0 picks ten leave days. With entry on 1 January and 30 days
        // a year, the last page shows Pris-10 and Solde20.
        Contient(pages[1], "Motif39", "Pris-10", "Solde20", "Page 2 / 2");
    }

    [Fact]
    public void FicheDuSalarie()
    {
        var s = new Salarie { Id = 3, Nom = "Marco Bianchi", Langue = "fr", Poste = "Encofrador",
                              DateEntree = new DateTime(2024, 1, 1), Notes = "Carnet C en règle" };
        BulletinSalaire Bulletin(int id, int mois) => new() { Id = id, SalarieId = 3, Periode = new DateTime(2025, mois, 1),
            Brut = 2150m, CotisationsSalariales = 137.60m, RetenueIrpf = 300.05m, NetAPayer = 1712.35m, CotisationsPatronales = 690.15m };
        // Mai est payé, juin reste dû.
        Charger(salaries: [s], bulletins: [Bulletin(1, 5), Bulletin(2, 6)], reglements:
            [new Reglement { Id = 9, SalarieId = 3, BulletinId = 1, Montant = 1712.35m, Date = new DateTime(2025, 6, 2), Reference = "VIR-0425" }]);

        var pages = Pages(FichePdf.Generer(SalariePdf.De(s, 2025, new DateTime(2025, 7, 1))).Pdf);

        // Only May has a payment, so the remaining amount is June's net of 1 712,35. The sheet
        // also lists employer contributions and the payment reference.
        Contient(Assert.Single(pages), "Fiche du salarié", "Marco Bianchi", "Encofrador", "05/2025", "06/2025",
            "2 150,00 €", "690,15 €", "02/06/2025", "VIR-0425", "Reste à payer1 712,35 €", "Carnet C en règle");
    }

    [Fact]
    public void FicheDeTresorerieEnPaysage()
    {
        var jour = DateTime.Today;
        var facture = new Document { Id = 5, Type = TypeDocument.Facture, Sens = Sens.Client, Statut = "Émise", Numero = "F2025-0042",
            Date = jour, Echeance = jour.AddDays(20), Lignes = [new Ligne { Quantite = 1, PrixUnitaire = 4321m, TauxTva = 0 }] };
        Charger();
        var tableau = Tresorerie.Calculer(new Tresorerie.Sources([facture], [], [], [], [], [], [],
            [new SoldeBancaire("A", jour, 12345.67m)], []), jour, null, true);

        using var doc = PdfDocument.Open(FichePdf.Generer(TresoreriePdf.De(tableau, ["Embauche"], "fr")).Pdf);
        var page = doc.GetPage(1);
        // A width greater than the height means the page is landscape.
        Assert.True(page.Width > page.Height);
        // The forecast total 16 667 is the bank balance plus the invoice: 12 345,67 + 4 321 = 16
        // 666,67, shown rounded.
        Contient(Sans(string.Concat(page.Letters.Select(l => l.Value))), "Trésorerie prévisionnelle", "Obras Dalsa S.L.",
            "12 345,67 €", "Embauche", "4 321", "16 667");
    }

    [Fact]
    public void FactureAvecSesLignesEtSesTotaux()
    {
        var client = new Tiers { Id = 4, Nom = "Jardins Moreau", Langue = "fr" };
        var d = new Document { Id = 8, Type = TypeDocument.Facture, Sens = Sens.Client, TiersId = 4, Numero = "F2025-0107",
            Date = new DateTime(2025, 9, 12), Lignes =
            [
                new Ligne { Designation = "Carrelage grès cérame", Quantite = 12.5m, PrixUnitaire = 48m, TauxTva = 10 },
                new Ligne { Designation = "Pose et joints", Quantite = 1, PrixUnitaire = 350m, TauxTva = 21 },
            ] };
        Charger(tiers: [client]);

        // Rendre returns the bytes and a flag saying whether a logo was ignored; here the flag is
        // asserted false.
        var (pdf, logoIgnore) = DocumentPdf.Rendre(ContenuPdf.De(d, 500m));

        Assert.False(logoIgnore);
        // The totals work out as follows. 12,5 × 48 = 600 at 10 % gives 60, and 350 at 21 % gives
        // 73,50. That makes 950 HT and 1 083,50 TTC, and the 500 already paid leaves 583,50.
        Contient(Assert.Single(Pages(pdf)), "FACTURE F2025-0107", "Jardins Moreau", "Obras Dalsa S.L.", "12/09/2025",
            "Carrelage grès cérame", "12,5", "48,00 €", "600,00 €", "Pose et joints", "350,00 €",
            "Total HT950,00 €", "60,00 €", "73,50 €", "Total TTC1 083,50 €", "500,00 €", "Reste à payer583,50 €", "ES12 3456");
    }

    /// <summary>Un scan (une bande de page, pour un OCR court) : le texte dessiné dans une image,
    /// l'image seule dans un PDF.</summary>
    private static string Scan(params string[] lignes)
    {
        // 1240 by 500 pixels placed on a 595 by 240 point page comes to about 150 dpi.
        using var image = new SKBitmap(1240, 500);
        using (var toile = new SKCanvas(image))
        using (var police = new SKFont(SKTypeface.Default, 44))
        using (var encre = new SKPaint { Color = SKColors.Black, IsAntialias = true })
        {
            toile.Clear(SKColors.White);
            // Lines start 140 pixels down, 100 pixels apart, in anti-aliased black on a white
            // background.
            for (var i = 0; i < lignes.Length; i++) toile.DrawText(lignes[i], 120, 140 + 100 * i, police, encre);
        }
        using var png = image.Encode(SKEncodedImageFormat.Png, 100);
        var doc = new PdfDocumentBuilder();
        // The page holds only the image, so the file has no text layer, which EstImage checks
        // below.
        doc.AddPage(595, 240).AddPng(png.ToArray(), new PdfRectangle(0, 0, 595, 240));
        var chemin = Path.Combine(Path.GetTempPath(), $"dalsalix-scan-{Guid.NewGuid():N}.pdf");
        File.WriteAllBytes(chemin, doc.Build());
        return chemin;
    }

    [Fact]
    public async Task ScanLuParOcr()
    {
        var scan = Scan("FACTURA 4711", "CEMENTO GRIS 125,00", "Total factura 1 151,25");
        // Declared outside the try so that finally deletes the OCR output only when one was
        // produced.
        string? rendu = null;
        try
        {
            Assert.True(LecturePdfLocale.EstImage(scan));
            // Convertir returns the path of a new PDF whose text PdfPig can read; the test
            // requires it to be non-null.
            rendu = await OcrLocal.Convertir(scan);
            Assert.NotNull(rendu);
            // Spaces are removed before matching, so OCR spacing inside "1 151,25" cannot break
            // the check.
            Contient(Assert.Single(Pages(File.ReadAllBytes(rendu))), "FACTURA4711", "CEMENTOGRIS125,00", "Totalfactura1151,25");
            // Les mots du calque sont à l'écart de leur encre : le groupe de milliers rejoint son nombre.
            Assert.Equal(1151.25m, LecturePdfLocale.Analyser(LecturePdfLocale.Rangees(rendu), null).TotalTTC);
        }
        finally
        {
            File.Delete(scan);
            if (rendu != null) File.Delete(rendu);
        }
    }
}
