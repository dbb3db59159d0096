using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;

namespace DalsaLix.Services;

/// <summary>
/// Post-lecture : repère le code devise dans les libellés financiers d'un PDF.
///
/// Compte les symboles € / $ / £ dans les libellés financiers : si les $ sont plus nombreux
/// que les €, retourne "USD" ; sinon, si les £ sont plus nombreux que les €, retourne "GBP" ;
/// tout autre cas retourne "" (non déterminé — l'appelant conserve alors l'extraction brute).
/// </summary>
public static partial class LecturePdfLocale
{
    static string Devise(List<string> textes)
    {
        // Sums every match across all texts, so a label holding two symbols counts twice.
        int Compte(System.Text.RegularExpressions.Regex re) =>
            textes.Sum(t => re.Matches(t).Count);

        var euro = Compte(ReEuro());
        var dol = Compte(ReDollar());
        var livre = Compte(ReLivre());

        // Dollars are tested before pounds, so 3 $, 5 £ and 1 € still gives "USD"; a tie with the
        // euro count never wins.
        if (dol > euro)
            return "USD";
        if (livre > euro)
            return "GBP";
        // An empty list leaves all counts at zero and ends here.
        return "";
    }

    // ==================================================================================
    // LECTURE DU PDF : les mots à leur place, rangée par rangée
    // ==================================================================================

    /// <summary>En deçà de ce nombre de caractères lisibles, le PDF n'est qu'une image.</summary>
    private const int LettresMin = 20;

    /// <summary>Les rangées de mots du PDF, de haut en bas et page après page. Un PDF illisible
    /// lève une <see cref="InvalidOperationException"/> ; un fichier absent, une <see cref="IOException"/>.</summary>
    public static List<Rangee> Rangees(string chemin)
    {
        using var doc = Ouvrir(() => PdfDocument.Open(chemin));
        return Rangees(doc);
    }

    /// <summary>Le texte du PDF, une rangée par ligne.</summary>
    public static string Texte(byte[] pdf)
    {
        using var doc = Ouvrir(() => PdfDocument.Open(pdf));
        return string.Join("\n", Rangees(doc).Select(r => r.Texte));
    }

    /// <summary>Vrai pour un PDF sans couche de texte (un scan) : il faut l'OCR pour le lire. Un
    /// fichier qui ne s'ouvre pas n'a pas de texte lisible non plus.</summary>
    public static bool EstImage(string chemin)
    {
        try
        {
            using var doc = PdfDocument.Open(chemin);
            return doc.GetPages().Sum(p => p.Letters.Count(l => !string.IsNullOrWhiteSpace(l.Value))) < LettresMin;
        }
        catch (Exception) { return true; }
    }

    /// <summary>PdfPig refuse un fichier qui n'est pas un PDF par ses propres exceptions : elles
    /// deviennent l'erreur « illisible » que les appelants attendent.</summary>
    private static PdfDocument Ouvrir(Func<PdfDocument> ouvrir)
    {
        try { return ouvrir(); }
        catch (Exception e) when (e is not (IOException or UnauthorizedAccessException))
        {
            throw new InvalidOperationException(T.Iem_Illisible, e);
        }
    }

    private static List<Rangee> Rangees(PdfDocument doc)
    {
        var rangees = new List<Rangee>();
        foreach (var page in doc.GetPages())
        {
            // Un mot se range par sa ligne de base ; le texte tourné (mentions en marge) est laissé.
            var mots = page.GetWords()
                .Where(m => m.TextOrientation == TextOrientation.Horizontal && !string.IsNullOrWhiteSpace(m.Text))
                .Select(m => (Mot: m, Base: m.Letters[0].StartBaseLine.Y))
                .OrderByDescending(m => m.Base).ToList();
            var ligne = new List<Word>();
            double reference = 0, tolerance = 0;
            foreach (var (mot, baseMot) in mots)
            {
                // Deux mots sont de la même rangée quand leurs lignes de base diffèrent de moins
                // de 40 % de la hauteur du premier mot de la rangée.
                if (ligne.Count > 0 && reference - baseMot > tolerance)
                {
                    rangees.Add(RangeeDe(ligne, page.Number));
                    ligne = [];
                }
                if (ligne.Count == 0)
                {
                    reference = baseMot;
                    tolerance = Math.Max(1.5, 0.4 * mot.BoundingBox.Height);
                }
                ligne.Add(mot);
            }
            if (ligne.Count > 0) rangees.Add(RangeeDe(ligne, page.Number));
        }
        return rangees;
    }

