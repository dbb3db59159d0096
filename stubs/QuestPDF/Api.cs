// Stand-in for the QuestPDF package (not served by the registry): the part of its fluent API that
// DalsaLix calls (Services/DocumentPdf.cs, Services/PdfUtils.cs), laid out by Moteur.cs with PDFsharp.
using QuestPDF.Fluent;

namespace QuestPDF.Infrastructure
{
    /// <summary>
    /// Only points and centimetres exist here, whereas QuestPDF's Unit also has millimetres, inches
    /// and other lengths.
    /// </summary>
    public enum Unit { Point, Centimetre }

    /// <summary>A place in the layout that takes one element.</summary>
    public interface IContainer { }

    public interface IDocumentContainer
    {
        void Page(Action<PageDescriptor> page);
    }

    public interface IDocument
    {
        void Compose(IDocumentContainer container);
    }

    /// <summary>A decoded image; bytes that are no image throw here, not during generation.</summary>
    public sealed class Image
    {
        internal readonly byte[] Octets;
        internal readonly int Large, Haut;

        private Image(byte[] octets)
        {
            Octets = octets;
            using var x = PdfSharp.Drawing.XImage.FromStream(new MemoryStream(octets));
            (Large, Haut) = (x.PixelWidth, x.PixelHeight);
            if (Large <= 0 || Haut <= 0)
                throw new ArgumentException("Image vide.");
        }

        public static Image FromBinaryData(byte[] octets) => new(octets);
    }

    /// <summary>Text style: unset fields come from the enclosing style.</summary>
    public sealed record TextStyle
    {
        internal float? Taille { get; init; }
        internal string? Couleur { get; init; }
        internal bool? Gras { get; init; }
        internal bool? Italique { get; init; }
        internal bool? Souligne { get; init; }

        internal static readonly TextStyle Defaut = new() { Taille = 12, Couleur = "#000000", Gras = false, Italique = false, Souligne = false };

        internal TextStyle Sur(TextStyle p) => new() { Taille = Taille ?? p.Taille, Couleur = Couleur ?? p.Couleur,
            Gras = Gras ?? p.Gras, Italique = Italique ?? p.Italique, Souligne = Souligne ?? p.Souligne };
    }
}

namespace QuestPDF.Helpers
{
    public sealed class PageSize
    {
        internal readonly float Width, Height;
        internal PageSize(float l, float h) => (Width, Height) = (l, h);
        public PageSize Landscape() => new(Math.Max(Width, Height), Math.Min(Width, Height));
    }

    public static class PageSizes
    {
        public static readonly PageSize A4 = new(595.28f, 841.89f);
    }

    public static class Colors
    {
        public const string White = "#FFFFFF";
    }
}

namespace QuestPDF.Fluent
{
    using QuestPDF.Helpers;
    using QuestPDF.Infrastructure;

    public sealed class Document : IDocument
    {
        private readonly Action<IDocumentContainer> contenu;
        private Document(Action<IDocumentContainer> contenu) => this.contenu = contenu;
        public static Document Create(Action<IDocumentContainer> contenu) => new(contenu);
        public void Compose(IDocumentContainer container) => contenu(container);
    }

    public static class GenerationExtensions
    {
        public static void GeneratePdf(this IDocument document, Stream flux) => Rendu.Generer(document, flux);

        public static byte[] GeneratePdf(this IDocument document)
        {
            using var flux = new MemoryStream();
            Rendu.Generer(document, flux);
            return flux.ToArray();
        }
    }

    public sealed class PageDescriptor
    {
        internal readonly Feuille Feuille = new();
        public void Size(PageSize taille) => Feuille.Taille = taille;
        public void Margin(float v, Unit u = Unit.Point) => Feuille.Marge = v.Pt(u);
        public void PageColor(string couleur) => Feuille.Fond = couleur;
        public void DefaultTextStyle(Func<TextStyle, TextStyle> f) => Feuille.Style = f(TextStyle.Defaut).Sur(TextStyle.Defaut);
        public IContainer Content() => Feuille.Contenu;
        public IContainer Footer() => Feuille.Pied;
    }

