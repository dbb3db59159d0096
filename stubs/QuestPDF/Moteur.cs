// Stand-in for QuestPDF (not served by the registry): the layout engine behind Api.cs, drawn with
// PDFsharp. Each element cuts itself, for a given width, into slices (Tranche) stacked top to
// bottom; pages take slices until full, then each slice draws itself in the place it was given.
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace QuestPDF;

internal static class Unites
{
    public static float Pt(this float v, Unit u) => u == Unit.Centimetre ? v * 72 / 2.54f : v;
}

/// <summary>A horizontal band of content: its height, the gap before it (dropped at the top of a
/// page), the room it wants left on the page before it starts, and the table header it repeats.</summary>
internal sealed class Tranche
{
    public float H, Avant, Besoin;
    public List<Tranche>? Entete;
    public Action<XGraphics, XRect> Dessin = (_, _) => { };

    public Tranche Decaler(Func<XRect, XRect> f) =>
        new() { H = H, Avant = Avant, Besoin = Besoin, Entete = Entete, Dessin = (g, r) => Dessin(g, f(r)) };

    /// <summary>Slices glued into one that cannot be split; the last one takes any extra height.</summary>
    public static Tranche Fondre(List<Tranche> ts)
    {
        var pos = new float[ts.Count];
        float h = 0;
        for (int i = 0; i < ts.Count; i++) { h += i > 0 ? ts[i].Avant : 0; pos[i] = h; h += ts[i].H; }
        return new()
        {
            H = h,
            Dessin = (g, r) =>
            {
                for (int i = 0; i < ts.Count; i++)
                    ts[i].Dessin(g, new XRect(r.X, r.Y + pos[i], r.Width, i == ts.Count - 1 ? r.Height - pos[i] : ts[i].H));
            },
        };
    }

    /// <summary>Blocks side by side (row items, table cells), all as tall as the tallest.</summary>
    public static Tranche Cote(List<(float X, float L, Tranche T)> bs) => new()
    {
        H = bs.Count == 0 ? 0 : bs.Max(b => b.T.H),
        Dessin = (g, r) => { foreach (var (x, l, t) in bs) t.Dessin(g, new XRect(r.X + x, r.Y, l, r.Height)); },
    };
}

internal abstract class Element
{
    public const float Infini = float.PositiveInfinity;
    /// <summary>Slices of the element laid out at width w, under a height h (Infini if free).</summary>
    public abstract List<Tranche> Decouper(float w, float h);
    /// <summary>The width the element takes of w (for alignment).</summary>
    public virtual float Largeur(float w, float h) => w;
}

internal sealed class Conteneur(Element? proprio = null) : ITableCellContainer
{
    public readonly Element? Proprio = proprio;
    public Element? Contenu;
    public T Poser<T>(T e) where T : Element { Contenu = e; return e; }
    public List<Tranche> Decouper(float w, float h) => Contenu?.Decouper(w, h) ?? [];
    public float Largeur(float w, float h) => Contenu?.Largeur(w, h) ?? 0;
}

internal abstract class Enveloppe : Element
{
    public readonly Conteneur Enfant;
    protected Enveloppe() => Enfant = new(this);
    public override float Largeur(float w, float h) => Enfant.Largeur(w, h);
}

/// <summary>Padding, border, background or fixed height around an unsplittable child.</summary>
internal sealed class Boite : Enveloppe
{
    public (float Gauche, float Haut, float Droite, float Bas) Marge;
    public float? Hauteur;
    public float Trait;
    public bool SeulBas;
    public string? Fond;
    public string CouleurTrait = "#000000";

    /// <summary>
    /// The child is glued into one slice that never splits, so content under Padding, Border,
    /// BorderBottom or Background moves whole to the next page (or overruns it), whereas QuestPDF
    /// lets content inside these decorations continue across pages.
    /// </summary>
    public override List<Tranche> Decouper(float w, float h)
    {
        var (g, haut, d, bas) = Marge;
        var t = Tranche.Fondre(Enfant.Decouper(w - g - d, Hauteur ?? h - haut - bas));
        return [new() { H = Hauteur ?? t.H + haut + bas, Dessin = (x, r) =>
        {
            if (Fond != null) x.DrawRectangle(Rendu.Pinceau(Fond), r);
            t.Dessin(x, new XRect(r.X + g, r.Y + haut, r.Width - g - d, r.Height - haut - bas));
            var stylo = new XPen(Rendu.Couleur(CouleurTrait), Trait);
            if (Trait > 0 && SeulBas) x.DrawLine(stylo, r.Left, r.Bottom, r.Right, r.Bottom);
            else if (Trait > 0) x.DrawRectangle(stylo, r);
        } }];
    }

