using System.Text.RegularExpressions;
using System.Text.Json;
using Dapper;

namespace DalsaLix.Services;

/// Récupération des demandes de contact du formulaire du site : fichiers JSON
/// déposés chez OVH, relevés lancement par lancement. Chaque demande devient un
/// contact (origine « Site Internet ») et une affaire, avec le message comme
/// note de suivi ; les responsables de la société reçoivent une alerte, et le
/// visiteur un remerciement dans sa langue.
public static partial class MessagesSite
{
    /// La société qui reçoit les demandes du site, retrouvée par son nom.
    public const string Societe = "Telvavel Invest SL";

    /// L'origine déposée sur les contacts venus du site (référentiel origine_contact).
    public const string Origine = "Site Internet";

    /// Adresse d'envoi du remerciement, toujours jointe aux destinataires de l'alerte.
    public const string Destinataire = "contacto@telvavel.example";

    /// Le texte de la note de suivi qui trace l'envoi du remerciement.
    public const string TexteRemerciement = "Envoi de remerciement après la demande de contact";

    /// L'action « Contacter » est demandée à J+3.
    public const int DelaiJours = 3;

    /// Avertissement de cette action, en jours.
    public const int AvertissementJours = 1;

    /// <summary>
    /// Only names of this shape are fetched: eight digits, a dash, six digits, a dash, eight
    /// lowercase hex digits, then ".json". Any other file in the folder is never read or deleted.
    /// </summary>
    [GeneratedRegex(@"^\d{8}-\d{6}-[0-9a-f]{8}\.json$")]
    public static partial Regex NomValide();

    /// La demande lue sur un fichier déposé ; langue inconnue ramenée au français.
    /// Null pour un fichier qui n'est pas une demande (il reste chez OVH).
    public static MessageSite? Lire(string json)
    {
        // Malformed JSON gives null, like an invalid request, so the file stays on the server and
        // is reported again on every run.
        try
        {
            // Property names match whatever their case.
            var m = JsonSerializer.Deserialize<MessageSite>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            // Limits: email 1 to 200 characters and containing '@', message 1 to 5000, date
            // non-empty. The phone and language may be missing.
            if (m == null
                || m.Email is not { Length: > 0 and <= 200 }
                || m.Message is not { Length: > 0 and <= 5000 }
                || m.Date is not { Length: > 0 }
                || !m.Email.Contains('@'))
                return null;
            // Normalising here, before Texte, means the same file always produces the same note
            // text. A null phone becomes "" and any language other than fr, es or en becomes fr.
            return m with { Langue = m.Langue is "fr" or "es" or "en" ? m.Langue : "fr", Telephone = (m.Telephone ?? "").Trim() };
        }
        catch (JsonException) { return null; }
    }

    /// Le texte de la première note de suivi, qui sert aussi à reconnaître un
    /// message déjà en base.
    public static string Texte(MessageSite m) =>
        $"Contacter : message reçu sur le site le {m.Date} (langue : {m.Langue})."
        + (m.Telephone == "" ? "" : $"\nTéléphone : {m.Telephone}")
        + $"\nEmail : {m.Email}\n\n{m.Message}";

    /// Les responsables de la société à alerter ; le destinataire par défaut est
    /// toujours joint, en tête.
    public static IReadOnlyList<string> DestinatairesAlerte(Npgsql.NpgsqlConnection c, int societeId)
    {
        // Destinataire is prepended before deduplication, so it stays first.
        var emails = new List<string>();
        emails.AddRange(c.Query<string>(
            "SELECT email FROM responsable WHERE societe_id = @societeId AND trim(email) <> '' ORDER BY nom",
            new { societeId }).Select(e => e.Trim()).Prepend(Destinataire));
        // Distinct keeps the first occurrence and ignores case. Two responsables whose emails
        // differ only in case give one recipient.
        return emails.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
    }

    /// L'email d'alerte pour un message reçu sur le site : sujet et corps.
    public static (string Sujet, string Corps) Email(MessageSite m, MessageEnregistre e)
    {
        // The subject flags only a new contact. The body distinguishes all three outcomes.
        string sujet = $"[Site] Message de {m.Email}" + (e.NouveauContact ? " (nouveau contact)" : "");
        string corps =
            $"Message reçu sur telvavel.example le {m.Date} (langue : {m.Langue}).\n\n"
            + $"Email : {m.Email}\nTéléphone : {(m.Telephone == "" ? "non donné" : m.Telephone)}\n\n{m.Message}\n\n"
            + (e.NouveauContact
                ? $"Nouveau contact n° {e.ContactId} et nouvelle affaire {e.Numero} créés dans TelvavelERP (origine « {Origine} »)"
                : e.NouvelleAffaire
                    ? $"Nouvelle affaire {e.Numero} créée dans TelvavelERP pour le contact existant n° {e.ContactId}"
                    : $"Ajouté à l'affaire en cours {e.Numero} du contact n° {e.ContactId} dans TelvavelERP")
            + $", avec une action « Contacter » pour le {Jour(m).AddDays(DelaiJours):dd/MM/yyyy}.\n\nRépondre à cet email écrit directement au visiteur.\n";
        return (sujet, corps);
    }