    private static Rangee RangeeDe(List<Word> mots, int page) =>
        new(mots.OrderBy(m => m.BoundingBox.Left)
                .Select(m => new Cellule(m.Text, m.BoundingBox.Left) { Fin = m.BoundingBox.Right }).ToList())
        { Page = page, Haut = mots.Max(m => m.BoundingBox.Top) };

    // ==================================================================================
    // NOMBRES ET DATES
    // ==================================================================================

    /// <summary>Un nombre écrit à l'européenne ou à l'anglaise : « 1.234,56 », « 1 234,56 »,
    /// « 1,234.56 », « 12,5 », « 45,99- » (crédit), « (12,00) », avec ou sans symbole monétaire.
    /// Une virgule seule est toujours décimale ; un point seul suivi de trois chiffres sépare les
    /// milliers, sauf après un zéro (« 0.125 »). Null si le texte n'est pas un nombre.</summary>
    internal static decimal? Nombre(string texte)
    {
        var t = ReSymboles().Replace(texte, "").Replace('−', '-').Trim();
        var negatif = false;
        if (t.StartsWith('(') && t.EndsWith(')')) { negatif = true; t = t[1..^1]; }
        if (t.EndsWith('-')) { negatif = true; t = t[..^1]; }
        if (t.StartsWith('-')) { negatif = !negatif; t = t[1..]; }
        else if (t.StartsWith('+')) t = t[1..];
        if (!ReNombreBrut().IsMatch(t)) return null;
        t = t.Replace(" ", "").Replace("\u00a0", "").Replace("\u202f", "");
        int virgule = t.LastIndexOf(','), point = t.LastIndexOf('.');
        char? decimale = virgule >= 0 && point >= 0 ? (virgule > point ? ',' : '.')
            : virgule >= 0 ? (t.Count(c => c == ',') == 1 ? ',' : null)
            : point >= 0 && t.Count(c => c == '.') == 1 && (t.Length - point - 1 != 3 || t.StartsWith("0.")) ? '.'
            : null;
        // Les séparateurs de milliers tombent, la décimale devient un point.
        t = decimale is { } d
            ? t.Replace(d == ',' ? "." : ",", "").Replace(d, '.')
            : t.Replace(".", "").Replace(",", "");
        if (!decimal.TryParse(t, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var v)) return null;
        return negatif ? -v : v;
    }

    /// <summary>Un montant : un nombre à deux décimales exactement.</summary>
    internal static decimal? Montant(string texte) =>
        ReDeuxDecimales().IsMatch(ReSymboles().Replace(texte, "").Trim().TrimEnd('-', ')').TrimStart('(', '-', '+', '−').Trim())
            ? Nombre(texte) : null;