    public override float Largeur(float w, float h) =>
        Enfant.Largeur(w - Marge.Gauche - Marge.Droite, Hauteur ?? h) + Marge.Gauche + Marge.Droite;
}

internal sealed class Fixe(float v) : Enveloppe
{
    public override List<Tranche> Decouper(float w, float h)
    {
        float l = Math.Min(v, w);
        return [.. Enfant.Decouper(l, h).Select(t => t.Decaler(r => new XRect(r.X, r.Y, l, r.Height)))];
    }
    public override float Largeur(float w, float h) => Math.Min(v, w);
}

/// <summary>The child at its own width, placed at the left (0), centre (0.5) or right (1).</summary>
internal sealed class Alignement(float k) : Enveloppe
{
    public override List<Tranche> Decouper(float w, float h)
    {
        float l = Enfant.Largeur(w, h);
        return [.. Enfant.Decouper(l, h).Select(t => t.Decaler(r => new XRect(r.X + (r.Width - l) * k, r.Y, l, r.Height)))];
    }
}

internal sealed class Entier : Enveloppe
{
    public override List<Tranche> Decouper(float w, float h) => Enfant.Decouper(w, h) is { Count: > 0 } ts ? [Tranche.Fondre(ts)] : [];
}

/// <summary>Starts on the next page unless that much room (or the whole child) is left.</summary>
internal sealed class Reserve(float points) : Enveloppe
{
    public override List<Tranche> Decouper(float w, float h)
    {
        var ts = Enfant.Decouper(w, h);
        if (ts.Count > 0) ts[0].Besoin = Math.Max(ts[0].Besoin, Math.Min(points, ts.Sum(t => t.Avant + t.H) - ts[0].Avant));
        return ts;
    }
}

internal abstract class Groupe : Element
{
    public readonly List<Conteneur> Items = [];
    public float Espace;
    public IContainer Ajouter() { var c = new Conteneur(this); Items.Add(c); return c; }
}

internal sealed class Colonne : Groupe
{
    public override List<Tranche> Decouper(float w, float h)
    {
        var res = new List<Tranche>();
        foreach (var i in Items)
        {
            var ts = i.Decouper(w, Infini);
            if (ts.Count > 0 && res.Count > 0) ts[0].Avant += Espace;
            res.AddRange(ts);
        }
        return res;
    }
    public override float Largeur(float w, float h) => Items.Count == 0 ? 0 : Items.Max(i => i.Largeur(w, Infini));
}

/// <summary>Relative items sharing the width equally.</summary>
internal sealed class Rangee : Groupe
{
    public override List<Tranche> Decouper(float w, float h)
    {
        float l = (w - Espace * (Items.Count - 1)) / Items.Count;
        return Items.Count == 0 ? [] : [Tranche.Cote([.. Items.Select((i, k) => (k * (l + Espace), l, Tranche.Fondre(i.Decouper(l, Infini))))])];
    }
}

/// <summary>Items at their own width, left to right, wrapping to a new line when full.</summary>
internal sealed class EnLigne : Groupe
{
    public override List<Tranche> Decouper(float w, float h)
    {
        var res = new List<Tranche>();
        var ligne = new List<(float X, float L, Tranche T)>();
        float x = 0;
        void Clore()
        {
            if (ligne.Count == 0) return;
            var t = Tranche.Cote([.. ligne]);
            t.Avant = res.Count > 0 ? Espace : 0;
            res.Add(t);
            ligne.Clear();
            x = 0;
        }
        foreach (var i in Items)
        {
            float l = Math.Min(w, i.Largeur(w, Infini));
            var ts = i.Decouper(l, Infini);
            if (ts.Count == 0) continue;
            if (ligne.Count > 0 && x + l > w) Clore();
            ligne.Add((x, l, Tranche.Fondre(ts)));
            x += l + Espace;
        }
        Clore();
        return res;
    }
}

/// <summary>Cells fill the columns row by row; rows never split, the header comes back on each page.</summary>
internal sealed class Tableau : Element
{
    public readonly List<(bool Relative, float V)> Colonnes = [];
    public readonly List<Conteneur> Entete = [], Cellules = [];

    public static ITableCellContainer Nouvelle(List<Conteneur> cellules) { var c = new Conteneur(); cellules.Add(c); return c; }

