using System.Globalization;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;

namespace DalsaLix.Services;

/// <summary>Extrait les données structurées d'un PDF de facture. Un PDF textuel est
/// analysé localement. Un PDF image passe d'abord par l'OCR du serveur. Une facture
/// libellée en devise étrangère est convertie en euros au taux BCE de sa date.</summary>
public static class LecturePdf
{
    /// <summary>Lit la facture : <see cref="LecturePdfLocale"/> pour un PDF textuel,
    /// l'OCR du serveur pour un PDF image. Sur un bulletin de salaire, l'analyse
    /// locale lève <see cref="BulletinException" />.</summary>
    public static async Task<DonneesPdf> LireIci(string cheminPdf, IdentiteSociete? societe = null)
    {
        // A text PDF is analysed locally on a worker thread; an image PDF goes to server OCR, and
        // a null OCR result becomes an "unreadable" error rather than an empty invoice.
        DonneesPdf d;
        if (!LecturePdfLocale.EstImage(cheminPdf))
            d = await Task.Run(() => LireFacture(cheminPdf, societe));
        else
            d = await LireAvecOcr(cheminPdf, societe)
                ?? throw new InvalidOperationException(T.Iem_Illisible);
        // Conversion runs on both paths, so a foreign-currency invoice comes back in euros whether
        // it was read locally or by OCR.
        return await EnEuros(d);
    }

    /// <summary>Convertit une facture libellée en devise étrangère au taux BCE de
    /// sa date. Un taux introuvable laisse la facture inchangée, devise portée.</summary>
    private static async Task<DonneesPdf> EnEuros(DonneesPdf p)
    {
        (decimal Taux, DateTime Jour) t = default;
        var trouve = false;
        // An empty currency means the invoice is already in euros and no rate is fetched. An
        // unparseable date falls back to today's rate.
        if (p.Devise != "" && await TauxBce(p.Devise,
                Date(p.Date) ?? DateTime.Today) is { } n)
        {
            t = n;
            trouve = true;
        }
        // If no rate is found, the invoice is returned as read, still in its own currency.
        return trouve ? Convertir(p, t.Taux, t.Jour) : p;
    }

    /// <summary>Les montants et prix repassent en euros au taux fourni, montants
    /// arrondis à 2 décimales, prix à 6. Une note rappelle le taux et les totaux
    /// d'origine.</summary>
    public static DonneesPdf Convertir(DonneesPdf p, decimal taux, DateTime jour)
    {
        // The rate is units of currency per euro, so dividing gives euros. For example, 108.50 USD
        // at 1.0850 gives 100.00 €. Totals are rounded to cents and unit prices keep 6 decimals,
        // so line sums can differ slightly from the converted totals.
        decimal Mt(decimal v) => Math.Round(v / taux, 2);
        // The note is always written in French formatting, whatever the user's culture.
        var fr = CultureInfo.GetCultureInfo("fr-FR");
        return p with
        {
            Lignes = p.Lignes.Select(l => l with
                { PrixUnitaireHT = Math.Round(l.PrixUnitaireHT / taux, 6) }).ToList(),
            TotalHT = Mt(p.TotalHT),
            TotalTTC = Mt(p.TotalTTC),
            Especes = Mt(p.Especes),
            NoteDevise = $"Montants convertis de {p.Devise} en euros au taux BCE " +
                $"du {jour:dd/MM/yyyy} : 1 € = " +
                $"{taux.ToString("0.####", fr)} {p.Devise}. " +
                $"Facture d'origine : HT {p.TotalHT.ToString("N2", fr)} {p.Devise}, " +
                $"TTC {p.TotalTTC.ToString("N2", fr)} {p.Devise}."
        };
    }

    /// <summary>Le taux BCE de la devise au jour donné (au plus tard aujourd'hui),
    /// via le service public frankfurter, avec le jour de cotation retenu. Rien si
    /// le service ne répond pas ou ne connaît pas la devise.</summary>
    private static async Task<(decimal Taux, DateTime Jour)?> TauxBce(
        string devise, DateTime date)
    {
        try
        {
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
            // The service has no rate for future dates, so a future invoice date is clamped to
            // today.
            var jour = date > DateTime.Today ? DateTime.Today : date;
            using var doc = JsonDocument.Parse(await http.GetStringAsync(
                $"https://api.frankfurter.dev/v1/{jour:yyyy-MM-dd}?from=EUR&to={devise}"));
            // The currency code is used as the JSON key as given, so a code the service does not
            // return raises KeyNotFoundException and gives null.
            var taux = doc.RootElement.GetProperty("rates").GetProperty(devise).GetDecimal();
            // The service may quote a previous business day. The date it returns is kept, so the
            // note shows the rate's real date rather than the invoice date.
            var jourCote = DateTime.ParseExact(
                doc.RootElement.GetProperty("date").GetString()!, "yyyy-MM-dd",
                CultureInfo.InvariantCulture);
            // A zero or negative rate is treated as not found, which keeps the division in
            // Convertir away from zero.
            return taux > 0 ? (taux, jourCote) : null;
        }
        catch (Exception e) when (
            e is HttpRequestException or TaskCanceledException
               or JsonException or KeyNotFoundException or FormatException
               or InvalidOperationException)    // réseau, JSON, devise ou date absentes
        {
            return null;
        }
    }

