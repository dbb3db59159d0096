// Stand-in for the .NET Tesseract wrapper (package not served by the registry): the members that
// DalsaLix's Services/OcrWindows.cs calls, doing the work with Debian's `tesseract` command
// (packages tesseract-ocr, tesseract-ocr-fra, -spa, -eng) and reading back its hOCR output.
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace Tesseract;

public enum EngineMode { Default = 3 }

public enum PageSegMode { SparseText = 11 }

public enum PageIteratorLevel { TextLine = 2, Word = 3 }

public readonly record struct Rect(int X1, int Y1, int X2, int Y2)
{
    public int Width => X2 - X1;
    public int Height => Y2 - Y1;
}

/// <summary>An image to read (PNG, JPEG… bytes), with its resolution in dots per inch.</summary>
public sealed class Pix : IDisposable
{
    internal readonly byte[] Octets;
    private Pix(byte[] octets) => Octets = octets;
    public int XRes { get; set; }
    public int YRes { get; set; }
    public static Pix LoadFromMemory(byte[] octets) => new(octets);
    public void Dispose() { }
}

public sealed class TesseractEngine : IDisposable
{
    private readonly string? donnees;
    private readonly string langues;
    private readonly EngineMode mode;

    /// <summary>The tessdata folder is used when it holds trained data; otherwise the system's.</summary>
    public TesseractEngine(string datapath, string language, EngineMode engineMode)
    {
        donnees = Directory.Exists(datapath) && Directory.EnumerateFiles(datapath, "*.traineddata").Any() ? datapath : null;
        (langues, mode) = (language, engineMode);
        Lancer(["--version"]);
    }

    public Page Process(Pix image, PageSegMode? pageSegMode = null)
    {
        var fichier = Path.Combine(Path.GetTempPath(), $"tesseract-{Guid.NewGuid():N}.img");
        File.WriteAllBytes(fichier, image.Octets);
        try
        {
            var args = new List<string> { fichier, "stdout", "-l", langues, "--oem", ((int)mode).ToString() };
            if (donnees != null) args.AddRange(["--tessdata-dir", donnees]);
            if (image.XRes > 0) args.AddRange(["--dpi", image.XRes.ToString()]);
            if (pageSegMode is { } psm) args.AddRange(["--psm", ((int)psm).ToString()]);
            args.Add("hocr");
            return new Page(Lancer(args));
        }
        finally
        {
            File.Delete(fichier);
        }
    }

    private static string Lancer(IEnumerable<string> args)
    {
        var info = new ProcessStartInfo("tesseract") { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var a in args) info.ArgumentList.Add(a);
        using var p = System.Diagnostics.Process.Start(info)!;
        var erreurs = p.StandardError.ReadToEndAsync();
        var sortie = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        if (p.ExitCode != 0)
            throw new InvalidOperationException("tesseract : " + erreurs.Result.Trim());
        return sortie;
    }

    public void Dispose() { }
}

/// <summary>The words read on one image, each with its box and its line's baseline.</summary>
public sealed class Page : IDisposable
{
    internal sealed record Mot(string Texte, Rect Boite, int Ligne, Rect Base);
    internal readonly List<Mot> Mots = [];

    /// <summary>hOCR: ocr_line (or header, caption…) spans hold "bbox x0 y0 x1 y1; baseline slope
    /// offset", their ocrx_word spans "bbox …"; the baseline is y1 + offset + slope·(x − x0).</summary>
    internal Page(string hocr)
    {
        var lecteur = XmlReader.Create(new StringReader(hocr), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore });
        var lignes = XDocument.Load(lecteur).Descendants()
            .Where(e => (string?)e.Attribute("class") is "ocr_line" or "ocr_header" or "ocr_caption" or "ocr_textfloat");
        int n = 0;
        foreach (var ligne in lignes)
        {
            var titre = (string?)ligne.Attribute("title") ?? "";
            var boite = Boite(titre);
            var b = Regex.Match(titre, @"baseline (-?[\d.]+) (-?[\d.]+)");
            double pente = b.Success ? double.Parse(b.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
            double decalage = b.Success ? double.Parse(b.Groups[2].Value, CultureInfo.InvariantCulture) : 0;
            var base_ = new Rect(boite.X1, (int)Math.Round(boite.Y2 + decalage),
                boite.X2, (int)Math.Round(boite.Y2 + decalage + pente * boite.Width));
            n++;
            foreach (var mot in ligne.Descendants().Where(e => (string?)e.Attribute("class") == "ocrx_word"))
                Mots.Add(new(mot.Value, Boite((string?)mot.Attribute("title") ?? ""), n, base_));
        }
    }

    private static Rect Boite(string titre)
    {
        var m = Regex.Match(titre, @"bbox (\d+) (\d+) (\d+) (\d+)");
        int V(int i) => m.Success ? int.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture) : 0;
        return new(V(1), V(2), V(3), V(4));
    }

    public ResultIterator GetIterator() => new(this);
    public void Dispose() { }
}

/// <summary>A cursor over the page's words: text and box are the word's, the baseline its line's.</summary>
public sealed class ResultIterator : IDisposable
{
    private readonly List<Page.Mot> mots;
    private int i;
    internal ResultIterator(Page page) => mots = page.Mots;

    private Page.Mot? Courant => i < mots.Count ? mots[i] : null;

    public void Begin() => i = 0;

    public bool Next(PageIteratorLevel niveau) => ++i < mots.Count;

    public bool IsAtBeginningOf(PageIteratorLevel niveau) =>
        Courant != null && (niveau == PageIteratorLevel.Word || i == 0 || mots[i - 1].Ligne != Courant.Ligne);

    public string? GetText(PageIteratorLevel niveau) => Courant?.Texte;

    public bool TryGetBoundingBox(PageIteratorLevel niveau, out Rect boite)
    {
        boite = Courant?.Boite ?? default;
        return Courant != null;
    }

    public bool TryGetBaseline(PageIteratorLevel niveau, out Rect ligneDeBase)
    {
        ligneDeBase = Courant?.Base ?? default;
        return Courant != null;
    }

    public void Dispose() { }
}
