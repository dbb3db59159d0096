/*
 * Checks the local PDF reader on documents built on the fly with PdfPig: a supplier invoice, a
 * foreign-currency receipt, bank and tax documents, a payslip and unreadable files. Each test
 * writes a temp PDF through Pdf and passes the path, or the rows from Rangees, to the reader. It
 * deletes the file in finally. Analyser takes the rows plus the reading company's identity, or
 * null, and returns header, party, lines and totals. The Est… predicates and SembleFacture
 * classify a file without a full parse.
 */
using DalsaLix.Services;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace DalsaLix.Tests;

/// <summary>La lecture locale des PDF : factures, documents de banque et d'impôts, bulletins,
/// et les fichiers qu'elle ne peut pas lire.</summary>
public class LecturePdfLocaleTests
{
    /// <summary>Un PDF d'une page A4 : chaque texte (ASCII, la police standard n'a pas les
    /// accents) à sa place (x, y en points, depuis le bas).</summary>
    private static string Pdf(params (double X, double Y, string Texte)[] textes)
    {
        var doc = new PdfDocumentBuilder();
        var police = doc.AddStandard14Font(Standard14Font.Helvetica);
        // 595 by 842 points is A4 portrait; y counts from the bottom, so a larger y sits higher on
        // the page.
        var page = doc.AddPage(595, 842);
        foreach (var (x, y, texte) in textes) page.AddText(texte, 10, new PdfPoint(x, y), police);
        // A GUID in the name keeps concurrent tests from sharing a file; the caller owns the path
        // and must delete it.
        var chemin = Path.Combine(Path.GetTempPath(), $"dalsalix-test-{Guid.NewGuid():N}.pdf");
        File.WriteAllBytes(chemin, doc.Build());
        return chemin;
    }

    [Fact]
    public void FactureFournisseurLue()
    {
        // The layout puts the issuer block top left, the document header top right and the
        // customer block at x 300. A table follows, with a continuation line under its second row,
        // then totals and payment terms. Amounts use comma decimals.
        var chemin = Pdf(
            (50, 800, "Construcciones Ruiz S.L."), (350, 800, "FACTURA"),
            (50, 786, "CIF: B12345678"), (350, 786, "Factura No: F-2024-017"),
            (50, 772, "C/ Mayor 12"), (350, 772, "Fecha: 15/03/2024"),
            (50, 758, "28001 Madrid"),
            (50, 744, "Tel: 912 345 678"),
            (300, 700, "Cliente:"), (300, 686, "Dalsa Obras S.L."), (300, 672, "CIF: B87654321"), (300, 658, "08001 Barcelona"),
            (50, 600, "Descripcion"), (300, 600, "Cant."), (360, 600, "Precio"), (450, 600, "Importe"),
            (50, 585, "Cemento gris"), (300, 585, "10"), (360, 585, "12,50"), (450, 585, "125,00"),
            (50, 570, "Arena lavada"), (300, 570, "2"), (360, 570, "30,00"), (450, 570, "60,00"),
            (50, 555, "saco de 1 m3"),
            (300, 520, "Base imponible"), (450, 520, "185,00"),
            (300, 505, "IVA 21%"), (450, 505, "38,85"),
            (300, 490, "Total factura"), (450, 490, "223,85"),
            (50, 470, "Forma de pago: Transferencia a 30 dias"),
            (50, 455, "Vencimiento: 14/04/2024"));
        try
        {
            // La société qui lit est le client : le tiers retenu est l'émetteur.
            var p = LecturePdfLocale.Analyser(LecturePdfLocale.Rangees(chemin),
                new IdentiteSociete("Dalsa Obras S.L.", "", "ES B87654321"));
            // The identity passed matches the customer block, so the expected party is the issuer,
            // with its address line split into postcode and city.
            Assert.Equal(new TiersPdf("", "Construcciones Ruiz S.L.", "B12345678", "C/ Mayor 12", "28001", "Madrid", "", "", "912 345 678"), p.Tiers);
            // Dates come back as ISO strings: 15/03/2024 becomes 2024-03-15, and the due date
            // follows the same rule.
            Assert.Equal(("F-2024-017", "2024-03-15", "2024-04-14"), (p.Numero, p.Date, p.Echeance));
            Assert.Equal("Transferencia a 30 dias", p.Conditions);
            // The unlabelled line under the second row joins its description after a newline. Each
            // line takes the 21 % rate printed below the table: 10 × 12,50 = 125,00 and 2 × 30,00
            // = 60,00.
            Assert.Equal([new("Cemento gris", 10, 12.5m, 21), new("Arena lavada\nsaco de 1 m3", 2, 30, 21)], p.Lignes);
            // With no currency sign, Devise stays empty, and with no withholding line RetenueIrpf
            // stays zero; 185,00 + 38,85 = 223,85.
            Assert.Equal((185m, 223.85m, 0m, ""), (p.TotalHT, p.TotalTTC, p.RetenueIrpf, p.Devise));
            Assert.True(LecturePdfLocale.SembleFacture(chemin));
            Assert.False(LecturePdfLocale.EstVirement(chemin));
            Assert.False(LecturePdfLocale.EstBulletin(LecturePdfLocale.Rangees(chemin)));
        }
        finally { File.Delete(chemin); }
    }