    /// L'email de remerciement envoyé au visiteur, dans la langue du message
    /// (français par défaut), en texte simple.
    public static (string Sujet, string Corps) Remerciement(MessageSite m)
    {
        // Every language shares the same signature block, and the site link carries the visitor's
        // language.
        string signature = $"{Societe}\n{Destinataire}\n+34 600 000 000\nhttps://telvavel.example/?lang={m.Langue}";
        return m.Langue switch
        {
            "es" => ("Su solicitud de contacto - Telvavel Invest SL",
                $"Buenos días:\n\nGracias, hemos recibido su solicitud de contacto. Nuestro equipo se pondrá en contacto con usted lo antes posible.\n\nUn saludo,\n\n{signature}"),
            "en" => ("Your contact request - Telvavel Invest SL",
                $"Hello,\n\nThank you, we have received your contact request. Our team will get back to you as soon as possible.\n\nKind regards,\n\n{signature}"),
            _ => ("Votre demande de contact - Telvavel Invest SL",
                $"Bonjour,\n\nMerci, nous avons bien reçu votre demande de contact. Nos équipes vous contacteront le plus rapidement possible.\n\nCordialement,\n\n{signature}")
        };
    }

    /// <summary>
    /// A date that doesn't parse with the invariant culture falls back to today. Texte still shows
    /// the raw string, so duplicate detection is unaffected.
    /// </summary>
    private static DateTime Jour(MessageSite m) =>
        DateTime.TryParse(m.Date, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d) ? d.Date : DateTime.Today;

    /// La note de suivi qui trace le remerciement, clôturée d'office et attribuée
    /// à tous les responsables de la société (note_responsable).
    public static void NoterRemerciement(Npgsql.NpgsqlConnection c, int societeId, int affaireId, MessageSite m)
    {
        // This uses its own transaction, separate from Enregistrer, because it runs only after the
        // thanks has been sent.
        using var trans = c.BeginTransaction();
        var jour = Jour(m);
        int noteId = c.ExecuteScalar<int>("INSERT INTO note_suivi (societe_id, affaire_id, date, texte, date_action, cloturee, date_cloture)\n"
            + "VALUES (@societeId, @affaireId, @jour, @TexteRemerciement, @jour, true, @jour) RETURNING id",
            new { societeId, affaireId, jour, TexteRemerciement }, trans);
        // Every responsable of the societe is attached, not just the alert recipients.
        c.Execute("INSERT INTO note_responsable (societe_id, note_id, responsable_id) SELECT @societeId, @noteId, id FROM responsable WHERE societe_id = @societeId",
            new { societeId, noteId }, trans);
        trans.Commit();
    }