    /// <summary>OCR d'un PDF image, en jusqu'à trois passages : normal ; agrandi
    /// s'il manque le numéro, la date ou le total ; épars (--psm 11) si la date
    /// manque encore.</summary>
    private static async Task<DonneesPdf?> LireAvecOcr(
        string cheminPdf, IdentiteSociete? societe)
    {
        // A failed first pass returns null at once; the larger and sparse passes are never tried
        // on a document the server could not render.
        var d = await LireOcr(cheminPdf, societe, false);
        if (d == null) return null;
        // This is taken before any merge: a larger pass is only preferred when the first found no
        // total at all.
        var sansTotal = d.TotalTTC == 0 && d.TotalHT == 0;
        var manque = d.Numero == "" || d.Date == "" || d.TotalTTC == 0;
        DonneesPdf? agrandi = null, epars = null;
        if (manque)
        {
            agrandi = await LireOcr(cheminPdf, societe, true);
            // From here, manque means "a larger result exists to merge", not "a field is missing".
            manque = agrandi != null;
        }
        if (manque)
        {
            // Le passage agrandi l'emporte s'il trouve un total là où le premier
            // n'en trouvait pas ; le numéro et la date manquants en sont complétés.
            d = ((sansTotal && (agrandi!.TotalTTC != 0 || agrandi.TotalHT != 0))
                    || (d.TotalTTC == 0 && agrandi!.TotalTTC != 0) ? agrandi : d)
                with { Numero = d.Numero != "" ? d.Numero : agrandi!.Numero,
                       Date = d.Date != "" ? d.Date : agrandi!.Date };
        }
        // The sparse pass only supplies the date; every other field stays from the earlier passes.
        if (d.Date == "") epars = await LireOcr(cheminPdf, societe, false, true);
        if (epars != null && epars.Date != "") d = d with { Date = epars.Date };
        return d;
    }

    /// <summary>Un passage d'OCR lu comme une facture ; rien si l'OCR échoue ou ne
    /// rend qu'une image. Un bulletin de salaire lève
    /// <see cref="BulletinException" /> ; les autres erreurs d'analyse ne donnent
    /// rien.</summary>
    private static async Task<DonneesPdf?> LireOcr(string cheminPdf,
        IdentiteSociete? societe, bool agrandi, bool epars = false)
    {
        var texte = await OcrLocal.Convertir(cheminPdf, agrandi, epars);
        if (texte == null) return null;
        try
        {
            // OCR output that still reads as an image means the server found no text, which counts
            // as an empty pass.
            return LecturePdfLocale.EstImage(texte) ? null
                : await Task.Run(() => LireFacture(texte, societe));
        }
        catch (Exception e) when (!(e is BulletinException))
        {
            return null;   // un passage sans résultat ne doit pas tout faire échouer
        }
        finally { File.Delete(texte); }
    }

    /// <summary>Analyse locale du texte d'un PDF. Un bulletin de salaire lève
    /// <see cref="BulletinException" />.</summary>
    private static DonneesPdf LireFacture(string chemin, IdentiteSociete? societe)
    {
        var rangees = LecturePdfLocale.Rangees(chemin);
        // The payslip check runs before invoice analysis, so a payslip never produces invoice
        // data.
        if (LecturePdfLocale.EstBulletin(rangees)) throw new BulletinException();
        return LecturePdfLocale.Analyser(rangees, societe);
    }

    /// <summary>Vrai pour un bulletin de salaire. Un PDF image passe par l'OCR du
    /// serveur ; un échec de l'OCR est présumé facture.</summary>
    public static async Task<bool> EstBulletin(string cheminPdf)
    {
        if (!LecturePdfLocale.EstImage(cheminPdf))
            return await Task.Run(() => LecturePdfLocale.EstBulletin(
                LecturePdfLocale.Rangees(cheminPdf)));
        string? rendu;
        try { rendu = await OcrLocal.Convertir(cheminPdf); }
        catch (LectureServeurException) { return false; }
        if (rendu == null) return false;
        try { return await Task.Run(() => LecturePdfLocale.EstBulletin(
            LecturePdfLocale.Rangees(rendu))); }
        finally { File.Delete(rendu); }
    }

