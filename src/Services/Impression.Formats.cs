using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// Impression HTML : le document s'enregistre en fichier temporaire, puis on
/// demande à l'OS de l'ouvrir. La boîte d'impression du navigateur prend le
/// relais, on laisse l'utilisateur choisir l'imprimante.
/// </summary>
public static class Impression
{
    /// <summary>
    /// Le français sépare les milliers par une espace fine (U+202F), que les polices
    /// des moteurs d'impression affichent trop étroite pour compter ses chiffres —
    /// <c>1202,00 €</c> pour <c>12 020,00 €</c>. Espace insécable ordinaire à la place :
    /// elle garde sa chasse naturelle.
    /// </summary>
    private static readonly System.Globalization.CultureInfo Fr
        = Langues.SansEspaceFine(System.Globalization.CultureInfo.GetCultureInfo("fr-FR"));

    /// <summary>
    /// Contact block as HTML: bold name, then the non-empty lines joined with &lt;br&gt;, each one
    /// escaped.
    /// </summary>
    public static string Coordonnees(Tiers t, string? langue = null)
        => Coordonnees(t.ToString(), t.Adresse, t.CodePostal, t.Ville, t.Pays,
                       t.NumeroFiscal, t.Telephone, t.Email, langue);
    public static string Coordonnees(Societe s, string? langue = null)
        => Coordonnees(s.Nom, s.Adresse, s.CodePostal, s.Ville, s.Pays,
                       s.NumeroFiscal, s.Telephone, s.Email, langue);

    /// <summary>
    /// Name and lines pass through E, so user data cannot add markup.
    /// </summary>
    private static string Coordonnees(string nom, string adresse, string cp, string ville,
                                      string pays, string nif, string tel, string email,
                                      string? langue)
        => $"<b>{E(nom)}</b><br>" +
           string.Join("<br>", Lignes(adresse, cp, ville, pays, nif, tel, email, langue)
               .Select(E));

    /// <summary>
    /// Les mêmes coordonnées, en texte brut pour un PDF. Le pays y figure dans la
    /// langue du document : un bloc destiné à un client anglais ne peut pas porter
    /// « FRANCE ».
    /// </summary>
    public static List<string> LignesCoordonnees(Tiers t, string langue)
        => Lignes(t.Adresse, t.CodePostal, t.Ville, t.Pays,
                  t.NumeroFiscal, t.Telephone, t.Email, langue);
    public static List<string> LignesCoordonnees(Societe s, string langue)
        => Lignes(s.Adresse, s.CodePostal, s.Ville, s.Pays,
                  s.NumeroFiscal, s.Telephone, s.Email, langue);

    /// <summary>
    /// Without a language, the UI culture's two-letter code is used. Empty entries are dropped
    /// after trimming, so a missing postcode and city leave no blank line, and a blank tax number
    /// or phone drops its label too.
    /// </summary>
    private static List<string> Lignes(string adresse, string cp, string ville, string pays,
                                       string nif, string tel, string email, string? langue)
    {
        langue ??= System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        return new[]
        {
            adresse,
            $"{cp} {ville}".Trim(),
            Pays(pays, langue),
            nif is ""   ? "" : Langues.Deux(Langues.Texte("Imp_NumFiscal", langue), langue) + nif,
            tel is ""   ? "" : Langues.Deux(Langues.Texte("Imp_Tel", langue), langue) + tel,
            email,
        }
        .Select(l => l.Trim())
        .Where(l => l != "")
        .ToList();
    }

    /// <summary>
    /// Le nom affiché d'un pays. Les fiches portent le code ISO, stable d'une saisie
    /// à l'autre ; le document porte le nom, qu'il faut écrire dans la langue du client.
    /// </summary>
    public static string Pays(string pays, string langue) => ListePays.Nom(pays, langue);

    /// <summary>
    /// Escapes first, then turns line breaks into &lt;br&gt;. Reversing the order would escape the
    /// inserted tags. Null gives an empty string.
    /// </summary>
    public static string E(string texte) => System.Net.WebUtility.HtmlEncode(texte ?? "").Replace("\n", "<br>");