    public static class TextStyleExtensions
    {
        public static TextStyle FontSize(this TextStyle s, float taille) => s with { Taille = taille };
        public static TextStyle FontColor(this TextStyle s, string couleur) => s with { Couleur = couleur };
    }

    public sealed class ColumnDescriptor
    {
        internal readonly Colonne Colonne = new();
        public IContainer Item() => Colonne.Ajouter();
        public void Spacing(float v, Unit u = Unit.Point) => Colonne.Espace = v.Pt(u);
    }

    public sealed class RowDescriptor
    {
        internal readonly Rangee Rangee = new();
        public IContainer RelativeItem() => Rangee.Ajouter();
        public void Spacing(float v, Unit u = Unit.Point) => Rangee.Espace = v.Pt(u);
    }

    public sealed class InlinedDescriptor
    {
        internal readonly EnLigne EnLigne = new();
        public IContainer Item() => EnLigne.Ajouter();
        public void Spacing(float v, Unit u = Unit.Point) => EnLigne.Espace = v.Pt(u);
    }

    public interface ITableCellContainer : IContainer { }

    public sealed class TableDescriptor
    {
        internal readonly Tableau Tableau = new();
        public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> f) => f(new(Tableau));
        public void Header(Action<TableCellDescriptor> f) => f(new(Tableau.Entete));
        public ITableCellContainer Cell() => Tableau.Nouvelle(Tableau.Cellules);
    }

    public sealed class TableColumnsDefinitionDescriptor
    {
        private readonly Tableau tableau;
        internal TableColumnsDefinitionDescriptor(Tableau t) => tableau = t;
        public void RelativeColumn(float poids = 1) => tableau.Colonnes.Add((true, poids));
        public void ConstantColumn(float v, Unit u = Unit.Point) => tableau.Colonnes.Add((false, v.Pt(u)));
    }

    public sealed class TableCellDescriptor
    {
        private readonly List<Conteneur> cellules;
        internal TableCellDescriptor(List<Conteneur> c) => cellules = c;
        public ITableCellContainer Cell() => Tableau.Nouvelle(cellules);
    }

    public sealed class TextBlockDescriptor
    {
        private readonly Morceau m;
        internal TextBlockDescriptor(Morceau m) => this.m = m;
        public TextBlockDescriptor Bold() { m.Style = m.Style with { Gras = true }; return this; }
        /// <summary>The faces found have no semibold: bold stands for it.</summary>
        public TextBlockDescriptor SemiBold() => Bold();
        public TextBlockDescriptor FontSize(float taille) { m.Style = m.Style with { Taille = taille }; return this; }
        public TextBlockDescriptor FontColor(string couleur) { m.Style = m.Style with { Couleur = couleur }; return this; }
    }

    public sealed class TextSpanDescriptor
    {
        private readonly Morceau m;
        internal TextSpanDescriptor(Morceau m) => this.m = m;
        public TextSpanDescriptor Bold() { m.Style = m.Style with { Gras = true }; return this; }
        public TextSpanDescriptor Italic() { m.Style = m.Style with { Italique = true }; return this; }
        public TextSpanDescriptor Underline() { m.Style = m.Style with { Souligne = true }; return this; }
    }

    public sealed class TextDescriptor
    {
        internal readonly Texte Texte = new();
        public void DefaultTextStyle(Func<TextStyle, TextStyle> f) => Texte.Style = f(new TextStyle());
        public TextSpanDescriptor Span(string texte) => new(Texte.Ajouter(() => texte));
        public TextSpanDescriptor CurrentPageNumber() => new(Texte.Ajouter(() => Rendu.Page.ToString()));
        public TextSpanDescriptor TotalPages() => new(Texte.Ajouter(() => Rendu.Total.ToString()));
    }

    public sealed class ImageDescriptor
    {
        private readonly Illustration i;
        internal ImageDescriptor(Illustration i) => this.i = i;
        public void FitArea() => i.Ajustement = Ajustement.Aire;
        public void FitHeight() => i.Ajustement = Ajustement.Hauteur;
    }

    public sealed class LineDescriptor
    {
        private readonly Filet f;
        internal LineDescriptor(Filet f) => this.f = f;
        public void LineColor(string couleur) => f.Couleur = couleur;
    }

    public static class ContainerExtensions
    {
        private static T Poser<T>(this IContainer c, T e) where T : Element => ((Conteneur)c).Poser(e);
        private static IContainer Boite(this IContainer c, Boite b) => c.Poser(b).Enfant;

        public static void Column(this IContainer c, Action<ColumnDescriptor> f) { var d = new ColumnDescriptor(); f(d); c.Poser(d.Colonne); }
        public static void Row(this IContainer c, Action<RowDescriptor> f) { var d = new RowDescriptor(); f(d); c.Poser(d.Rangee); }
        public static void Table(this IContainer c, Action<TableDescriptor> f) { var d = new TableDescriptor(); f(d); c.Poser(d.Tableau); }
        public static void Inlined(this IContainer c, Action<InlinedDescriptor> f) { var d = new InlinedDescriptor(); f(d); c.Poser(d.EnLigne); }
        public static void Text(this IContainer c, Action<TextDescriptor> f) { var d = new TextDescriptor(); f(d); c.Poser(d.Texte); }

        public static TextBlockDescriptor Text(this IContainer c, string texte) => new(c.Poser(new Texte()).Ajouter(() => texte));
        public static ImageDescriptor Image(this IContainer c, byte[] octets) => c.Image(Infrastructure.Image.FromBinaryData(octets));
        public static ImageDescriptor Image(this IContainer c, Image image) => new(c.Poser(new Illustration(image)));
        public static LineDescriptor LineHorizontal(this IContainer c, float v, Unit u = Unit.Point) => new(c.Poser(new Filet(v.Pt(u))));

        public static IContainer Width(this IContainer c, float v, Unit u = Unit.Point) => c.Poser(new Fixe(v.Pt(u))).Enfant;
        public static IContainer Height(this IContainer c, float v, Unit u = Unit.Point) => c.Boite(new() { Hauteur = v.Pt(u) });
        public static IContainer Padding(this IContainer c, float v, Unit u = Unit.Point) => c.Boite(new() { Marge = (v.Pt(u), v.Pt(u), v.Pt(u), v.Pt(u)) });
        public static IContainer PaddingTop(this IContainer c, float v, Unit u = Unit.Point) => c.Boite(new() { Marge = (0, v.Pt(u), 0, 0) });
        public static IContainer Border(this IContainer c, float v, Unit u = Unit.Point) => c.Boite(new() { Trait = v.Pt(u) });
        public static IContainer BorderBottom(this IContainer c, float v, Unit u = Unit.Point) => c.Boite(new() { Trait = v.Pt(u), SeulBas = true });
        public static IContainer Background(this IContainer c, string couleur) => c.Boite(new() { Fond = couleur });

        /// <summary>Colours the border set just before on the same chain.</summary>
        public static IContainer BorderColor(this IContainer c, string couleur)
        {
            if (((Conteneur)c).Proprio is Boite b) b.CouleurTrait = couleur;
            return c;
        }

        public static IContainer AlignLeft(this IContainer c) => c.Poser(new Alignement(0)).Enfant;
        public static IContainer AlignCenter(this IContainer c) => c.Poser(new Alignement(0.5f)).Enfant;
        public static IContainer AlignRight(this IContainer c) => c.Poser(new Alignement(1)).Enfant;
        /// <summary>
        /// A child taller than a whole page is still put on a single page here and runs past its
        /// bottom, whereas QuestPDF raises a layout error for content it cannot fit.
        /// </summary>
        public static IContainer ShowEntire(this IContainer c) => c.Poser(new Entier()).Enfant;
        public static IContainer EnsureSpace(this IContainer c, float points) => c.Poser(new Reserve(points)).Enfant;
    }
}
