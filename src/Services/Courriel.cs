using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Text;
using System.Text.RegularExpressions;

namespace DalsaLix.Services;

public record PieceJointe(string Nom, byte[] Contenu);

/// <summary>
/// Construction des messages (corps → courriel avec logo) et analyse des erreurs d'envoi.
/// </summary>
public static class Courriel
{
    /// Corps texte → HTML : liens cliquables et retours lignes, pastille logo + texte.
    internal static string Html(string corps)
    {
        // hauteur de ligne en pixels, reprise par l'attribut height et par le CSS du logo
        const int hauteurLigne = 20;
        // Line endings are unified first so the "\n\n" search and the line count also work on CRLF
        // text, and trailing blank lines are trimmed so the last paragraph is never empty.
        string t = corps.Replace("\r\n", "\n").TrimEnd();
        // le dernier paragraphe va dans la pastille, ce qui le précède passe avant
        int sep = t.LastIndexOf("\n\n", StringComparison.Ordinal);
        string resume = sep < 0 ? "" : Bloc(t[..sep]) + "<br><br>";
        // Without a blank line the whole text goes into the pastille and the part before it stays
        // empty.
        string pastille = sep < 0 ? t : t[(sep + 2)..];
        // ~20 px par ligne, logo plafonné à 4 lignes
        int hauteurLogo = Math.Min(pastille.Count(c => c == '\n') + 1, 4) * hauteurLigne - 4;
        // The text is HTML-encoded before links are found, so a link ends at whitespace or at the
        // start of a tag, and an encoded & stays valid inside href.
        string Bloc(string t) => Regex.Replace(
            WebUtility.HtmlEncode(t),
            @"https?://[^\s<]+",
            m => $"<a href=\"{m.Value}\">{m.Value}</a>").Replace("\n", "<br>");
        // The logo height follows the pastille's line count. Two lines give 2 * 20 - 4 = 36 px,
        // and five or more lines are capped at 4 * 20 - 4 = 76 px.
        return $"<div style=\"font-family:-apple-system,Helvetica,Arial,sans-serif;font-size:14px;line-height:{hauteurLigne}px\">{resume}" +
               $"<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr>" +
               $"<td valign=\"middle\" style=\"padding-right:12px\"><img src=\"cid:logo\" alt=\"\" height=\"{hauteurLogo}\" style=\"display:block;height:{hauteurLogo}px;width:auto\"></td>" +
               $"<td valign=\"middle\" style=\"line-height:{hauteurLigne}px\">{Bloc(pastille)}</td></tr></table></div>";
    }

    /// PNG et JPEG seulement, reconnus à leur signature.
    internal static string? TypeImage(byte[] o)
    {
        // List patterns need at least that many bytes, so a shorter array yields null.
        if (o is [137, 80, 78, 71, ..]) return "image/png";
        if (o is [255, 216, 255, ..]) return "image/jpeg";
        return null;
    }

    // Pièce jointe via MemoryStream.
    // Un .ics porte le paramètre method : CANCEL pour une annulation, REQUEST sinon.
    private static Attachment PieceJointeMail(PieceJointe p)
    {
        if (!p.Nom.EndsWith(".ics", StringComparison.OrdinalIgnoreCase)) return new Attachment(new MemoryStream(p.Contenu), p.Nom);
        var ct = new ContentType("text/calendar") { CharSet = "utf-8", Name = p.Nom };
        // The check is case-sensitive and looks at the whole file, not only the METHOD line.
        ct.Parameters["method"] = Encoding.UTF8.GetString(p.Contenu).Contains("METHOD:CANCEL") ? "CANCEL" : "REQUEST";
        return new Attachment(new MemoryStream(p.Contenu), ct);
    }

    public static MailMessage Composer(string expediteur, IReadOnlyList<string> a, string objet, string corps,
        IReadOnlyList<PieceJointe>? pieces = null, byte[]? logo = null, string? repondreA = null)
    {
        var m = new MailMessage { From = new MailAddress(expediteur), Subject = objet, Body = corps };
        if (repondreA != null) m.ReplyToList.Add(repondreA);
        // An address that cannot be parsed throws FormatException, which ErreurDeDestinataire
        // counts as a recipient error.
        foreach (var d in a) m.To.Add(d);
        foreach (var p in pieces ?? []) m.Attachments.Add(PieceJointeMail(p));
        // Without a logo, or with one that is neither PNG nor JPEG, the message stays plain text
        // only.
        if (logo != null && TypeImage(logo) is { } type)
        {
            var view = AlternateView.CreateAlternateViewFromString(Html(corps), Encoding.UTF8, "text/html");
            // The ContentId must match the "cid:logo" reference that Html writes.
            view.LinkedResources.Add(new LinkedResource(new MemoryStream(logo), type) { ContentId = "logo" });
            m.AlternateViews.Add(view); // un seul AlternateView = multipart/alternative implicite
        }
        return m;
    }

    /// Trim, validation, dédoublonnage insensible à la casse (ordre conservé).
    public static List<string> Adresses(IEnumerable<string> emails) =>
        [.. emails.Select(e => e?.Trim() ?? "")
            .Where(e => e != "" && MailAddress.TryCreate(e, out _))
            .DistinctBy(e => e.ToLowerInvariant())];

    /// Destinataires refusés par le serveur SMTP.
    public static List<string> AdressesRefusees(Exception e) => e switch
    {
        SmtpFailedRecipientsException f     => [.. f.InnerExceptions.Select(x => x.FailedRecipient ?? "?")],
        SmtpFailedRecipientException one    => [one.FailedRecipient ?? "?"],
        _                                   => []
    };

    /// Adresse mal formée ou destinataire refusé par le serveur.
    public static bool ErreurDeDestinataire(Exception e) => e is FormatException or SmtpFailedRecipientException;
}