    /// Classe une demande du site : retrouve le contact par son email (sur
    /// tiers.email ou dans un interlocuteur) ou le crée ; ajoute la demande à
    /// l'affaire en cours (Nouvelle ou DevisEnvoye) ou ouvre une nouvelle affaire ;
    /// la demande devient une note de suivi avec l'action demandée à J+3.
    /// Idempotente : si le même message est déjà en base (même société), rien
    /// n'est refait et l'affaire retournée vaut 0.
    public static MessageEnregistre Enregistrer(Npgsql.NpgsqlConnection c, int societeId, MessageSite m)
    {
        // Every early return leaves the transaction uncommitted, so disposal rolls it back.
        using var trans = c.BeginTransaction();
        var texte = Texte(m);
        // Duplicates are detected by exact equality of the full note text: date, language, phone,
        // email and message. Changing the format of Texte stops old messages from being
        // recognised, and they would be recorded again.
        if (c.ExecuteScalar<bool>("SELECT EXISTS (SELECT 1 FROM note_suivi WHERE societe_id = @societeId AND texte = @texte)",
                new { societeId, texte }, trans))
            return new(0, "", 0, false, false);

        var jour = Jour(m);
        // The same list is attached to the new affaire and to the note.
        var responsables = c.Query<int>("SELECT id FROM responsable WHERE societe_id = @societeId", new { societeId }, trans).AsList();
        // La fiche existante : celle qui a une affaire en cours d'abord, puis la
        // plus récente.
        int? contactId = c.ExecuteScalar<int?>(
            "SELECT ti.id FROM tiers ti\n"
            + "WHERE ti.societe_id = @societeId AND (lower(ti.email) = lower(@Email)\n"
            + "    OR EXISTS (SELECT 1 FROM interlocuteur i WHERE i.tiers_id = ti.id AND lower(i.email) = lower(@Email)))\n"
            + "ORDER BY EXISTS (SELECT 1 FROM affaire a WHERE a.tiers_id = ti.id AND a.etape IN ('Nouvelle', 'DevisEnvoye')) DESC, ti.id DESC\n"
            + "LIMIT 1",
            new { societeId, m.Email }, trans);
        // This must be captured before ??= fills contactId.
        bool nouveauContact = contactId == null;
        // A created contact is named after its email and marked as an individual.
        contactId ??= c.ExecuteScalar<int>(
            "INSERT INTO tiers (societe_id, nom, email, telephone, langue, particulier, notes)\n"
            + "VALUES (@societeId, @Email, @Email, @Telephone, @Langue, true, 'Venu par le formulaire de contact du site telvavel.example.')\n"
            + "RETURNING id", new { societeId, m.Email, m.Telephone, m.Langue }, trans);

        // Only the most recent open affaire (Nouvelle or DevisEnvoye) of the chosen contact gets
        // the request.
        var affaireExistante = c.QuerySingleOrDefault<(int Id, string Numero)?>(
            "SELECT id, numero FROM affaire WHERE tiers_id = @contactId AND etape IN ('Nouvelle', 'DevisEnvoye') ORDER BY id DESC LIMIT 1",
            new { contactId }, trans);
        // When there is no open affaire, both values are overwritten by the INSERT below.
        var (affaireId, numero) = affaireExistante ?? (0, "");
        if (affaireExistante == null)
        {
            // An existing client gets no origin, so it isn't counted as a "Site Internet" lead.
            bool clientExistant = c.ExecuteScalar<bool>(
                "SELECT EXISTS (SELECT 1 FROM affaire WHERE tiers_id = @contactId AND etape IN ('Signee', 'Cloturee'))",
                new { contactId }, trans);
            // L'origine « Site Internet » pour un nouveau client ; le drapeau
            // « client existant » quand le contact a déjà une affaire signée ou clôturée.
            int? origineId = null;
            if (!clientExistant)
            {
                // With DO NOTHING, a conflict returns no row, so the id is read by a separate
                // SELECT. This works whether the origin already existed or was just created.
                c.Execute("INSERT INTO origine_contact (societe_id, nom) VALUES (@societeId, @Origine) ON CONFLICT (societe_id, nom) DO NOTHING",
                    new { societeId, Origine }, trans);
                origineId = c.ExecuteScalar<int>("SELECT id FROM origine_contact WHERE societe_id = @societeId AND nom = @Origine",
                    new { societeId, Origine }, trans);
            }
            (affaireId, numero) = c.QuerySingle<(int, string)>(
                "INSERT INTO affaire (societe_id, intitule, tiers_id, origine_id, client_existant, date_creation, notes)\n"
                + "VALUES (@societeId, @intitule, @contactId, @origineId, @clientExistant, @jour, 'Venue par le formulaire de contact du site telvavel.example.')\n"
                + "RETURNING id, numero",
                new { societeId, intitule = $"Demande du site du {jour:dd/MM/yyyy}", contactId, origineId, clientExistant, jour }, trans);
            // Le plan de paiement par défaut est recopié sur l'affaire.
            c.Execute("INSERT INTO affaire_etape_paiement (societe_id, affaire_id, rang, pourcentage, evenement)\n"
                + "SELECT @societeId, @affaireId, rang, pourcentage, evenement FROM etape_paiement_defaut WHERE societe_id = @societeId",
                new { societeId, affaireId }, trans);
            // Only a new affaire gets responsables here. An existing affaire keeps its own.
            foreach (var r in responsables)
                c.Execute("INSERT INTO affaire_responsable (societe_id, affaire_id, responsable_id) VALUES (@societeId, @affaireId, @r)",
                    new { societeId, affaireId, r }, trans);
        }

        // The note always carries the J+3 action, on a new or an existing affaire.
        int noteId = c.ExecuteScalar<int>(
            "INSERT INTO note_suivi (societe_id, affaire_id, date, texte, date_action, jours_avertissement)\n"
            + "VALUES (@societeId, @affaireId, @jour, @texte, @action, @AvertissementJours) RETURNING id",
            new { societeId, affaireId, jour, texte, action = jour.AddDays(DelaiJours), AvertissementJours }, trans);
        foreach (var r in responsables)
            c.Execute("INSERT INTO note_responsable (societe_id, note_id, responsable_id) VALUES (@societeId, @noteId, @r)",
                new { societeId, noteId, r }, trans);
        trans.Commit();
        // contactId is never null here after ??=. NouvelleAffaire is true exactly when none was
        // open.
        return new(affaireId, numero, contactId.Value, nouveauContact, affaireExistante == null);
    }

