using System.Globalization;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Annotations;
using PdfSharp.Pdf.IO;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Writer;
using Page = UglyToad.PdfPig.Content.Page;
using PdfRectangle = UglyToad.PdfPig.Core.PdfRectangle;

namespace DalsaLix.Services;

/// <summary>Annotations dans les PDF (relevés bancaires).</summary>
public static class AnnotationsPdf
{
    /// <summary>Rouge, la couleur des numéros portés sur les relevés.</summary>
    private const string Rouge = "1 0 0 rg";

    /// <summary>Écrit un texte sur le relevé, ancré en bas à gauche à (x, y). Rend les octets du PDF.</summary>
    public static byte[] Ecrire(byte[] pdf, int page, double x, double y, string texte, double taille = 14)
    {
        PdfDocument doc = Ouvrir(pdf);
        PdfPage p = doc.Pages[page - 1];
        // Width is estimated, not measured: about 0.62 em per character plus 4 points of margin.
        // For 14 pt and 8 characters that is 8 × 14 × 0.62 + 4 ≈ 73.4.
        double largeur = texte.Length * taille * 0.62 + 4;
        double hauteur = taille + 4;

        // Apparence (PDF 12.5.5) : destinée aux lecteurs au rendu strict (Firefox pdf.js).
        // Du PDF brut, pas de PdfSharp.Drawing.XGraphics : il produit un content stream compressé (FlateDecode).
        PdfDictionary police = new PdfDictionary(doc);
        police.Elements.SetName("/Type", "/Font");
        police.Elements.SetName("/Subtype", "/Type1");
        police.Elements.SetName("/BaseFont", "/Helvetica-Bold");
        police.Elements.SetName("/Encoding", "/WinAnsiEncoding"); // l'euro (0x80)
        doc.Internals.AddObject(police);

        PdfDictionary forme = new PdfDictionary(doc);
        forme.Elements.SetName("/Type", "/XObject");
        forme.Elements.SetName("/Subtype", "/Form");
        forme.Elements["/BBox"] = new PdfArray(doc,
            new PdfReal(0), new PdfReal(0), new PdfReal(largeur), new PdfReal(hauteur));
        PdfDictionary ressources = new PdfDictionary(doc);
        PdfDictionary tables = new PdfDictionary(doc);
        tables.Elements["/HeBo"] = police.Reference as PdfItem;
        ressources.Elements["/Font"] = tables;
        forme.Elements["/Resources"] = ressources;
        // Text is encoded as Latin1, so characters outside that range cannot be written. The
        // baseline sits at a quarter of the size plus 2, inside the box of size + 4.
        forme.CreateStream(Encoding.Latin1.GetBytes(
            $"q {Rouge} BT /HeBo {N(taille)} Tf 2 {N(taille * 0.25 + 2)} Td ({Echapper(texte)}) Tj ET Q"));
        doc.Internals.AddObject(forme);

        // The object is built as a stamp, then its subtype is switched to FreeText.
        PdfRubberStampAnnotation annotation = new PdfRubberStampAnnotation(doc);
        // En FreeText, sans le /Name du tampon.
        annotation.Elements.SetName("/Subtype", "/FreeText");
        // The stamp's /Name entry is removed because it does not belong in a FreeText annotation.
        annotation.Elements.Remove("/Name");
        annotation.Contents = texte;
        annotation.Elements["/Rect"] = new PdfArray(doc,
            new PdfReal(x), new PdfReal(y), new PdfReal(x + largeur), new PdfReal(y + hauteur));
        // The /DA entry repeats the font and red of the appearance stream for readers that rebuild
        // the look from it.
        annotation.Elements.SetString("/DA", "/HeBo " + N(taille) + " Tf " + Rouge);
        annotation.Elements.SetInteger("/F", 4); // PdfAnnotationFlags.Print : trace sur papier
        annotation.Elements["/Border"] = new PdfArray(doc, new PdfInteger(0), new PdfInteger(0), new PdfInteger(0));
        PdfDictionary ap = new PdfDictionary(doc);
        ap.Elements["/N"] = forme.Reference as PdfItem;
        annotation.Elements["/AP"] = ap;
        p.Annotations.Add(annotation);

        using MemoryStream flux = new MemoryStream();
        doc.Save(flux, false); // le flux reste ouvert
        return flux.ToArray();
    }

    /// <summary>Vrai si une annotation du document porte déjà ce texte (évite les doublons).</summary>
    public static bool Contient(byte[] pdf, string texte)
    {
        try
        {
            using UglyToad.PdfPig.PdfDocument doc = UglyToad.PdfPig.PdfDocument.Open(pdf);
            // Only the first page is read, both for annotations and for text already printed.
            Page p = doc.GetPage(1);
            return p.ExperimentalAccess.GetAnnotations().Any(a =>
                a.Content?.Contains(texte, StringComparison.OrdinalIgnoreCase) == true)
                || p.Text.Contains(texte, StringComparison.OrdinalIgnoreCase);
        }
        catch
        {
            // An unreadable PDF counts as "not marked", so the mark will still be tried.
            return false;
        }
    }

