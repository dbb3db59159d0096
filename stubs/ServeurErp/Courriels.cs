// Stand-in for the ERP server: courriel/envoyer, the program's own Courriel composition sent with
// MailKit through the company's SMTP settings and its smtp_mot_de_passe secret.
using System.Net.Mail;
using System.Text.Json.Nodes;
using DalsaLix.Services;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using Npgsql;
using SmtpStatusCode = System.Net.Mail.SmtpStatusCode;

namespace ServeurErp;

public static class Courriels
{
    /// <summary>courriel/envoyer ; erreurs smtp_absent, smtp, destinataires, argument.</summary>
    public static async Task<JsonNode?> Envoyer(Appel a, JsonObject corps, NpgsqlConnection c, Fiches f)
    {
        var (smtp, motDePasse) = await Smtp(c, a.Societe(corps.Entier("societeId")));
        if (smtp is null) throw ErreurApi.Code("smtp_absent");
        try
        {
            using var m = Courriel.Composer(corps.TexteOuNull("expediteur") ?? smtp.Expediteur,
                [.. corps.Liste("a").Select(x => x!.GetValue<string>())], corps.Texte("objet"), corps.Texte("corps"),
                [.. corps.Liste("pieces").OfType<JsonObject>().Select(p => new PieceJointe(p.Texte("Nom"), p.Octets("Contenu")))],
                corps.OctetsOuNull("logo"), corps.TexteOuNull("repondreA"));
            await Envoyer(smtp, motDePasse, m);
        }
        catch (Exception e) when (Courriel.AdressesRefusees(e) is { Count: > 0 } refusees)
        {
            throw new ErreurApi(400, new() { ["code"] = "destinataires", ["refusees"] = new JsonArray([.. refusees.Select(x => JsonValue.Create(x))]) });
        }
        catch (FormatException e) { throw ErreurApi.Code("argument", e.Message); }
        catch (SmtpException e) { throw ErreurApi.Code("smtp", e.Message); }
        return null;
    }

    /// <summary>Les réglages SMTP de la société et son mot de passe ; rien sans serveur ni expéditeur.</summary>
    public static async Task<(ReglagesSmtp? Smtp, string MotDePasse)> Smtp(NpgsqlConnection c, int societe)
    {
        ReglagesSmtp? smtp = null;
        await using (var cmd = Fiches.Commande(c, "SELECT smtp_serveur, smtp_port, smtp_identifiant, smtp_expediteur FROM societe WHERE id = @s", ("s", societe)))
        await using (var r = await cmd.ExecuteReaderAsync())
            if (await r.ReadAsync() && r.GetString(0).Trim() != "" && r.GetString(3).Trim() != "")
                smtp = new(r.GetString(0).Trim(), r.GetInt32(1), r.GetString(2).Trim(), r.GetString(3).Trim());
        var motDePasse = await Fiches.Commande(c, "SELECT valeur FROM parametres_secrets WHERE societe_id = @s AND cle = 'smtp_mot_de_passe'",
            ("s", societe)).ExecuteScalarAsync() as string;
        return (smtp, motDePasse ?? "");
    }

    /// <summary>Envoie le message ; les échecs sont ceux de System.Net.Mail, que Courriel analyse :
    /// destinataires refusés (les autres l'ont reçu), SmtpException pour le reste.</summary>
    public static async Task Envoyer(ReglagesSmtp smtp, string motDePasse, MailMessage m)
    {
        using var message = MimeMessage.CreateFromMailMessage(m);
        using var client = new ClientSmtp();
        try
        {
            await client.ConnectAsync(smtp.Serveur, smtp.Port, SecureSocketOptions.Auto);
            if (smtp.Identifiant != "" && client.Capabilities.HasFlag(SmtpCapabilities.Authentication))
                await client.AuthenticateAsync(smtp.Identifiant, motDePasse);
            await client.SendAsync(message);
            await client.DisconnectAsync(true);
        }
        catch (Exception e) when (client.Refusees.Count == 0) { throw new SmtpException(e.Message, e); }
        catch (Exception) { /* les refus sont rendus ci-dessous */ }
        if (client.Refusees.Count == 1) throw new SmtpFailedRecipientException(SmtpStatusCode.MailboxUnavailable, client.Refusees[0]);
        if (client.Refusees.Count > 1)
            throw new SmtpFailedRecipientsException("Destinataires refusés",
                [.. client.Refusees.Select(x => new SmtpFailedRecipientException(SmtpStatusCode.MailboxUnavailable, x))]);
    }

    /// Retient les destinataires refusés au lieu d'arrêter l'envoi au premier.
    sealed class ClientSmtp : MailKit.Net.Smtp.SmtpClient
    {
        public List<string> Refusees { get; } = [];
        protected override void OnRecipientNotAccepted(MimeMessage message, MailboxAddress mailbox, SmtpResponse response)
            => Refusees.Add(mailbox.Address);
    }
}