    /// <summary>
    /// Un texte saisi par l'utilisateur devient du HTML, mais lui-même ne peut pas
    /// écrire de balise — ni casser la mise en page, ni entraîner du code. Les
    /// marqueurs d'emphase deviennent des balises d'emphase ; un texte sans marqueur
    /// ne perd strictement rien.
    /// </summary>
    public static string EnForme(string texte)
        => string.Concat(MiseEnForme.Decouper(texte).Select(m =>
        {
            // Each segment is escaped before the emphasis tags wrap it. Nesting runs underline,
            // then italic, then bold on the outside.
            string h = E(m.Texte);
            if (m.Souligne) h = $"<u>{h}</u>";
            if (m.Italique) h = $"<em>{h}</em>";
            if (m.Gras) h = $"<strong>{h}</strong>";
            return h;
        }));

    /// <summary>
    /// Le montant dans la culture de l'interface quand l'application parle sa langue,
    /// en français sinon.
    /// </summary>
    public static string Euro(decimal m)
        => m.ToString("N2", Langues.Courante == System.Globalization.CultureInfo.CurrentUICulture
                            .TwoLetterISOLanguageName
                            ? System.Globalization.CultureInfo.CurrentUICulture : Fr) + " €";

    /// <summary>Toujours en français, quelle que soit la langue de l'application.</summary>
    public static string EuroFr(decimal m) => m.ToString("N2", Fr) + " €";

    /// <summary>
    /// The format is fixed at day/month/year whatever the culture. Null gives an empty string.
    /// </summary>
    public static string Date(DateTime? d) => d?.ToString("dd/MM/yyyy") ?? "";

    /// <summary>
    /// Headers are escaped here, but cells are written as given. Callers pass cells that are
    /// already HTML, such as E output or EnForme.
    /// </summary>
    public static string Tableau(string[] entetes, IEnumerable<string[]> lignes)
    {
        var html = new System.Text.StringBuilder("<table><tr>");
        foreach (var e in entetes) html.Append($"<th>{E(e)}</th>");
        html.Append("</tr>");
        // Rows are not checked against the header count. A short row leaves the table ragged.
        foreach (var ligne in lignes)
            html.Append("<tr>").Append(string.Concat(ligne.Select(c => $"<td>{c}</td>"))).Append("</tr>");
        return html.Append("</table>").ToString();
    }

    public static void Imprimer(string titre, string corps)
    {
        // CreateDirectory does nothing when the folder already exists.
        string dossier = Path.Combine(Path.GetTempPath(), "DalsaLix");
        Directory.CreateDirectory(dossier);
        // The millisecond timestamp keeps two prints in the same second from overwriting each
        // other.
        string chemin = Path.Combine(dossier, $"impression-{DateTime.Now:yyyyMMdd-HHmmss-fff}.html");

        // The lang attribute follows the UI culture, not the document's language.
        string langue = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        File.WriteAllText(chemin,
            $"<!doctype html><html lang=\"{langue}\"><head><meta charset=\"utf-8\"><title>{E(titre)}</title>\n<style>\n" +
            "  body { font-family: -apple-system, Helvetica, sans-serif; font-size: 11pt; margin: 2cm; color: #111; }\n" +
            "  h1 { font-size: 18pt; margin: 0 0 4px; } h2 { font-size: 12pt; margin: 20px 0 6px; border-bottom: 1px solid #999; }\n" +
            "  table { width: 100%; border-collapse: collapse; margin-top: 6px; }\n" +
            "  th, td { border-bottom: 1px solid #ddd; padding: 4px 6px; text-align: left; vertical-align: top; }\n" +
            "  th { background: #f2f2f2; } td.n, th.n { text-align: right; }\n" +
            "  .entete { display: flex; justify-content: space-between; gap: 24px; }\n" +
            "  .totaux { margin-left: auto; width: 45%; } .totaux td:last-child { text-align: right; }\n" +
            "  .discret { color: #666; }\n" +
            "  @page { margin: 1.5cm; } @media print { body { margin: 0; } }\n" +
            $"</style></head>\n<body>{corps}\n<script>window.onload = () => window.print();</script></body></html>");
        // The script above opens the print dialog once the page loads. The temporary file is never
        // deleted here.
        Plateforme.OuvrirFichier(chemin);
    }
}
