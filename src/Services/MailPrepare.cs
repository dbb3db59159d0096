using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Input.Platform;
using MimeKit;

namespace DalsaLix.Services;

/// <summary>Le courriel pré-rempli, fichiers en pièces jointes. Windows l'ouvre
/// dans le client par défaut sous forme de .eml ; macOS passe par le service de
/// partage Mail du système.</summary>
public static class MailPrepare
{
    /// <returns>true : le courriel est ouvert. False : l'appelant passe au
    /// <see cref="Repli"/>.</returns>
    public static bool Ouvrir(string a, string objet, string corps,
        IReadOnlyList<string> fichiers)
    {
        if (OperatingSystem.IsWindows())
        {
            // Every message gets its own subfolder under one shared folder, so two messages never
            // overwrite each other's file while the mail client still holds them.
            var depot = Path.Combine(Path.GetTempPath(), "TelvavelERP-mail");
            // Cleanup runs before each new message, so old messages are only removed when another
            // one is prepared.
            Nettoyer(depot);
            Plateforme.OuvrirFichier(EcrireEml(a, objet, corps, fichiers,
                Path.Combine(depot, Guid.NewGuid().ToString("N"))));
            return true;
        }
        return OperatingSystem.IsMacOS() && ComposerMac(a, objet, corps, fichiers);
    }

    /// <summary>Supprime les courriels préparés depuis plus de vingt-quatre heures.</summary>
    private static void Nettoyer(string dossier)
    {
        if (!Directory.Exists(dossier)) return;
        foreach (var vieux in Directory.GetDirectories(dossier)
                     .Where(d => Directory.GetCreationTime(d) < DateTime.Now.AddDays(-1)))
            try { Directory.Delete(vieux, true); }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            { /* encore en cours d'usage */ }
    }

    /// <summary>L'EML non envoyé (X-Unsent), bâti par MimeKit avec ses pièces
    /// jointes, écrit dans le dossier donné.</summary>
    public static string EcrireEml(string a, string objet, string corps,
        IReadOnlyList<string> fichiers, string dossier)
    {
        var message = new MimeMessage { Subject = objet };
        // Parse throws on a malformed address, so an invalid recipient fails before anything is
        // written.
        message.To.Add(MailboxAddress.Parse(a));
        // X-Unsent makes clients open the file as a draft to edit and send, not as a received
        // message.
        message.Headers.Add("X-Unsent", "1");
        var contenu = new BodyBuilder { TextBody = corps };
        foreach (var f in fichiers)
            contenu.Attachments.Add(f);
        message.Body = contenu.ToMessageBody();
        Directory.CreateDirectory(dossier);
        var chemin = Path.Combine(dossier, "TelvavelERP.eml");
        message.WriteTo(chemin);
        return chemin;
    }

    /// <summary>Le service de composition Mail du système, ouvert avec le
    /// destinataire, l'objet, le corps et les fichiers ; false s'il est absent ou
    /// ne peut pas prendre ces éléments.</summary>
    private static bool ComposerMac(string a, string objet, string corps,
        IReadOnlyList<string> fichiers)
    {
        try
        {
            var service = PartageMac.Msg(PartageMac.objc_getClass("NSSharingService"),
                PartageMac.Sel("sharingServiceNamed:"),
                PartageMac.Texte("com.apple.share.Mail.compose"));
            // Zero means the Mail sharing service is not available, and the caller falls back.
            if (service == 0) return false;
            var contenu = PartageMac.Msg(PartageMac.objc_getClass("NSMutableArray"),
                PartageMac.Sel("array"));
            // The body goes in as the first shared item, before the files; the subject and
            // recipients are set separately.
            PartageMac.Msg(contenu, PartageMac.Sel("addObject:"), PartageMac.Texte(corps));
            foreach (var f in fichiers)
                PartageMac.Msg(contenu, PartageMac.Sel("addObject:"), PartageMac.Url(f));
            // Checked before retaining or setting recipients, so a refusal leaves nothing to undo.
            if (!PartageMac.MsgBool(service, PartageMac.Sel("canPerformWithItems:"), contenu))
                return false;
            PartageMac.Msg(service, PartageMac.Sel("retain"));   // voir PartageMac
            var destinataires = PartageMac.Msg(PartageMac.objc_getClass("NSMutableArray"),
                PartageMac.Sel("array"));
            PartageMac.Msg(destinataires, PartageMac.Sel("addObject:"), PartageMac.Texte(a));
            PartageMac.Msg(service, PartageMac.Sel("setRecipients:"), destinataires);
            PartageMac.Msg(service, PartageMac.Sel("setSubject:"), PartageMac.Texte(objet));
            PartageMac.Msg(service, PartageMac.Sel("performWithItems:"), contenu);
            return true;
        }
        catch (Exception e) when (e is DllNotFoundException or EntryPointNotFoundException
                                      or InvalidOperationException)
        {
            return false;
        }
    }

    /// <summary>Le repli manuel : le premier fichier montré dans son dossier, le
    /// destinataire et les textes au presse-papiers, puis un message à
    /// l'utilisateur.</summary>
    public static async Task Repli(string a, IReadOnlyList<string> objets,
        IReadOnlyList<string> fichiers)
    {
        // Only the first file is shown; the others are expected in the same place.
        if (fichiers.Count > 0) Plateforme.MontrerDansDossier(fichiers[0]);
        if (Fenetres.Active()?.Clipboard is { } presse)
            await presse.SetTextAsync(string.Join(Environment.NewLine,
                new[] { a }.Concat(objets)));
        await Fenetres.Informer(T.Imail_Repli);
    }
}