    /// <summary>
    /// Marque le numéro sur le relevé : rien s'il y est déjà (annotation ou texte),
    /// sinon là où il y a du blanc en haut de la première page.
    /// </summary>
    public static byte[] Marquer(byte[] pdf, string numero)
    {
        // Déjà là : on ne le met pas deux fois (re-scan, double sélection).
        if (Contient(pdf, numero)) return pdf;
        // The coordinates are read inside the using block so that the PdfPig document is closed
        // before PdfSharp reopens the bytes.
        double x;
        double y;
        using (UglyToad.PdfPig.PdfDocument doc = UglyToad.PdfPig.PdfDocument.Open(pdf))
        {
            Page p = doc.GetPage(1);
            (double x, double y)? libre = ZoneBlanche(p, numero.Length * 16.0 * 0.62 + 4, 20);
            (x, y) = libre ?? (p.Width - 160, p.Height - 50);
        }
        return Ecrire(pdf, 1, x, y, numero, 16);
    }

    /// <summary>
    /// Première zone libre du tiers haut de la page : ni texte, ni image, ni tracé, ni annotation
    /// (les tracés couvrant plus de la moitié de la page, comme les trames de fond, ne comptent pas).
    /// Par lignes, de haut en bas, chacune parcourue de droite à gauche.
    /// </summary>
    internal static (double x, double y)? ZoneBlanche(Page page, double largeur, double hauteur)
    {
        double surface = page.Width * page.Height;
        // Only rectangles that reach the top third, with 4 points of slack, can block a spot, so
        // everything lower is ignored.
        List<PdfRectangle> occupe = [.. page.GetWords().Select(w => w.BoundingBox)
            .Concat(page.GetImages().Select(i => i.Bounds))
            .Concat(page.Paths.Select(c => c.GetBoundingRectangle()).OfType<PdfRectangle>()
                .Where(r => r.Width * r.Height < surface / 2))
            .Concat(page.GetAnnotations().Select(a => a.Rectangle))
            .Where(r => r.Top >= page.Height * 2 / 3 - 4)];
        // The step is 4 points. Going top to bottom and right to left, the first hit is the
        // highest and rightmost spot, with a 20-point page margin.
        for (double y = page.Height - 20 - hauteur; y >= page.Height * 2 / 3; y -= 4)
            for (double x = page.Width - 20 - largeur; x >= 20; x -= 4)
                if (!occupe.Any(r => x - 4 < r.Right && x + largeur + 4 > r.Left && y - 4 < r.Top && y + hauteur + 4 > r.Bottom))
                    return (x, y);
        return null;
    }

    /// <summary>
    /// Retire des pages les annotations qui portent un numéro Gestor.
    /// Sans elles, rend le PDF tel quel.
    /// </summary>
    public static byte[] EffacerNumeros(byte[] pdf)
    {
        try
        {
            // A quick pass with PdfPig finds any numbers first, so unmarked or unreadable PDFs
            // come back as the very same bytes without being rewritten.
            using (UglyToad.PdfPig.PdfDocument doc = UglyToad.PdfPig.PdfDocument.Open(pdf))
                if (!doc.GetPages().Any(p => p.ExperimentalAccess.GetAnnotations().Any(a => PorteNumero(a.Content))))
                    return pdf;
        }
        catch { return pdf; } // PDF illisible : rendu tel quel

        PdfDocument d = Ouvrir(pdf);
        foreach (PdfPage p in d.Pages)
        {
            PdfArray? annots = p.Elements.GetArray("/Annots");
            if (annots == null) continue;
            // Walking backwards keeps the remaining indices valid after a RemoveAt.
            for (int i = annots.Elements.Count - 1; i >= 0; i--)
            {
                PdfDictionary? a = annots.Elements.GetDictionary(i);
                if (a != null && PorteNumero(a.Elements.GetString("/Contents")))
                    annots.Elements.RemoveAt(i);
            }
        }
        using MemoryStream s = new MemoryStream();
        d.Save(s, false);
        return s.ToArray();
    }

    /// <summary>Ouvre le PDF avec PdfSharp ; s'il n'y arrive pas, le PDF est d'abord réécrit par PdfPig.</summary>
    private static PdfDocument Ouvrir(byte[] pdf)
    {
        try
        {
            // The stream is not disposed here because the returned document reads from it.
            MemoryStream f = new MemoryStream(pdf);
            return PdfReader.Open(f);
        }
        catch (Exception e) when (e is PdfReaderException or ArgumentException or InvalidOperationException)
        {
            // Rewriting with PdfPig's merger gives PdfSharp a rebuilt file to retry. A second
            // failure is not caught.
            MemoryStream f = new MemoryStream(PdfMerger.Merge([pdf]));
            return PdfReader.Open(f);
        }
    }

    /// <summary>
    /// Invariant culture keeps a dot as the decimal separator in PDF operators, for example 4.5 and
    /// not 4,5.
    /// </summary>
    private static string N(double v) => v.ToString("0.##", CultureInfo.InvariantCulture);

    /// <summary>
    /// Backslash is escaped first, so the backslashes added for the parentheses are not doubled.
    /// </summary>
    private static string Echapper(string texte) => texte.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");

    internal static bool PorteNumero(string? texte) => texte != null && Models.Document.NumerosGestorDans(texte).Count > 0;
}