    /// <summary>La première date du texte, au format aaaa-mm-jj ; vide s'il n'y en a pas.
    /// Formes lues : 31/12/2024, 31-12-24, 31.12.2024, 2024-12-31, « 31 de diciembre de 2024 »,
    /// « 31 décembre 2024 », « 31-dic-2024 ».</summary>
    internal static string DateIso(string texte)
    {
        foreach (Match m in ReDate().Matches(texte))
        {
            int jour, mois, an;
            if (m.Groups["a4"].Success)
                (an, mois, jour) = (int.Parse(m.Groups["a4"].Value), int.Parse(m.Groups["m4"].Value), int.Parse(m.Groups["j4"].Value));
            else
            {
                jour = int.Parse(m.Groups["j"].Value);
                mois = m.Groups["m"].Success ? int.Parse(m.Groups["m"].Value) : MoisDuNom(m.Groups["nom"].Value);
                an = int.Parse(m.Groups["a"].Value);
                if (an < 100) an += 2000;
            }
            if (mois is >= 1 and <= 12 && an is >= 1990 and <= 2100 && jour >= 1 && jour <= DateTime.DaysInMonth(an, mois))
                return new DateTime(an, mois, jour).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
        return "";
    }

    /// <summary>Le jour d'une date aaaa-mm-jj ; null pour un texte vide.</summary>
    internal static DateTime? JourIso(string iso) =>
        iso == "" ? null : DateTime.ParseExact(iso, "yyyy-MM-dd", CultureInfo.InvariantCulture);

    /// <summary>Le mois d'un nom espagnol, français ou anglais, entier ou abrégé à trois lettres.</summary>
    private static int MoisDuNom(string nom)
    {
        var n = SansAccents(nom).ToLowerInvariant();
        string[][] mois =
        [
            ["ene", "jan"], ["feb", "fev"], ["mar"], ["abr", "avr", "apr"], ["may", "mai"], ["jun", "juin"],
            ["jul", "juil"], ["ago", "aou", "aug"], ["sep"], ["oct"], ["nov"], ["dic", "dec"],
        ];
        // « juin » et « juil » se départagent avant « jun »/« jul » : on essaie les plus longs d'abord.
        return Enumerable.Range(0, 12).SelectMany(i => mois[i].Select(p => (i, p)))
            .OrderByDescending(x => x.p.Length).Where(x => n.StartsWith(x.p)).Select(x => x.i + 1).FirstOrDefault();
    }

    /// <summary>Le texte sans ses accents (« Société » → « Societe »).</summary>
    internal static string SansAccents(string texte) =>
        new string(texte.Normalize(NormalizationForm.FormD)
            .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray())
            .Normalize(NormalizationForm.FormC);

    // ==================================================================================
    // EXPRESSIONS
    // ==================================================================================

    /// <summary>Le symbole ou le code de l'euro.</summary>
    [GeneratedRegex(@"€|\bEUR\b")] internal static partial Regex ReEuro();
    /// <summary>Le symbole ou le code du dollar (américain).</summary>
    [GeneratedRegex(@"\$|\bUSD\b")] internal static partial Regex ReDollar();
    /// <summary>Le symbole ou le code de la livre sterling.</summary>
    [GeneratedRegex(@"£|\bGBP\b")] internal static partial Regex ReLivre();

    /// <summary>Une ligne « Libellé : valeur » : le libellé (groupe 1) commence par une lettre et
    /// tient en quelques mots ; la valeur (groupe 2) peut être vide.</summary>
    [GeneratedRegex(@"^\s*(\p{L}[\p{L}\p{M}º°ª.'’/ -]{0,30}?)\s*:\s*(.*)$")] internal static partial Regex ReChamp();
    /// <summary>Un libellé de champ qui annonce un nom (de personne ou de société).</summary>
    [GeneratedRegex(@"^(?:nom|nombre|raz[oó]n\s+social|raison\s+sociale|soci[eé]t[eé]|empresa|entreprise|clientes?|client|fournisseur|proveedor|titular|denominaci[oó]n|name|company|customer|destinatario|destinataire|emisor|[ée]metteur|facturar\s+a|factur[ée]\s+[àa]|bill\s+to|att?n?)\b", RegexOptions.IgnoreCase)]
    internal static partial Regex ReChampNom();
    [GeneratedRegex(@"[\w.+-]+@[\w-]+(?:\.[\w-]+)+")] internal static partial Regex ReEmail();
    /// <summary>Un identifiant fiscal annoncé par son libellé (NIF, CIF, TVA, SIRET…) ; la valeur
    /// est le groupe 1.</summary>
    [GeneratedRegex(@"\b(?:N\.?\s?I\.?\s?F|C\.?\s?I\.?\s?F|N\.?\s?I\.?\s?E|D\.?\s?N\.?\s?I|VAT(?:\s+(?:No|Number|ID))?|(?:N[°º]\s*)?TVA(?:\s+intra(?:communautaire)?)?|SIRE[NT]|Tax\s+ID)\b\.?\s*(?:n[°º.]?\s*)?:?\s*((?:[A-Z]{2}[\s.-]?)?[A-Z0-9](?:[\s.-]?[A-Z0-9]){6,16})", RegexOptions.IgnoreCase)]
    internal static partial Regex ReNif();
    /// <summary>Un identifiant fiscal sans libellé : CIF, DNI ou NIE espagnols, éventuellement
    /// précédés de ES, numéro de TVA français.</summary>
    [GeneratedRegex(@"(?<![\w])(?:(?:ES[\s-]?)?(?:[ABCDEFGHJNPQRSUVW][\s.-]?\d{2}[\s.]?\d{3}[\s.]?\d{2}[\s.-]?[\dA-J]|\d{8}[\s-]?[A-Z]|[XYZ][\s-]?\d{7}[\s-]?[A-Z])|FR[\s]?[0-9A-Z]{2}[\s]?\d{3}[\s]?\d{3}[\s]?\d{3})(?![\w])")]
    internal static partial Regex ReNifSeul();
    /// <summary>Un nom de pays seul, comme il finit une adresse.</summary>
    [GeneratedRegex(@"^\s*(?:Espa[ñn]a|Spain|Espagne|France|Francia|Portugal|Andorr[ae]|Itali[ae]|Italy|Alemania|Allemagne|Germany|Deutschland|B[ée]lgica|Belgique|Belgium|Suisse|Suiza|Switzerland|Royaume-Uni|Reino Unido|United Kingdom|Luxemb(?:ourg|urgo)|Maroc|Marruecos|Morocco|Pays-Bas|Pa[ií]ses Bajos|Netherlands|Irland[ae]|Ireland|Estados Unidos|[ÉE]tats-Unis|United States)\s*\.?\s*$", RegexOptions.IgnoreCase)]
    internal static partial Regex RePays();
    [GeneratedRegex(@"\b(?:https?://|www\.)\S+|(?<![@\w.])[\w-]{2,}\.(?:com|es|fr|net|org|eu|cat|info)\b(?![@.\w])", RegexOptions.IgnoreCase)]
    internal static partial Regex ReSiteWeb();
    /// <summary>Un numéro de téléphone : annoncé par son libellé, ou d'au moins neuf chiffres
    /// (« +34 912 345 678 », « 01 23 45 67 89 ») ; le numéro est le groupe 1.</summary>
    [GeneratedRegex(@"(?:\b(?:t[ée]l[ée]?\w*|tlf|tfno|telf|phone|m[óo]vil|mobile|portable|fax)\b\.?\s*:?\s*(\+?[\d().\s-]{6,}\d)|(?<![\w.,+])(\+\d{2,3}[\s.]?(?:\d[\s.-]?){7,10}\d|(?:\d[\s.-]?){8,10}\d)(?![\w,]))", RegexOptions.IgnoreCase)]
    internal static partial Regex ReTelephone();

    [GeneratedRegex(@"[€$£]|\b(?:EUR|USD|GBP)\b|%")] private static partial Regex ReSymboles();
    [GeneratedRegex(@"^\d{1,3}(?:[.,\s\u00a0\u202f]\d{3})*(?:[.,]\d+)?$|^\d+(?:[.,]\d+)?$")] private static partial Regex ReNombreBrut();
    [GeneratedRegex(@"^[\d.,\s\u00a0\u202f]*\d[.,]\d\d$")] private static partial Regex ReDeuxDecimales();
    [GeneratedRegex(@"(?<![\d])(?:(?<a4>20\d\d|19\d\d)-(?<m4>\d\d)-(?<j4>\d\d)|(?<j>\d{1,2})[/.-](?<m>\d{1,2})[/.-](?<a>\d{4}|\d{2})(?!\d)|(?<j>\d{1,2})(?:\s+de)?[\s-]+(?<nom>(?:ene|feb|f[ée]v|mar|abr|avr|apr|may|mai|jun|jui|jul|ago|ao[uû]|aug|sep|oct|nov|dic|d[ée]c)\p{L}*)\.?(?:\s+de)?[\s-]+(?<a>\d{4}|\d{2})(?!\d))", RegexOptions.IgnoreCase)]
    private static partial Regex ReDate();
}