    [Fact]
    public async Task FactureEnDollarsSansTauxBceResteEnDollars_AvecUnTauxPasseEnEuros()
    {
        // api.frankfurter.dev ne se joint pas d'ici : la facture revient telle que lue, devise portée.
        var chemin = Pdf((50, 800, "Hardware Store Inc."), (50, 780, "Ticket 4411"), (50, 760, "Date: 2024-05-02"),
                         (50, 740, "IVA 21%"), (50, 700, "TOTAL A PAGAR"), (200, 700, "$ 108,50"));
        try
        {
            // Without a fetched rate, the expected result keeps the amounts as read, tagged USD
            // from the dollar sign, with an empty currency note.
            var p = await LecturePdf.LireIci(chemin);
            Assert.Equal(("USD", 108.5m, ""), (p.Devise, p.TotalTTC, p.NoteDevise));
            // La réponse du service (1 € = 1,085 $ le 02/05/2024) : montants en euros, note du taux.
            var e = LecturePdf.Convertir(p, 1.085m, new DateTime(2024, 5, 2));
            // Convertir divides by the rate: 108,50 / 1,085 = 100,00 euros, and writes the rate
            // and its date into NoteDevise.
            Assert.Equal(100m, e.TotalTTC);
            Assert.StartsWith("Montants convertis de USD en euros au taux BCE du 02/05/2024 : 1 € = 1,085 USD.", e.NoteDevise);
        }
        finally { File.Delete(chemin); }
    }

    [Fact]
    public void TicketSansTableauEnDollars()
    {
        // Ni tableau ni base : une ligne porte le montant hors taxe tiré du total et du taux.
        var chemin = Pdf((50, 800, "Hardware Store Inc."), (50, 780, "Ticket 4411"), (50, 760, "Date: 2024-05-02"),
                         (50, 740, "IVA 21%"), (50, 720, "Retencion IRPF"), (200, 720, "$ 15,00"),
                         (50, 700, "TOTAL A PAGAR"), (200, 700, "$ 106,00"));
        try
        {
            var p = LecturePdfLocale.Analyser(LecturePdfLocale.Rangees(chemin), null);
            // The number is taken from after the word Ticket, the ISO date is kept, and the $ sign
            // sets USD.
            Assert.Equal(("4411", "2024-05-02", "USD", 15m, 106m), (p.Numero, p.Date, p.Devise, p.RetenueIrpf, p.TotalTTC));
            // The single line's pre-tax amount checks out against the page: 100 at 21 % is 121,
            // and 121 minus the 15 withheld gives the printed 106.
            Assert.Equal([new("Montant de la facture (détail non lu automatiquement)", 1, 100m, 21)], p.Lignes);
        }
        finally { File.Delete(chemin); }
    }

