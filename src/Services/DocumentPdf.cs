using DalsaLix.Models;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Colors = QuestPDF.Helpers.Colors;
using Document = DalsaLix.Models.Document;
using Image = QuestPDF.Infrastructure.Image;

namespace DalsaLix.Services;

/// <summary>
/// Génère le PDF définitif d'un document avec QuestPDF.
/// </summary>
public static class DocumentPdf
{
    internal const string Accent = "#9A3F2B";
    internal const string FondEntete = "#F2EDE6";
    internal const string Trait = "#DDDDDD";
    internal const string Discret = "#666666";
    internal const string Rouge = "#C42B1C";

    /// <summary>
    /// Réponse du service de génération : le PDF, et si le logo a dû être ignoré.
    /// </summary>
    public record Fabrique(byte[] Pdf, bool LogoIgnore);

    /// <summary>
    /// The remote service does the rendering; Rendre is the local equivalent returning the same
    /// pair.
    /// </summary>
    public static (byte[] Pdf, bool LogoIgnore) Generer(ContenuPdf c) =>
        Api.Appeler<Fabrique>("pdf/document", c) is var f ? (f.Pdf, f.LogoIgnore) : default;

    /// <summary>
    /// Rend le document localement ; indique aussi si le logo n'a pas pu être lu.
    /// </summary>
    internal static (byte[] Pdf, bool LogoIgnore) Rendre(ContenuPdf c)
    {
        // The logo is decoded before layout starts so a bad image is caught here and not during
        // generation.
        var logo = Logo(c.Logo, out bool ignore);
        return (Rendre(c, logo), ignore);
    }

    /// <summary>
    /// Photo d'une ligne : 4 cm de haut, 8 cm de large au plus, ratio d'origine conservé.
    /// </summary>
    private static void Photo(IContainer ou, byte[] octets)
    {
        // An image whose size cannot be read, or with a zero side, is skipped rather than placed,
        // since the width below divides by the height.
        if (ImportPdf.TailleImage(octets) is not ({ } l, { } h, _) || l == 0 || h == 0)
            return;
        // Width follows the aspect ratio at a fixed 4 cm height, capped at 8 cm: a 3000×1500 image
        // gives 8 cm, a 1000×2000 one gives 2 cm.
        ou.Width(Math.Min(8f, 4f * l / h), Unit.Centimetre).Height(4, Unit.Centimetre)
            .Image(octets).FitArea();
    }

    /// <summary>
    /// Photos imprimables rattachées au document.
    /// </summary>
    public static IReadOnlyList<PhotoContenu> PhotosImprimables(Document d) => PhotosImprimables(d, out _);

    /// <summary>
    /// Photos imprimables, et le compte des HEIC qui n'ont pas pu être pris.
    /// </summary>
    public static IReadOnlyList<PhotoContenu> PhotosImprimables(Document d, out int heicOmises)
    {
        var photos = new List<PhotoContenu>();
        heicOmises = 0;
        foreach (var (octets, extension, date, texte) in Stockage.PhotosAImprimer(d.Id))
        {
            // Photos that cannot be reduced are left out of the list; among them only HEIC files
            // are counted, so the caller can report them.
            var dataUrl = PhotoLigne.ReduireOctets(octets, extension, 1200);
            if (dataUrl != null)
            {
                // The caption is the date, followed by the trimmed text only when that text is not
                // blank.
                var legende = date.ToString("dd/MM/yyyy") + (texte.Trim() == "" ? "" : " · " + texte.Trim());
                photos.Add(new PhotoContenu(dataUrl, legende));
            }
            else if (PhotoLigne.HeicNonPris("." + extension))
                heicOmises++;
        }
        return photos;
    }

    /// <summary>Logo de l'émetteur : les octets peuvent ne pas être une image (colonne bytea brute).</summary>
    internal static Image? Logo(byte[] octets, out bool ignore)
    {
        ignore = false;
        // An empty or null column means no logo, which is not reported as ignored.
        if (octets == null || octets.Length <= 0)
            return null;
        try
        {
            return Image.FromBinaryData(octets);
        }
        catch (Exception)
        {
            // Failure is reported through ignore so the document is still produced, without the
            // logo.
            ignore = true; // QuestPDF lèverait sinon, au milieu de la génération
            return null;
        }
    }