    public override List<Tranche> Decouper(float w, float h)
    {
        if (Colonnes.Count == 0) return [];
        float fixe = Colonnes.Where(c => !c.Relative).Sum(c => c.V), poids = Colonnes.Where(c => c.Relative).Sum(c => c.V);
        var l = Colonnes.Select(c => c.Relative ? Math.Max(0, w - fixe) * c.V / poids : c.V).ToArray();
        var x = l.Select((_, k) => l.Take(k).Sum()).ToArray();
        List<Tranche> Rangs(List<Conteneur> cs) =>
            [.. cs.Chunk(l.Length).Select(r => Tranche.Cote([.. r.Select((c, k) => (x[k], l[k], Tranche.Fondre(c.Decouper(l[k], Infini))))]))];
        var entete = Rangs(Entete);
        var corps = Rangs(Cellules);
        if (entete.Count > 0 && corps.Count > 0) entete[0].Besoin = entete.Sum(t => t.H) + corps[0].H;
        foreach (var t in corps) t.Entete = entete;
        return [.. entete, .. corps];
    }
}

internal enum Ajustement { Largeur, Aire, Hauteur }

internal sealed class Illustration(Image image) : Element
{
    public Ajustement Ajustement;

    private (float L, float H) Taille(float w, float h)
    {
        float s = w / image.Large;
        if (Ajustement != Ajustement.Largeur && float.IsFinite(h))
            s = Ajustement == Ajustement.Hauteur ? h / image.Haut : Math.Min(s, h / image.Haut);
        return (image.Large * s, image.Haut * s);
    }

    public override List<Tranche> Decouper(float w, float h)
    {
        var (l, ht) = Taille(w, h);
        return [new() { H = ht, Dessin = (g, r) => g.DrawImage(XImage.FromStream(new MemoryStream(image.Octets)), r.X, r.Y, l, ht) }];
    }
    public override float Largeur(float w, float h) => Taille(w, h).L;
}

internal sealed class Filet(float epaisseur) : Element
{
    public string Couleur = "#000000";
    public override List<Tranche> Decouper(float w, float h) => [new() { H = epaisseur, Dessin = (g, r) =>
        g.DrawLine(new XPen(Rendu.Couleur(Couleur), epaisseur), r.Left, r.Y + epaisseur / 2, r.Right, r.Y + epaisseur / 2) }];
}

internal sealed class Morceau(Func<string> texte)
{
    public readonly Func<string> Texte = texte;
    public TextStyle Style = new();
}

/// <summary>Spans broken into lines between words (inside a word too wide for a line); one slice a line.</summary>
internal sealed class Texte : Element
{
    public readonly List<Morceau> Morceaux = [];
    public TextStyle Style = new();
    public Morceau Ajouter(Func<string> t) { var m = new Morceau(t); Morceaux.Add(m); return m; }

    private sealed class Ligne
    {
        public readonly List<(float X, string S, TextStyle St)> Runs = [];
        public float Fin, Asc, Desc;
    }

    private List<Ligne> Lignes(float w)
    {
        var fond = Style.Sur(Rendu.Style);
        // Pieces: a word with its trailing blanks, or a line break; a line may break before a word
        // that follows a blank.
        var pieces = new List<(string S, TextStyle St, bool Coupe)>();
        bool blanc = true;
        foreach (var m in Morceaux)
            foreach (Match t in Regex.Matches(m.Texte(), @"\n|[^\S\n]+|\S+[^\S\n]*"))
            {
                pieces.Add((t.Value, m.Style.Sur(fond), blanc && !char.IsWhiteSpace(t.Value[0]) || t.Value == "\n"));
                blanc = char.IsWhiteSpace(t.Value[^1]);
            }

        var lignes = new List<Ligne>();
        var l = new Ligne();
        float x = 0;
        void Clore()
        {
            foreach (var st in l.Runs.Count > 0 ? l.Runs.Select(r => r.St) : [fond])
                (l.Asc, l.Desc) = (Math.Max(l.Asc, Rendu.Metriques(st).Asc), Math.Max(l.Desc, Rendu.Metriques(st).Desc));
            lignes.Add(l);
            (l, x) = (new Ligne(), 0);
        }
        void Poser(string s, TextStyle st)
        {
            if (l.Runs.Count > 0 && l.Runs[^1].St == st) l.Runs[^1] = (l.Runs[^1].X, l.Runs[^1].S + s, st);
            else l.Runs.Add((x, s, st));
            x += Rendu.Mesure(s, st);
            if (s.Trim() != "") l.Fin = x - Rendu.Mesure(s[s.TrimEnd().Length..], st);
        }

        for (int i = 0; i < pieces.Count;)
        {
            if (pieces[i].S == "\n") { Clore(); i++; continue; }
            int j = i + 1;
            while (j < pieces.Count && !pieces[j].Coupe) j++;
            var mot = pieces.GetRange(i, j - i);
            i = j;
            float utile = mot.Sum(p => Rendu.Mesure(p.S, p.St)) - Rendu.Mesure(mot[^1].S[mot[^1].S.TrimEnd().Length..], mot[^1].St);
            if (l.Runs.Count > 0 && x + utile > w) Clore();
            if (utile <= w)
                foreach (var p in mot) Poser(p.S, p.St);
            else
                foreach (var p in mot)
                    foreach (char c in p.S)
                    {
                        if (l.Runs.Count > 0 && !char.IsWhiteSpace(c) && x + Rendu.Mesure(c.ToString(), p.St) > w) Clore();
                        Poser(c.ToString(), p.St);
                    }
        }
        Clore();
        return lignes;
    }

