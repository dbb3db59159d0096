using System.ComponentModel;
using System.Globalization;
using SkiaSharp;

namespace DalsaLix.Services;

/// Helpers purs de la photo jointe à une ligne : format, date de la prise,
/// redimensionnement.
public static partial class PhotoLigne
{
    public const int CoteMax = 1200;

    private static readonly string[] Extensions = { ".jpg", ".jpeg", ".png", ".heic", ".heif" };

    public static bool EstPhoto(string chemin) =>
        Array.Exists(Extensions, e => e == Path.GetExtension(chemin).ToLowerInvariant());

    public static string? Format(string chemin) => Path.GetExtension(chemin).ToLowerInvariant() switch
    {
        ".jpg" or ".jpeg" => "jpeg",
        ".png" => "png",
        ".heic" or ".heif" => "heic",
        _ => null
    };

    /// HEIC sous Windows : le format n'y est pas pris en charge.
    public static bool HeicNonPris(string chemin) =>
        OperatingSystem.IsWindows()
        && Path.GetExtension(chemin).ToLowerInvariant() is ".heic" or ".heif";

    public static string Extension(string format) => format == "jpeg" ? "jpg" : format;

    /// Date de prise de vue : propriété « creation » lue via sips (macOS, -g) — la date du
    /// fichier sert de repli, tout échec du processus revient au même.
    public static DateTime DatePrise(string chemin)
    {
        try
        {
            using var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(
                "/usr/bin/sips", new[] { "-g", "creation", chemin })
            { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false });
            // Output is read before waiting, so a full pipe cannot block sips; the wait is capped
            // at ten seconds.
            string sortie = process?.StandardOutput.ReadToEnd() ?? "";
            process?.WaitForExit(10_000);

            string? ligne = sortie.Split('\n').FirstOrDefault(l => l.TrimStart().StartsWith("creation:"));
            // sips prints the date as "yyyy:MM:dd HH:mm:ss"; only the first colon separates the
            // key from the value.
            if (ligne != null && DateTime.TryParseExact(
                    ligne.Split(':', 2)[1].Trim(), "yyyy:MM:dd HH:mm:ss",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime prise))
                return prise;
        }
        catch (Exception e) when (e is IOException or Win32Exception or InvalidOperationException) { }
        return File.GetLastWriteTime(chemin);
    }

    /// Octets d'une photo à réduire : écrits dans un fichier temporaire, réduits comme un
    /// fichier, puis le fichier temporaire est supprimé.
    public static byte[]? ReduireOctets(byte[] octets, string format, int coteMax)
    {
        string chemin = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "." + Extension(format));
        try
        {
            File.WriteAllBytes(chemin, octets);
            return Reduire(chemin, coteMax);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException) { return null; }
        finally { File.Delete(chemin); }
    }

    /// Une photo réduite à coteMax sur son plus grand côté, tournée selon son
    /// orientation EXIF, en JPEG ; null pour un fichier que SkiaSharp ne sait pas lire.
    public static byte[]? Reduire(string chemin, int coteMax)
    {
        using var codec = SKCodec.Create(chemin);
        if (codec is null) return null;
        using var image = SKBitmap.Decode(codec);
        return image is null ? null : Encoder(image, codec.EncodedOrigin, coteMax);
    }

    private static byte[] Encoder(SKBitmap image, SKEncodedOrigin origine, int coteMax)
    {
        // Les pixels sont bruts : on tourne selon l'orientation EXIF
        // (seules les trois rotations nous intéressent).
        int angle = origine switch
        {
            SKEncodedOrigin.BottomRight => 180,
            SKEncodedOrigin.RightTop => 90,
            SKEncodedOrigin.LeftBottom => 270,
            _ => 0
        };
        // A quarter turn swaps width and height of the output.
        bool echange = angle is 90 or 270;
        int largeur = echange ? image.Height : image.Width;
        int hauteur = echange ? image.Width : image.Height;

        // Never upscales: the factor is capped at 1 and shrinks the longer side of the rotated
        // image to coteMax, e.g. 4000x3000 with coteMax 1200 gives 0.3, so 1200x900.
        float facteur = Math.Min(1f, (float)coteMax / Math.Max(largeur, hauteur));
        // At least one pixel per side, so a very thin image never yields a zero-sized bitmap.
        int w = Math.Max(1, (int)Math.Round(largeur * facteur));
        int h = Math.Max(1, (int)Math.Round(hauteur * facteur));

        using var sortie = new SKBitmap(w, h, false);
        using (var canvas = new SKCanvas(sortie))
        {
            // JPEG has no alpha, so transparent PNG pixels come out white instead of black.
            canvas.Clear(SKColors.White);
            // Order matters: move to the output centre, rotate, then scale, so the source drawn
            // centred on the origin ends up rotated about its middle and filling the swapped
            // output.
            canvas.Translate(w / 2f, h / 2f);
            canvas.RotateDegrees(angle);
            canvas.Scale(facteur);
            using var source = SKImage.FromBitmap(image);
            // The source rectangle keeps the unrotated width and height; the canvas transform
            // turns and shrinks it.
            canvas.DrawImage(source, new SKRect(-image.Width / 2f, -image.Height / 2f, image.Width / 2f, image.Height / 2f),
                new SKSamplingOptions(SKCubicResampler.Mitchell));
        }
        using var data = SKImage.FromBitmap(sortie).Encode(SKEncodedImageFormat.Jpeg, 82);
        return data.ToArray();
    }
}