    /// <summary>Lecture par le serveur : le PDF envoyé avec l'identité de la
    /// société, les données extraites en retour.</summary>
    public static Task<DonneesPdf> Lire(string cheminPdf, IdentiteSociete? societe = null) =>
        Task.Run(() => Api.Appeler<DonneesPdf>("lecture/pdf",
            new { pdfBase64 = File.ReadAllBytes(cheminPdf),
                  societe = societe ?? IdentiteSociete.De(Donnees.Societe) }));

    /// <summary>La date au format aaaa-mm-jj, ou rien.</summary>
    public static DateTime? Date(string texte) =>
        DateTime.TryParseExact(texte, "yyyy-MM-dd", null, DateTimeStyles.None, out var d)
            ? d : null;
}

/// <summary>L'OCR d'un PDF image (OcrWindows), avec un cache local des rendus
/// dans le dossier temporaire.</summary>
public static class OcrLocal
{
    /// <summary>Combien de rendus OCR le cache local garde.</summary>
    private const int Garder = 100;

    private static readonly Dictionary<string, string> dejaLus = new();
    private static readonly Queue<string> ordre = new();

    /// <summary>Nombre de passages réellement lancés à l'OCR.</summary>
    public static int Lancements { get; private set; }

    /// <summary>Le PDF rendu par l'OCR, dans un fichier temporaire que l'appelant
    /// supprime ; rien en cas d'échec. Un rendu déjà obtenu pour le même contenu et
    /// les mêmes options est repris du cache. <paramref name="epars"/> demande le
    /// rendu <c>--psm 11</c>. Une <see cref="LectureServeurException"/> remonte à
    /// l'appelant.</summary>
    public static async Task<string?> Convertir(string cheminPdf, bool agrandi = false,
        bool epars = false)
    {
        // L'empreinte porte les options : un rendu agrandi ou épars diffère du
        // rendu normal du même PDF.
        var sortie = Path.Combine(Path.GetTempPath(),
            $"DalsaLix-ocr-{Guid.NewGuid():N}.pdf");
        // The key is the file content, not its path, so a renamed or copied PDF still hits the
        // cache.
        var octet = await File.ReadAllBytesAsync(cheminPdf);
        var empreinte = Convert.ToHexString(SHA256.HashData(octet))
            + (agrandi ? "-300" : "") + (epars ? "-epars" : "");
        // The cached file is copied rather than returned, because the caller deletes what it
        // receives.
        lock (dejaLus)
            if (dejaLus.TryGetValue(empreinte, out var deja) && File.Exists(deja))
            {
                File.Copy(deja, sortie);
                return sortie;
            }
        try
        {
            // This counts OCR runs, including ones that fail; cache hits are
            // not counted.
            Lancements++;
            if (await Task.Run(() => OcrWindows.Convertir(cheminPdf, sortie, agrandi, epars))
                    && File.Exists(sortie))
            {
                Memoriser(empreinte, sortie);
                return sortie;
            }
        }
        catch (Exception e) when (!(e is LectureServeurException)) { }
        File.Delete(sortie);
        return null;
    }

    /// <summary>Garde une copie du rendu dans le cache, les plus anciens au-delà de
    /// <see cref="Garder"/> supprimés.</summary>
    private static void Memoriser(string empreinte, string sortie)
    {
        var garde = Path.Combine(Path.GetTempPath(),
            "DalsaLix-ocr-garde-" + empreinte + ".pdf");
        // The cache keeps its own copy, because the caller deletes the returned file.
        File.Copy(sortie, garde, true);
        lock (dejaLus)
        {
            // When the same content was rendered twice concurrently, only the first entry is
            // queued, so the queue never holds duplicate keys.
            if (dejaLus.TryAdd(empreinte, garde))
                ordre.Enqueue(empreinte);
            // Oldest first: once over 100 entries, the earliest renders lose both their entry and
            // their file.
            while (ordre.Count > Garder
                   && dejaLus.Remove(ordre.Dequeue(), out var ancien))
                File.Delete(ancien);
        }
    }
}

/// <summary>La lecture de documents par le serveur.</summary>
public static class LectureServeur
{
    /// <summary>Le délai d'attente d'une lecture par le serveur.</summary>
    public static TimeSpan AttenteMax
    {
        get => Api.AttenteLecture;
        set => Api.AttenteLecture = value;
    }
}

/// <summary>La lecture d'un document (facture, devis) impossible : le serveur ne
/// répond pas — injoignable, occupé (au-delà de <see cref="Api.AttenteLecture" />)
/// ou en erreur —, ou n'a rien tiré du document.</summary>
public class LectureServeurException : InvalidOperationException
{
    public LectureServeurException(string message) : base(message) { }
}