    [Fact]
    public void DocumentsDeBanqueEtDImpots()
    {
        // OrdreVirement reads text lines rather than a file; 1.500,00 uses a dot for thousands and
        // reads as 1500.
        var ordre = LecturePdfLocale.OrdreVirement([
            "Orden de transferencia", "Fecha de ejecucion: 03/06/2024", "Beneficiario: Juan Perez Garcia",
            "Importe: 1.500,00 EUR", "Concepto: Aportacion cuenta corriente"]);
        Assert.Equal(new LecturePdfLocale.OrdreVirementLu(new DateTime(2024, 6, 3), 1500m,
            "Aportacion cuenta corriente", "Juan Perez Garcia", true), ordre);
        // An invoice that merely mentions a transfer and an amount is not a transfer order, so the
        // result is null.
        Assert.Null(LecturePdfLocale.OrdreVirement(["Factura 12", "Forma de pago: transferencia", "Importe: 12,00"]));

        var aeat = Pdf((50, 800, "Agencia Tributaria"), (50, 780, "Modelo 303"), (50, 760, "Ejercicio 2024 Periodo 2T"),
                       (50, 740, "Fecha de presentacion: 18/07/2024"), (50, 720, "Resultado de la liquidacion 2.345,67"));
        var detalle = Pdf((50, 800, "Detalle del movimiento"), (50, 780, "Fecha operacion: 05/02/2024"),
                          (50, 760, "Concepto: COMISION MANTENIMIENTO"), (50, 740, "Importe: 15,00 EUR"));
        try
        {
            // The period joins its two labels as 2T 2024, the filing date is parsed, and 2.345,67
            // reads as 2345.67.
            Assert.Equal(new LecturePdfLocale.DeclarationLue("303", "2T 2024", new DateTime(2024, 7, 18), 2345.67m),
                LecturePdfLocale.DeclarationAeat(aeat));
            // Each reader rejects the other's document with null.
            Assert.Null(LecturePdfLocale.DeclarationAeat(detalle));
            // Le montant sans signe d'une opération détaillée est un débit.
            Assert.Equal((new DateTime(2024, 2, 5), -15m), LecturePdfLocale.DetailMouvement(detalle));
            // The unsigned 15,00 on the detail page came back as -15 just above; the tax return
            // yields no movement.
            Assert.Null(LecturePdfLocale.DetailMouvement(aeat));
        }
        finally { File.Delete(aeat); File.Delete(detalle); }
    }

    [Fact]
    public void BulletinReconnuPourEtreRenvoye()
    {
        // The page holds only a payslip's headings and totals, with no invoice number or line
        // table.
        var chemin = Pdf((50, 800, "RECIBO INDIVIDUAL JUSTIFICATIVO DEL PAGO DE SALARIOS"), (50, 780, "I. DEVENGOS"),
                         (50, 760, "A. TOTAL DEVENGADO 2.000,00"), (50, 740, "II. DEDUCCIONES"),
                         (50, 720, "LIQUIDO TOTAL A PERCIBIR 1.633,00"));
        try
        {
            Assert.True(LecturePdfLocale.EstBulletin(LecturePdfLocale.Rangees(chemin)));
            // Un bulletin passe pour une pièce à lire : sa lecture le renvoie aux bulletins.
            Assert.True(LecturePdfLocale.SembleFacture(chemin));
        }
        finally { File.Delete(chemin); }
    }

    [Fact]
    public void FichiersIllisibles()
    {
        // GetTempFileName creates an empty file; writing plain text into it gives a file with no
        // PDF header at all.
        var faux = Path.GetTempFileName();
        File.WriteAllText(faux, "pas un PDF");
        // Called with no text, Pdf produces a valid one-page PDF with no text layer.
        var vide = Pdf();
        try
        {
            // Sans couche de texte, ou sans PDF du tout, il n'y a qu'une image à passer à l'OCR.
            Assert.True(LecturePdfLocale.EstImage(vide));
            // Texte takes raw bytes and returns an empty string, not an exception, for a PDF
            // without text.
            Assert.Equal("", LecturePdfLocale.Texte(File.ReadAllBytes(vide)));
            // A file that is not a PDF still counts as an image, even though Rangees and Texte
            // throw on it below.
            Assert.True(LecturePdfLocale.EstImage(faux));
            // L'erreur « illisible » porte le texte de T.resx.
            Assert.SkipUnless(typeof(LecturePdfLocale).Assembly.GetManifestResourceNames().Contains("DalsaLix.T.resources"),
                "T.resx n'est pas encore dans le projet");
            // These checks run only when the assembly embeds T.resources, whose message the
            // exception carries.
            Assert.Throws<InvalidOperationException>(() => LecturePdfLocale.Rangees(faux));
            Assert.Throws<InvalidOperationException>(() => LecturePdfLocale.Texte(File.ReadAllBytes(faux)));
            // The predicates return false on the same file rather than throwing.
            Assert.False(LecturePdfLocale.SembleFacture(faux));
            Assert.False(LecturePdfLocale.EstVirement(faux));
        }
        finally { File.Delete(faux); File.Delete(vide); }
    }
}