    /// Tous les messages déposés sur le serveur : saisie, alerte et remerciement,
    /// puis effacement chez OVH (les échecs d'email sont notés). Retourne le
    /// nombre de messages traités et les anomalies.
    public static BilanMessages Passer(Npgsql.NpgsqlConnection c, AccesOvh o,
        Action<int, IReadOnlyList<string>, string, string, string, bool> envoyer, Action<string> journal)
    {
        // Collects anomalies. Normal results go to journal.
        var anomalies = new List<string>();
        int nb = 0;
        try
        {
            // Without this societe nothing can be filed, so the whole run stops and is reported as
            // a single anomaly.
            int? societeId = c.ExecuteScalar<int?>("SELECT id FROM societe WHERE nom = @Societe", new { Societe });
            if (societeId == null)
                throw new InvalidOperationException($"société « {Societe} » absente de la base.");
            // The folder is created and restricted to 700 before listing, so the first run works
            // on an empty server.
            var dossier = o.Dossier.TrimEnd('/');
            // Names are trimmed and sorted, so files are handled in name order.
            foreach (var nom in BaseGeo.Curl(o, "--quote", "*mkdir " + dossier, "--quote", "*chmod 700 " + dossier,
                    "--list-only", BaseGeo.Sftp(o, dossier + "/")).Split('\n', StringSplitOptions.TrimEntries)
                    .Where(n => NomValide().IsMatch(n)).Order().ToList())
            {
                try
                {
                    var m = Lire(BaseGeo.Curl(o, BaseGeo.Sftp(o, dossier + "/" + nom)));
                    // The file is left in place and reported, but not counted.
                    if (m == null) { anomalies.Add($"{nom} : message illisible, laissé chez OVH."); continue; }
                    var r = Enregistrer(c, societeId.Value, m);
                    // An AffaireId of 0 means the request was already on record. No emails are
                    // sent and the file is only deleted.
                    if (r.AffaireId != 0)
                    {
                        // Les responsables désignés, et toujours l'adresse du formulaire.
                        var destinataires = DestinatairesAlerte(c, societeId.Value);
                        // A failed alert is recorded but doesn't stop the thanks or the deletion.
                        try
                        {
                            var (sujet, corps) = Email(m, r);
                            // The visitor's address is passed along, as the body says replies go
                            // straight to the visitor.
                            envoyer(societeId.Value, destinataires, sujet, corps, m.Email, false);
                        }
                        catch (Exception e)
                        {
                            anomalies.Add($"{nom} : email à {string.Join(", ", destinataires)} non envoyé ({e.Message}).");
                        }
                        var remerciement = false;
                        try
                        {
                            var (sujet, corps) = Remerciement(m);
                            // The thanks is sent from Destinataire, and only to the visitor.
                            envoyer(societeId.Value, [m.Email], sujet, corps, Destinataire, true);
                            remerciement = true;
                        }
                        catch (Exception e)
                        {
                            anomalies.Add($"{nom} : remerciement à {m.Email} non envoyé ({e.Message}).");
                        }
                        // The trace note is written only when sending didn't throw.
                        if (remerciement)
                            NoterRemerciement(c, societeId.Value, r.AffaireId, m);
                    }
                    // Deletion comes after the database commit. If it fails, the next run finds
                    // the note, sends nothing and just deletes the file.
                    BaseGeo.Curl(o, "--quote", "rm " + dossier + "/" + nom, "--output", "/dev/null",
                        BaseGeo.Sftp(o, dossier + "/"));
                    // An entry already on record still counts as handled, because its file is
                    // deleted.
                    journal(r.AffaireId != 0
                        ? $"{nom} : action « Contacter » sur l'affaire {r.Numero}{(r.NouveauContact ? " (nouveau contact)" : r.NouvelleAffaire ? " (nouvelle affaire)" : "")}."
                        : $"{nom} : déjà en base, effacé chez OVH.");
                    // This counts deleted files, including duplicates.
                    nb++;
                }
                catch (Exception e) when (e is IOException or Npgsql.NpgsqlException or InvalidOperationException)
                {
                    // Only I/O, database and invalid-operation errors are caught, and the file
                    // stays on the server to be retried. Any other exception leaves Passer.
                    anomalies.Add(nom + " : " + e.Message);
                }
            }
        }
        catch (Exception e) when (e is IOException or Npgsql.NpgsqlException or InvalidOperationException)
        {
            // A listing or lookup failure ends the run. Files already handled stay counted in nb.
            anomalies.Add(e.Message);
        }
        return new(nb, anomalies);
    }
}