    public override List<Tranche> Decouper(float w, float h) => [.. Lignes(w).Select(l => new Tranche
    {
        H = l.Asc + l.Desc,
        Dessin = (g, r) =>
        {
            foreach (var (x, s, st) in l.Runs)
            {
                g.DrawString(s, Rendu.Police(st), Rendu.Pinceau(st.Couleur!), r.X + x, r.Y + l.Asc, XStringFormats.BaseLineLeft);
                float t = st.Taille!.Value, y = (float)r.Y + l.Asc + t / 8;
                if (st.Souligne == true)
                    g.DrawLine(new XPen(Rendu.Couleur(st.Couleur!), t / 16), r.X + x, y, r.X + x + Rendu.Mesure(s.TrimEnd(), st), y);
            }
        },
    })];

    public override float Largeur(float w, float h) => Math.Min(w, Lignes(w).Max(l => l.Fin));
}

internal sealed class Feuille
{
    public PageSize Taille = PageSizes.A4;
    public float Marge;
    public string? Fond;
    public TextStyle Style = TextStyle.Defaut;
    public readonly Conteneur Contenu = new(), Pied = new();
}

/// <summary>Finds TrueType faces on the system for PDFsharp (DejaVu Sans, Liberation Sans, Arial).</summary>
internal sealed class Polices : IFontResolver
{
    private static readonly string[][] Familles =
    [
        ["DejaVuSans.ttf", "DejaVuSans-Bold.ttf", "DejaVuSans-Oblique.ttf", "DejaVuSans-BoldOblique.ttf"],
        ["LiberationSans-Regular.ttf", "LiberationSans-Bold.ttf", "LiberationSans-Italic.ttf", "LiberationSans-BoldItalic.ttf"],
        ["arial.ttf", "arialbd.ttf", "ariali.ttf", "arialbi.ttf"],
    ];
    private readonly string[] faces;

    private Polices()
    {
        var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        var trouves = new[] { "/usr/share/fonts", "/usr/local/share/fonts", Path.Combine(home, ".fonts"),
                Path.Combine(home, ".local/share/fonts"), Environment.GetFolderPath(Environment.SpecialFolder.Fonts) }
            .Where(d => d != "" && Directory.Exists(d))
            .SelectMany(d => Directory.EnumerateFiles(d, "*.ttf", SearchOption.AllDirectories))
            .GroupBy(f => Path.GetFileName(f), StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
        var famille = Familles.FirstOrDefault(f => trouves.ContainsKey(f[0]))
            ?? throw new InvalidOperationException("Aucune police TrueType (DejaVu Sans, Liberation Sans) : installer fonts-dejavu-core.");
        faces = [.. famille.Select(f => trouves.GetValueOrDefault(f) ?? trouves[famille[0]])];
    }

    public FontResolverInfo? ResolveTypeface(string famille, bool gras, bool italique) => new(faces[(gras ? 1 : 0) + (italique ? 2 : 0)]);
    public byte[]? GetFont(string face) => File.ReadAllBytes(face);

    public static void Installer()
    {
        lock (Familles)
            GlobalFontSettings.FontResolver ??= new Polices();
    }
}

internal static class Rendu
{
    [ThreadStatic] public static int Page, Total;
    [ThreadStatic] private static TextStyle? style;
    [ThreadStatic] private static XGraphics? mesure;
    private static readonly ConcurrentDictionary<(float, bool, bool), XFont> polices = new();