    /// <summary>Mise en page commune aux documents commerciaux.</summary>
    internal static void Mise(PageDescriptor page)
    {
        page.Size(PageSizes.A4);
        page.Margin(1.5f, Unit.Centimetre);
        page.PageColor(Colors.White);
        page.DefaultTextStyle(t => t.FontSize(9.5f).FontColor("#222222"));
    }

    /// <summary>En-tête commun : à gauche l'émetteur, à droite le titre du document et ses dates.</summary>
    internal static void EnTete(ColumnDescriptor col, Image? logo, string nom, IReadOnlyList<string> lignes,
        string titre, IReadOnlyList<string> dates) =>
        col.Item().Row(row =>
        {
            row.RelativeItem().Column(g =>
            {
                if (logo != null)
                    g.Item().Height(45, Unit.Point).AlignLeft().Image(logo).FitHeight();
                g.Item().Text(nom).Bold();
                foreach (var l in lignes)
                    g.Item().Text(l);
            });
            row.RelativeItem().AlignRight().Column(d =>
            {
                d.Item().AlignRight().Text(titre).FontSize(16).Bold().FontColor(Accent);
                foreach (var l in dates)
                    d.Item().AlignRight().Text(l);
            });
        });

    /// <summary>Cadre du destinataire : libellé, nom, puis adresse/contact.</summary>
    internal static void Cadre(ColumnDescriptor col, string libelle, string nom, IReadOnlyList<string> lignes) =>
        col.Item().AlignRight().Width(235, Unit.Point)
            .Border(0.75f, Unit.Point).BorderColor(Trait).Padding(8, Unit.Point)
            .Column(cl =>
            {
                cl.Item().Text(libelle).FontSize(8).FontColor(Discret);
                cl.Item().Text(nom).Bold();
                foreach (var l in lignes)
                    cl.Item().Text(l);
            });

    /// <summary>Tableau des totaux.
    /// <paramref name="rouge"/> surligne en rouge la valeur de la ligne d'index donné.</summary>
    internal static void Totaux(ColumnDescriptor col, IReadOnlyList<(string Libelle, string Valeur, bool Forte)> totaux,
        int? rouge = null) =>
        col.Item().ShowEntire().AlignRight().Width(245, Unit.Point).Table(t =>
        {
            t.ColumnsDefinition(cd => { cd.RelativeColumn(); cd.ConstantColumn(90, Unit.Point); });
            for (var j = 0; j < totaux.Count; j++)
            {
                var (libelle, valeur, forte) = totaux[j];
                // Two cells per entry fill the two columns row by row, so each entry must add
                // exactly two cells.
                var g = t.Cell().Padding(2, Unit.Point).Text(libelle); var d = t.Cell().Padding(2, Unit.Point).AlignRight().Text(valeur);
                if (forte) { g.Bold(); d.Bold(); }
                // Comparing with a null index is never true, so nothing is red unless an index is
                // given.
                if (j == rouge) d.FontColor(Rouge);
            }
        });

    /// <summary>Pied de page : fin filet, ligne de virement et mentions, puis la pagination
    /// alignée à droite.</summary>
    internal static void Pied(IContainer pied, string virement, string mentions, string modelePage) =>
        pied.Column(f =>
        {
            f.Item().LineHorizontal(0.5f, Unit.Point).LineColor(Trait);
            if (virement != "")
                f.Item().PaddingTop(4, Unit.Point).Text(virement).FontSize(8);
            if (mentions != "")
                f.Item().Text(mentions).FontSize(8).FontColor(Discret);
            // La pagination sort du modelePage, ses {0}/{1} ramenés au numéro de page courant et au total.
            var morceaux = modelePage.Split(["{0}", "{1}"], StringSplitOptions.None);
            f.Item().AlignRight().Text(t =>
            {
                t.DefaultTextStyle(s => s.FontSize(8).FontColor(Discret));
                // The first piece always precedes the current page number, so a model without {0}
                // still prints it; the pieces after it are written only when the split produced
                // them.
                t.Span(morceaux[0]);
                t.CurrentPageNumber();
                if (morceaux.Length > 1) t.Span(morceaux[1]);
                t.TotalPages();
                if (morceaux.Length > 2) t.Span(morceaux[2]);
            });
        });

