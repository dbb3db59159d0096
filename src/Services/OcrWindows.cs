using System;
using System.IO;
using System.Linq;
using PDFtoImage;
using SkiaSharp;
using Tesseract;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using RenderOptions = PDFtoImage.RenderOptions;

namespace DalsaLix.Services;

/// <summary>
/// Couche de texte d'un scan : Tesseract + PDFtoImage + PdfPig, tout en .NET. Mot par mot, à sa place,
/// avec la largeur mesurée dans la police du PDF produit.
/// </summary>
public static class OcrWindows
{
    public static bool Convertir(string cheminPdf, string sortie, bool agrandi, bool epars)
    {
        try
        {
            int dpi = agrandi ? 400 : 300;
            double pointsParPixel = 72.0 / dpi;
            using var moteur = new TesseractEngine(Path.Combine(AppContext.BaseDirectory, "tessdata"),
                                                   "fra+spa+eng", EngineMode.Default);
            var builder = new PdfDocumentBuilder();
            // Police TrueType embarquée (Arial du système) si elle existe, sinon Helvetica.
            var arial = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arial.ttf");
            var police = File.Exists(arial)
                ? builder.AddTrueTypeFont(File.ReadAllBytes(arial))
                : builder.AddStandard14Font(Standard14Font.Helvetica);

            foreach (var image in PDFtoImage.Conversion.ToImages(File.ReadAllBytes(cheminPdf),
                        options: new RenderOptions(dpi)))
            {
                using (image)
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                using (var pix = Pix.LoadFromMemory(data.ToArray()))
                {
                    // The resolution is set to the render dpi so Tesseract does not guess it from
                    // the PNG.
                    pix.XRes = pix.YRes = dpi;
                    // PSM 11 = TEXTE ÉPARS : on veut des mots positionnés, pas deviner des colonnes.
                    using var page = moteur.Process(pix, epars ? PageSegMode.SparseText : (PageSegMode?)null);
                    var pageBuilder = builder.AddPage(image.Width * pointsParPixel, image.Height * pointsParPixel);

                    using var it = page.GetIterator();
                    it.Begin();
                    double baseline = 0;
                    do
                    {
                        // The baseline is taken once per text line and reused for every word on
                        // it, so words of one line share the same vertical position.
                        if (it.IsAtBeginningOf(PageIteratorLevel.TextLine)
                            && it.TryGetBaseline(PageIteratorLevel.TextLine, out var tb))
                            baseline = (image.Height - (tb.Y1 + tb.Y2) / 2.0) * pointsParPixel;
                        var texte = it.GetText(PageIteratorLevel.Word)?.Trim();
                        if (string.IsNullOrEmpty(texte)) continue;
                        if (!it.TryGetBoundingBox(PageIteratorLevel.Word, out var box)) continue;

                        // Characters the font cannot encode are replaced first, otherwise the
                        // measurement and the text call would throw for the whole word.
                        texte = Ecrivable(pageBuilder, police, texte);
                        // The size is the box width divided by the word's width at size 1, so the
                        // rendered word spans the recognised box exactly; 200 px at 300 dpi gives
                        // 48 pt, and a width of 24 at size 1 gives size 2.
                        double taille = (box.Width * pointsParPixel) / Largeur(pageBuilder, police, texte, 1);
                        // Keeps the size between 1 and three times the box height plus one, so a
                        // narrow measured width cannot give a huge font.
                        taille = Math.Clamp(taille, 1, 3 * box.Height * pointsParPixel + 1);
                        pageBuilder.AddText(texte, taille, new(box.X1 * pointsParPixel, baseline), police);
                    } while (it.Next(PageIteratorLevel.Word));
                }
            }
            File.WriteAllBytes(sortie, builder.Build());
            return true;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("OcrWindows : " + ex.Message);
            // Any failure, including a missing tessdata folder or an unreadable PDF, gives false
            // and writes no output file.
            return false;
        }
    }

    /// <summary>Largeur réelle d'un texte dans la police embarquée (en points PDF), pour régler la
    /// taille du calque sur la largeur du mot reconnu.</summary>
    private static double Largeur(PdfPageBuilder page, PdfDocumentBuilder.AddedFont police, string texte, double taille)
    {
        var lettres = page.MeasureText(texte, taille, new UglyToad.PdfPig.Core.PdfPoint(0, 0), police);
        // Returning 1 for an empty measurement avoids a division by zero in the size calculation.
        if (lettres == null || lettres.Count == 0) return 1;
        return Math.Max(0.01, lettres[^1].EndBaseLine.X - lettres[0].StartBaseLine.X);
    }

    /// <summary>Ce que la police embarquée peut écrire—CARACTÈRE PAR CARACTÈRE si le mot entier échoue.
    /// Le reste devient « ? » : mieux qu'un mot entier perdu dans le calque.</summary>
    private static string Ecrivable(PdfPageBuilder page, PdfDocumentBuilder.AddedFont police, string mot)
    {
        try { Largeur(page, police, mot, 1); return mot; }
        catch (Exception)
        {
            return new string(mot.Select(c =>
            {
                try { Largeur(page, police, c.ToString(), 1); return c; }
                catch (Exception) { return '?'; }
            }).ToArray());
        }
    }
}