    /// <summary>The default text style of the page being laid out.</summary>
    public static TextStyle Style => style ?? TextStyle.Defaut;

    public static XColor Couleur(string s)
    {
        uint v = Convert.ToUInt32(s.TrimStart('#'), 16) | (s.Length > 7 ? 0 : 0xFF000000);
        return XColor.FromArgb((int)(v >> 24), (int)(v >> 16 & 255), (int)(v >> 8 & 255), (int)(v & 255));
    }
    public static XBrush Pinceau(string s) => new XSolidBrush(Couleur(s));

    public static XFont Police(TextStyle st) => polices.GetOrAdd((st.Taille!.Value, st.Gras == true, st.Italique == true), k =>
        new XFont("Texte", k.Item1, (k.Item2 ? XFontStyleEx.Bold : 0) | (k.Item3 ? XFontStyleEx.Italic : 0),
            new XPdfFontOptions(PdfFontEncoding.Unicode)));

    public static float Mesure(string s, TextStyle st) => s == "" ? 0 :
        (float)(mesure ??= XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards))
            .MeasureString(s, Police(st)).Width;

    public static (float Asc, float Desc) Metriques(TextStyle st)
    {
        var m = Police(st).Metrics;
        float t = st.Taille!.Value / m.UnitsPerEm;
        return (t * Math.Abs(m.Ascent), t * Math.Abs(m.Descent));
    }

    private sealed class Recueil : IDocumentContainer
    {
        public readonly List<Feuille> Feuilles = [];
        public void Page(Action<PageDescriptor> f) { var d = new PageDescriptor(); f(d); Feuilles.Add(d.Feuille); }
    }

    /// <summary>Paginates every page set first, so each footer knows the total, then draws.</summary>
    public static void Generer(IDocument document, Stream flux)
    {
        Polices.Installer();
        var recueil = new Recueil();
        document.Compose(recueil);
        var pages = new List<(Feuille F, List<(Tranche T, float Y)> Posees)>();
        foreach (var f in recueil.Feuilles)
        {
            (style, Page, Total) = (f.Style, 1, 1);
            float l = f.Taille.Width - 2 * f.Marge;
            float pied = Tranche.Fondre(f.Pied.Decouper(l, Element.Infini)).H;
            pages.AddRange(Paginer(f.Contenu.Decouper(l, Element.Infini), f.Taille.Height - 2 * f.Marge - pied).Select(p => (f, p)));
        }
        using var pdf = new PdfDocument();
        Total = pages.Count;
        foreach (var (f, posees) in pages)
        {
            (style, Page) = (f.Style, pdf.PageCount + 1);
            var page = pdf.AddPage();
            (page.Width, page.Height) = (XUnit.FromPoint(f.Taille.Width), XUnit.FromPoint(f.Taille.Height));
            using var g = XGraphics.FromPdfPage(page);
            if (f.Fond != null) g.DrawRectangle(Pinceau(f.Fond), 0, 0, f.Taille.Width, f.Taille.Height);
            float l = f.Taille.Width - 2 * f.Marge;
            foreach (var (t, y) in posees) t.Dessin(g, new XRect(f.Marge, f.Marge + y, l, t.H));
            var pied = Tranche.Fondre(f.Pied.Decouper(l, Element.Infini));
            pied.Dessin(g, new XRect(f.Marge, f.Taille.Height - f.Marge - pied.H, l, pied.H));
        }
        pdf.Save(flux, false);
        style = null;
    }

    /// <summary>Slices onto pages of the given height: a slice that would pass the bottom, or leave less
    /// room than it asks for, starts a new page, under the header of its table if it has one.</summary>
    private static List<List<(Tranche, float)>> Paginer(List<Tranche> ts, float haut)
    {
        var pages = new List<List<(Tranche, float)>> { new() };
        float y = 0;
        foreach (var t in ts)
        {
            if (pages[^1].Count > 0 && y + t.Avant + Math.Max(t.H, t.Besoin) > haut)
            {
                pages.Add([]);
                y = 0;
            }
            var p = pages[^1];
            if (p.Count == 0)
                foreach (var e in t.Entete ?? []) { p.Add((e, y)); y += e.H; }
            else
                y += t.Avant;
            p.Add((t, y));
            y += t.H;
        }
        return pages;
    }
}