    /// <summary>Génère le PDF.</summary>
    private static byte[] Rendre(ContenuPdf c, Image? logo)
    {
        // The same page layout holds the header, content and footer; the footer repeats on every
        // page.
        var doc = QuestPDF.Fluent.Document.Create(doc => doc.Page(page => { Mise(page);

            page.Content().Column(col =>
            {
                col.Spacing(10, Unit.Point);
                EnTete(col, logo, c.NomEmetteur, c.Emetteur, c.Titre + " " + c.Numero, c.Dates);
                Cadre(col, c.LibelleDestinataire, c.NomDestinataire, c.Destinataire);
                if (c.Objet != "")
                    col.Item().Text(c.Objet);

                col.Item().Table(t =>
                {
                    t.ColumnsDefinition(cd =>
                    {
                        cd.RelativeColumn(5); // désignation
                        cd.RelativeColumn(1); // quantité
                        cd.RelativeColumn(1.6f); // prix unitaire
                        cd.RelativeColumn(1); // tva
                        cd.RelativeColumn(1.6f); // montant HT
                    });
                    t.Header(h =>
                    {
                        // Demi-gras sur fond coloré, la désignation alignée à gauche les autres à droite.
                        for (var j = 0; j < c.EnTetes.Count; j++)
                        {
                            var td = h.Cell().Background(FondEntete).Padding(4, Unit.Point);
                            (j == 0 ? td : td.AlignRight()).Text(c.EnTetes[j]).SemiBold();
                        }
                    });
                    foreach (var l in c.Lignes)
                    {
                        // Each line fills the five columns in this order, matching the column
                        // definitions above; only the designation is left-aligned.
                        foreach (var (texte, droite) in new[] { (l.Designation, false), (l.Quantite, true),
                            (l.PrixUnitaire, true), (l.Tva, true), (l.TotalHT, true) })
                        {
                            var td = t.Cell().BorderBottom(0.5f, Unit.Point).BorderColor("#EEEEEE").Padding(4, Unit.Point);
                            if (droite)
                                td.AlignRight().Text(texte);
                            else
                                // Désignation mise en forme : gras, italique, souligné
                                td.Column(cc => { cc.Item().Text(ecrit =>
                                {
                                    // Each segment keeps its own bold, italic and underline flags,
                                    // so formatting can change within one designation.
                                    foreach (var m in MiseEnForme.Decouper(texte))
                                    {
                                        var s = ecrit.Span(m.Texte);
                                        if (m.Gras) s.Bold();
                                        if (m.Italique) s.Italic();
                                        if (m.Souligne) s.Underline();
                                    }
                                });
                                // Photos de la ligne, à la suite sous la désignation
                                if (l.Photos != null && l.Photos.Count > 0)
                                    cc.Item().PaddingTop(4, Unit.Point).Inlined(i =>
                                    {
                                        i.Spacing(4, Unit.Point);
                                        foreach (var b in l.Photos)
                                            Photo(i.Item(), b);
                                    });
                                });
                        }
                    }
                });

                Totaux(col, c.Totaux);

                if (c.Conditions != "")
                    col.Item().EnsureSpace(60).Column(cc =>
                    {
                        cc.Spacing(10, Unit.Point);
                        cc.Item().Text(c.TitreConditions).SemiBold();
                        cc.Item().Text(c.Conditions);
                    });

                // Photos en fin de document, deux par rangée
                if (c.Photos is { Count: > 0 } photos)
                    col.Item().EnsureSpace(220).Column(cc =>
                    {
                        cc.Spacing(10, Unit.Point);
                        cc.Item().Text(Langues.Texte("Imp_Photos", c.Langue)).SemiBold();
                        // Photos are laid out two per row; each row is kept whole on one page.
                        foreach (var paire in photos.Chunk(2))
                            cc.Item().ShowEntire().Row(r =>
                            {
                                r.Spacing(12, Unit.Point);
                                foreach (var p in paire)
                                    r.RelativeItem().Column(x =>
                                    {
                                        x.Spacing(3, Unit.Point);
                                        x.Item().Height(6, Unit.Centimetre).AlignCenter().Image(p.Jpeg).FitArea();
                                        x.Item().Text(p.Legende).FontSize(8).FontColor(Discret);
                                    });
                                // An empty relative item on an odd last row keeps the single photo
                                // at half width, like the others.
                                if (paire.Length == 1)
                                    r.RelativeItem();
                            });
                    });
            });

            Pied(page.Footer(), c.Virement, c.Mentions, c.ModelePage);
        }));

        return doc.GeneratePdf();
    }
}
