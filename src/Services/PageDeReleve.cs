using UglyToad.PdfPig;
using UglyToad.PdfPig.Writer;

namespace DalsaLix.Services;

/// <summary>
/// L'ENCADRÉ ROUGE DE RELEVÉ. La page du PDF fourni est recopiée dans un nouveau document et on y
/// trace un cadre rouge (255-59-48) ; le PDF d'origine reste intact.
/// </summary>
public static class PageDeReleve
{
    /// <summary>Recopie la page et trace le cadre sur toute sa largeur (marges de 14 points),
    /// son bord haut 3 points au-dessus de la hauteur donnée. Plus bas pour une carte.</summary>
    public static byte[] Encadrer(byte[] pdf, int page, double haut, bool carte)
    {
        using var src = PdfDocument.Open(pdf);
        var largeur = src.GetPage(page).Width;
        var height = carte ? 14.0 : 30.0;
        // The frame's top edge sits 3 points above the given height, and the box extends downward
        // from there.
        haut += 3;
        var w = new PdfDocumentBuilder();
        var p = w.AddPage(src, page);
        p.SetStrokeColor(255, 59, 48);
        // The rectangle starts 14 points from the left and is 28 points narrower than the page,
        // leaving equal margins of 14 on each side.
        p.DrawRectangle(new(14, haut - height), largeur - 28, height, 2, false);
        return w.Build();
    }
}
