/*
 * Finds the follow-up actions in note_suivi that are due for an email warning, sends them, and
 * then mails a summary to the company's sender address. It also sends reminders for confirmed
 * appointments and closes appointments whose date has passed. In Passer, Smtp loads the settings,
 * Candidates reads open actions, AAvertir filters them, and Reserver stamps averti_le before
 * anything is sent. Passer then sends one email per language group from Groupes, built by Email,
 * calls Liberer if nothing went out, and finishes with Recapitulatif. The database columns
 * averti_le, rappel_envoye_le and version are the only state shared between passes.
 */
using System.Globalization;
using System.Text;
using Dapper;
using Npgsql;

namespace DalsaLix.Services;

/// <summary>Les avertissements envoyés par courriel : actions planifiées, rappels de rendez-vous et récapitulatif des envois.</summary>
public static class Avertissements
{
    /// <summary>Envoi possible les jours ouvrés, à partir de 7h.</summary>
    public static bool EnvoiPossible(DateTime maintenant) =>
        maintenant.DayOfWeek is not (DayOfWeek.Sunday or DayOfWeek.Saturday) && maintenant.Hour >= 7;

    /// <summary>Actions dont le délai d'avertissement est atteint (jour de l'action compris, donc aussi les actions en retard), pas déjà averties aujourd'hui, et qui ont au moins une adresse.</summary>
    public static List<ActionCandidate> AAvertir(IEnumerable<ActionCandidate> actions, DateTime maintenant) =>
        EnvoiPossible(maintenant)
            ? [.. actions.Where(a => a.DateAction.Date.AddDays(-a.JoursAvertissement) <= maintenant.Date &&
                (a.AvertiLe is null || a.AvertiLe.Value.Date < maintenant.Date) && a.Destinataires.Count > 0)]
            : [];

    /// <summary>
    /// An action dated before today is always "En retard", even if it was already warned. Otherwise
    /// it is "Premier" when never warned and "Rappel" when it was. Email and Recapitulatif switch
    /// on these exact strings, so renaming one means changing those switches too.
    /// </summary>
    public static string Genre(ActionCandidate a, DateTime maintenant) => a.DateAction.Date < maintenant.Date
        ? "En retard"
        : a.AvertiLe is null ? "Premier" : "Rappel";

    /// <summary>Date au format « 13/11/2025 ».</summary>
    static string Jour(DateTime d) => d.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

    /// <summary>Objet et corps du courriel d'avertissement d'une action, dans la langue donnée.</summary>
    public static (string Sujet, string Corps) Email(ActionCandidate a, DateTime maintenant, string langue = "fr")
    {
        var s = a.Sujet;
        var jour = Jour(a.DateAction);
        // The subject key follows Genre, and any unmatched value falls back to the first-warning
        // subject. Every subject gets the formatted date and the subject label.
        var sujet = Genre(a, maintenant) switch
        {
            "En retard" => AvertissementsTextes.T(langue, "objet.retard", jour, s.Libelle),
            "Rappel" => AvertissementsTextes.T(langue, "objet.rappel", jour, s.Libelle),
            _ => AvertissementsTextes.T(langue, "objet.premier", jour, s.Libelle),
        };
        var corps = new StringBuilder();
        // The opening line of the body depends on what the action concerns. The default branch
        // serves affaires and adds a second line with the translated stage, looked up under
        // "etape." plus the raw Etape. For example, Etape "Signee" is looked up under
        // "etape.Signee".
        switch (s.Genre)
        {
            case GenreSujet.Chantier: corps.AppendLine(AvertissementsTextes.T(langue, "chantier", s.Libelle)); break;
            case GenreSujet.Responsable: corps.AppendLine(AvertissementsTextes.T(langue, "responsable", s.Libelle)); break;
            case GenreSujet.Contact: corps.AppendLine(AvertissementsTextes.T(langue, "fiche.contact", s.Libelle)); break;
            default:
                corps.AppendLine(AvertissementsTextes.T(langue, "affaire", s.Libelle))
                     .AppendLine(AvertissementsTextes.T(langue, "etape", AvertissementsTextes.T(langue, "etape." + s.Etape)));
                break;
        }
        // The planned date comes next, then the free text between two blank lines.
        corps.AppendLine(AvertissementsTextes.T(langue, "prevue", jour))
           .AppendLine().AppendLine(a.Texte).AppendLine();
        // The contact line appears only when a phone or an email exists. TrimEnd removes the
        // trailing space that "{Telephone} {Email}" leaves when the email is empty. A leading
        // space stays when only the phone is empty.
        if (s.Telephone != "" || s.Email != "") corps.AppendLine(AvertissementsTextes.T(langue, "coordonnees", $"{s.Telephone} {s.Email}").TrimEnd());
        // Interlocutors are written in the order the lookup holds them (rang, then id), one line
        // each. The role is added in parentheses only when it is not empty.
        foreach (var p in s.Contacts)
            corps.AppendLine(AvertissementsTextes.T(langue, "interlocuteur", $"{p.Nom}{(p.Role == "" ? "" : " (" + p.Role + ")")} {p.Telephone} {p.Email}").TrimEnd());
        return (sujet, corps.ToString());
    }

    /// <summary>La base locale, par le dossier du socket : nom de base tiré de TELVAVEL_NOM_BASE (sinon « telvavel »), utilisateur du système.</summary>
    public static NpgsqlDataSource SourceLocale(string dossierSocket) => NpgsqlDataSource.Create(new NpgsqlConnectionStringBuilder
    {
        Host = dossierSocket,
        Database = Environment.GetEnvironmentVariable("TELVAVEL_NOM_BASE") is { Length: > 0 } n ? n : "telvavel",
        Username = Environment.UserName,
        SslMode = SslMode.Disable,
        Timeout = 10,
    }.ConnectionString);

    /// <summary>« Société - Contact » d'une action lue ici (voir le SQL du repli client sur la première affaire signée).</summary>
    static string NomContact(ActionLue a) => a.Societe != "" ? (a.Nom == "" ? a.Societe : a.Societe + " - " + a.Nom) : a.Nom != "" ? a.Nom : a.ContactId is { } id ? $"Contact #{id}" : "";

    /// <summary>
    /// Row shape of the Candidates query. Property names match the SQL aliases for Dapper's
    /// mapping, and every text column is coalesced to '' in SQL.
    /// </summary>
    private class ActionLue
    {
        public int Id { get; set; }
        public int Version { get; set; }
        public int SocieteId { get; set; }
        public DateTime DateAction { get; set; }
        public int JoursAvertissement { get; set; }
        public DateTime? AvertiLe { get; set; }
        public int? AffaireId { get; set; }
        public int? ChantierId { get; set; }
        public int? ResponsableId { get; set; }
        public int? ContactId { get; set; }
        public string Texte { get; set; } = "";
        public string Numero { get; set; } = "";
        public string Intitule { get; set; } = "";
        public string Etape { get; set; } = "";
        public string NomChantier { get; set; } = "";
        public string NomResponsable { get; set; } = "";
        public string Societe { get; set; } = "";
        public string Nom { get; set; } = "";
        public string Telephone { get; set; } = "";
        public string Email { get; set; } = "";
    }

    /// <summary>
    /// One interlocutor row of a tiers, read in bulk and grouped by TiersId.
    /// </summary>
    private class ContactLu
    {
        public int TiersId { get; set; }
        public string Nom { get; set; } = "";
        public string Role { get; set; } = "";
        public string Telephone { get; set; } = "";
        public string Email { get; set; } = "";
    }

    /// <summary>
    /// Fixed priority order: affaire, then chantier, then responsable, else contact. A note with
    /// both affaire_id and chantier_id counts as an affaire.
    /// </summary>
    static GenreSujet Genre(ActionLue a) => a.AffaireId is not null ? GenreSujet.Affaire : a.ChantierId is not null ? GenreSujet.Chantier : a.ResponsableId is not null ? GenreSujet.Responsable : GenreSujet.Contact;

    /// <summary>
    /// For an affaire, the blank parts are dropped before joining. Numero "A12", an empty Intitule
    /// and contact "S - N" give "A12 · S - N". For a chantier, the contact is added after " - "
    /// only when NomContact is not empty.
    /// </summary>
    static string Libelle(ActionLue a) => Genre(a) switch
    {
        GenreSujet.Affaire => string.Join(" · ", new[] { a.Numero, a.Intitule, NomContact(a) }.Where(x => x.Trim() != "")),
        GenreSujet.Chantier => NomContact(a) is { Length: > 0 } c ? a.NomChantier + " - " + c : a.NomChantier,
        GenreSujet.Responsable => a.NomResponsable,
        _ => NomContact(a),
    };

    /// <summary>Les actions ouvertes et datées de la société, avec les adresses de leurs responsables et les coordonnées du contact concerné. Le contact d'une action sur chantier est celui de sa première affaire signée.</summary>
    public static List<ActionCandidate> Candidates(NpgsqlConnection c, int societeId)
    {
        // Only actions of this company that are not closed and have a date are read, ordered by
        // date and then id. That order is the order in which Passer warns them. The contact is the
        // affaire's, else the note's, else the tiers of the chantier's first signed or closed
        // affaire.
        var actions = c.Query<ActionLue>(
            """
            SELECT n.id AS Id, n.version AS Version, n.societe_id AS SocieteId, n.date_action AS DateAction,
                   n.jours_avertissement AS JoursAvertissement, n.averti_le AS AvertiLe, n.texte AS Texte,
                   n.affaire_id AS AffaireId, n.chantier_id AS ChantierId, n.responsable_id AS ResponsableId, t.id AS ContactId,
                   coalesce(a.numero, '') AS Numero, coalesce(a.intitule, '') AS Intitule, coalesce(a.etape, '') AS Etape,
                   coalesce(ch.nom, '') AS NomChantier, coalesce(ro.nom, '') AS NomResponsable,
                   coalesce(t.societe, '') AS Societe, coalesce(t.nom, '') AS Nom, coalesce(t.telephone, '') AS Telephone, coalesce(t.email, '') AS Email
            FROM note_suivi n
            LEFT JOIN affaire a ON a.id = n.affaire_id
            LEFT JOIN chantier ch ON ch.id = n.chantier_id   -- action de chantier : « Chantier - Client », coordonnées du client
            LEFT JOIN responsable ro ON ro.id = n.responsable_id  -- action d'un responsable lui-même
            -- Contact : celui de l'affaire, celui de la note, sinon le client du chantier (contact de sa première affaire signée)
            LEFT JOIN tiers t ON t.id = coalesce(a.tiers_id, n.tiers_id,
                (SELECT ac.tiers_id FROM affaire ac WHERE ac.chantier_id = n.chantier_id AND ac.etape IN ('Signee', 'Cloturee') ORDER BY ac.id LIMIT 1))
            WHERE n.societe_id = @societeId AND NOT n.cloturee AND n.date_action IS NOT NULL
            ORDER BY n.date_action, n.id
            """,
            new { societeId }).ToList();
        // All interlocutors for every distinct contact id come from one query. With no actions the
        // array is empty and ANY matches nothing.
        var contacts = c.Query<ContactLu>("SELECT tiers_id AS TiersId, nom AS Nom, fonction AS Role, telephone AS Telephone, email AS Email\nFROM interlocuteur WHERE tiers_id = ANY(@tiers) ORDER BY tiers_id, rang, id",
                new { tiers = actions.Select(a => a.ContactId).OfType<int>().Distinct().ToArray() }).ToLookup(x => x.TiersId);
        // The responsables of all notes come from one query, ordered by name, so each lookup group
        // lists them alphabetically.
        var responsables = c.Query<(int noteId, string nom, string email, string langue)>(
                "SELECT nr.note_id, r.nom, r.email, r.langue FROM note_responsable nr JOIN responsable r ON r.id = nr.responsable_id\nWHERE nr.note_id = ANY(@notes) ORDER BY r.nom",
                new { notes = actions.Select(a => a.Id).ToArray() }).ToLookup(r => r.noteId);
        return actions.Select(a =>
        {
            // The action's address list is whatever Courriel.Adresses returns for its
            // responsables' emails.
            var adresses = Courriel.Adresses(responsables[a.Id].Select(r => r.email));
            // Keeps only the responsables whose trimmed email appears in that list, ignoring case.
            // It keeps one per lowercase email, so the first by name wins on duplicates.
            var parAdresse = responsables[a.Id]
                .Where(r => adresses.Contains(r.email.Trim(), StringComparer.OrdinalIgnoreCase))
                .Select(r => new ResponsableEmail(r.nom, r.email.Trim(), r.langue))
                .DistinctBy(r => r.Email.ToLowerInvariant()).ToList();
            // When there is no contact the lookup is indexed with 0. A key absent from a lookup
            // gives an empty sequence rather than an error.
            return new ActionCandidate(a.Id, a.Version, a.SocieteId, a.DateAction, a.JoursAvertissement, a.AvertiLe, a.Texte,
                new SujetEmail(Libelle(a), a.Etape, a.Telephone, a.Email, contacts[a.ContactId ?? 0].Select(x => new ContactEmail(x.Nom, x.Role, x.Telephone, x.Email)).ToList(), Genre(a)), adresses, parAdresse);
        }).ToList();
    }

    /// <summary>Marque l'action avertie maintenant, sauf si elle l'est déjà aujourd'hui, a changé de version ou est clôturée ; renvoie faux si elle n'a pas été marquée.</summary>
    public static bool Reserver(NpgsqlConnection c, ActionCandidate a, DateTime maintenant) => c.Execute(
        """
        UPDATE note_suivi SET averti_le = @maintenant
        WHERE id = @Id AND societe_id = @SocieteId AND version = @Version AND NOT cloturee
          AND (averti_le IS NULL OR averti_le::date < @aujourdhui)
        """,
        new { a.Id, a.SocieteId, a.Version, maintenant, aujourdhui = maintenant.Date }) == 1;

    /// <summary>
    /// Puts back the averti_le value read when the candidates were loaded, which undoes Reserver so
    /// the next pass picks the action again. Unlike Reserver, it does not check version or
    /// cloturee.
    /// </summary>
    public static void Liberer(NpgsqlConnection c, ActionCandidate a) => c.Execute(
        "UPDATE note_suivi SET averti_le = @AvertiLe WHERE id = @Id AND societe_id = @SocieteId",
        new { a.AvertiLe, a.Id, a.SocieteId });

    /// <summary>Réglages d'envoi et mot de passe de la société ; (null, "") si le serveur, l'expéditeur ou le mot de passe manquent.</summary>
    public static (ReglagesSmtp? Smtp, string MotDePasse) Smtp(NpgsqlConnection c, int societeId)
    {
        // Returns null when the company row is missing.
        var smtp = c.QuerySingleOrDefault<ReglagesSmtp>(
            "SELECT smtp_serveur AS Serveur, smtp_port AS Port, smtp_identifiant AS Identifiant, smtp_expediteur AS Expediteur\nFROM societe WHERE id = @societeId", new { societeId });
        // The password is kept apart in parametres_secrets, and a missing row becomes "".
        var mdp = c.ExecuteScalar<string>(
            "SELECT valeur FROM parametres_secrets WHERE societe_id = @societeId AND cle = 'smtp_mot_de_passe'", new { societeId }) ?? "";
        // Server, sender and password are all required. Missing any one of them gives (null, ""),
        // which callers treat as "no SMTP".
        return smtp is not null && smtp.Serveur.Trim() != "" && smtp.Expediteur.Trim() != "" && mdp != "" ? (smtp, mdp) : ((ReglagesSmtp?)null, "");
    }

    /// <summary>Le récapitulatif de la société : une ligne par action avertie, regroupées par destinataire ; null si rien n'est parti.</summary>
    public static (string Sujet, string Corps)? Recapitulatif(Bilan b, DateTime maintenant, string langue = "fr")
    {
        // Errors alone produce no summary: when no action went out, null is returned even if the
        // sends failed.
        if (b.Partis.Count == 0) return null;
        var corps = new StringBuilder()
            .AppendLine(AvertissementsTextes.T(langue, "recap.entete", b.Societe, Jour(maintenant), maintenant.ToString("HH:mm", CultureInfo.InvariantCulture))).AppendLine();
        // Each sent action is paired with each of its responsables. When it has none, each raw
        // address stands in as a responsable whose name is the address itself, in "fr". Groups are
        // sorted by name, case-insensitive in the current culture, then by email.
        foreach (var g in b.Partis
            .SelectMany(a => (a.Responsables is { Count: > 0 } r ? r : a.Destinataires.Select(e => new ResponsableEmail(e, e, "fr")).ToList())
                .Select(r => (r, a))).GroupBy(x => x.r).OrderBy(g => g.Key.Nom, StringComparer.CurrentCultureIgnoreCase).ThenBy(g => g.Key.Email))
        {
            corps.AppendLine(g.Key.Nom == g.Key.Email ? g.Key.Email : g.Key.Nom + " (" + g.Key.Email + ")");
            // Within a recipient, actions are listed by action date.
            foreach (var (_, a) in g.OrderBy(x => x.a.DateAction))
            {
                var genre = Genre(a, maintenant);
                var etiquette = AvertissementsTextes.T(langue, genre switch { "En retard" => "genre.retard", "Rappel" => "genre.rappel", _ => "genre.premier" });
                // Each line is the label padded to 9 characters, "since" wording for overdue
                // actions and "action on" wording otherwise, the date, the subject label and only
                // the first line of the text, trimmed.
                corps.AppendLine($"  • {etiquette,-9} — {AvertissementsTextes.T(langue, genre == "En retard" ? "depuis" : "actionle")} {Jour(a.DateAction)} — {a.Sujet.Libelle} : {a.Texte.Split('\n')[0].Trim()}");
            }
            corps.AppendLine();
        }
        // Failed sends are listed after the per-recipient blocks.
        if (b.Erreurs.Count > 0)
        {
            corps.AppendLine(AvertissementsTextes.T(langue, "recap.nonenvoyes"));
            foreach (var e in b.Erreurs) corps.AppendLine($"  • {e}");
        }
        // The subject carries the date, the time and the number of actions sent.
        return (AvertissementsTextes.T(langue, "recap.objet", Jour(maintenant), maintenant.ToString("HH:mm", CultureInfo.InvariantCulture), b.Partis.Count), corps.ToString());
    }

    /// <summary>Destinataires de l'action par langue : les responsables dans la leur, les autres adresses en français ; le français en premier.</summary>
    private static List<(string Langue, List<string> Emails)> Groupes(ActionCandidate a)
    {
        // Example: responsables A (en) and B (fr) plus an extra address x give fr: [B, x] and en:
        // [A].
        var connus = a.Responsables ?? [];
        var par = connus.GroupBy(r => r.Langue).ToDictionary(g => g.Key, g => g.Select(r => r.Email).ToList());
        // Addresses that belong to no known responsable (compared ignoring case) go into the
        // French group.
        var libres = a.Destinataires.Where(d => !connus.Any(r => r.Email.Equals(d, StringComparison.OrdinalIgnoreCase))).ToList();
        // TryAdd fails when a French responsable group already exists, so the free addresses are
        // appended to it instead.
        if (libres.Count > 0 && !par.TryAdd("fr", libres)) par["fr"].AddRange(libres);
        // false sorts before true, so "fr" always comes first and the other languages follow
        // alphabetically.
        return [.. par.OrderBy(g => g.Key != "fr").ThenBy(g => g.Key).Select(g => (g.Key, g.Value))];
    }

    /// <summary>
    /// Dapper fills this record through its constructor, so its parameters must match the selected
    /// columns (Npgsql 10 reads date and time as DateOnly and TimeOnly).
    /// </summary>
    private record RdvLu(int Id, int Version, DateOnly DateAction, TimeOnly HeureRdv, decimal DureeRdv, string Texte, string Email, string Langue,
        string Adresse, string CodePostal, string Ville, string NomResponsable, string EmailResponsable, string TelephoneResponsable);

    /// <summary>Rappels des rendez-vous confirmés proches : jusqu'à demain, ou jusqu'à lundi le vendredi. Marqués envoyés avant l'envoi, démarqués s'il échoue.</summary>
    public static List<int> Rappels(NpgsqlConnection c, int societeId, DateTime maintenant, Action<ReglagesSmtp, string, IReadOnlyList<string>, string, string, byte[]?, string?> envoyer)
    {
        // Reminders follow the same weekday and 7h rule as warnings, and nothing is done without
        // SMTP settings.
        if (!EnvoiPossible(maintenant)) return [];
        var (smtp, mdp) = Smtp(c, societeId);
        if (smtp is null) return [];
        var (nomSociete, logo) = c.QuerySingle<(string, byte[]?)>("SELECT nom, logo FROM societe WHERE id = @societeId", new { societeId });
        // On a Friday the window runs three days ahead so Monday's appointments are covered, and
        // on other days one day ahead. The SQL uses date_action > today, so same-day appointments
        // never get a reminder. Friday the 14th covers the 15th to the 17th.
        var jusqua = maintenant.Date.AddDays(maintenant.DayOfWeek == DayOfWeek.Friday ? 3 : 1);
        var rdv = c.Query<RdvLu>(
            """
            SELECT n.id AS Id, n.version AS Version, n.date_action AS DateAction, n.heure_rdv AS HeureRdv, n.duree_rdv AS DureeRdv, n.texte AS Texte,
                   coalesce(t.email, '') AS Email, coalesce(t.langue, 'fr') AS Langue,
                   -- Lieu (comme l'app, RendezVousEnvoi.Lieu) : le chantier (de la note ou de l'affaire), l'adresse des travaux, sinon le contact
                   CASE WHEN coalesce(ch.adresse, '') || coalesce(ch.ville, '') <> '' THEN ch.adresse
                        WHEN coalesce(a.adresse, '') || coalesce(a.ville, '') <> '' THEN a.adresse
                        WHEN n.chantier_id IS NULL THEN coalesce(t.adresse, '') ELSE '' END AS Adresse,
                   CASE WHEN coalesce(ch.adresse, '') || coalesce(ch.ville, '') <> '' THEN ch.code_postal
                        WHEN coalesce(a.adresse, '') || coalesce(a.ville, '') <> '' THEN a.code_postal
                        WHEN n.chantier_id IS NULL THEN coalesce(t.code_postal, '') ELSE '' END AS CodePostal,
                   CASE WHEN coalesce(ch.adresse, '') || coalesce(ch.ville, '') <> '' THEN ch.ville
                        WHEN coalesce(a.adresse, '') || coalesce(a.ville, '') <> '' THEN a.ville
                        WHEN n.chantier_id IS NULL THEN coalesce(t.ville, '') ELSE '' END AS Ville,
                   coalesce(r.nom, '') AS NomResponsable, coalesce(r.email, '') AS EmailResponsable, coalesce(r.telephone, '') AS TelephoneResponsable
            FROM note_suivi n
            -- Signataire : le premier responsable du rendez-vous (par nom)
            LEFT JOIN LATERAL (SELECT re.nom, re.email, re.telephone FROM note_responsable nr JOIN responsable re ON re.id = nr.responsable_id
                               WHERE nr.note_id = n.id ORDER BY re.nom LIMIT 1) r ON true
            LEFT JOIN affaire a ON a.id = n.affaire_id
            LEFT JOIN chantier ch ON ch.id = coalesce(n.chantier_id, a.chantier_id)
            LEFT JOIN tiers t ON t.id = coalesce(a.tiers_id, n.tiers_id,
                (SELECT ac.tiers_id FROM affaire ac WHERE ac.chantier_id = n.chantier_id AND ac.etape IN ('Signee', 'Cloturee') ORDER BY ac.id LIMIT 1))
            WHERE n.societe_id = @societeId AND n.heure_rdv IS NOT NULL AND NOT n.cloturee AND n.rappel_envoye_le IS NULL
              -- Seulement un client prévenu (confirmation acceptée), et avant aujourd'hui : un rendez-vous confirmé la veille n'a pas de rappel.
              AND n.confirme_le IS NOT NULL AND n.confirme_le < @aujourdhui
              AND n.date_action > @aujourdhui AND n.date_action <= @jusqua
            ORDER BY n.date_action, n.heure_rdv, n.id
            """, new { societeId, aujourdhui = maintenant.Date, jusqua }).ToList();
        var envoyes = new List<int>();
        // Appointments whose contact has no email are skipped and stay unmarked.
        foreach (var r in rdv.Where(r => r.Email.Trim() != ""))
        {
            // The appointment is marked as sent before sending, and only if the version still
            // matches and no one marked it first. Otherwise it is skipped, which prevents a double
            // send when two runs overlap.
            if (c.Execute("UPDATE note_suivi SET rappel_envoye_le = @maintenant WHERE id = @Id AND version = @Version AND rappel_envoye_le IS NULL",
                new { maintenant, r.Id, r.Version }) != 1) continue;
            // Empty parts are dropped, so "Adresse, 75001 Ville" becomes just "75001 Ville" when
            // there is no street.
            var lieu = string.Join(", ", new[] { r.Adresse, (r.CodePostal + " " + r.Ville).Trim() }.Where(x => !string.IsNullOrWhiteSpace(x)));
            // The signature is the first responsable's name, phone and email, one per line, with
            // empty ones left out.
            var signataire = string.Join("\n", new[] { r.NomResponsable.Trim(), r.TelephoneResponsable.Trim(), r.EmailResponsable.Trim() }.Where(x => x != ""));
            // The appointment title is the first line of the text, and the date and the time are
            // combined into one DateTime.
            var (sujet, corps) = RendezVous.Email(new InfosRendezVous(societeId, r.Id, r.Version, r.Texte.Split('\n')[0].Trim(), r.DateAction.ToDateTime(r.HeureRdv),
                r.DureeRdv, lieu, nomSociete, smtp.Expediteur, signataire), TypeEnvoiRdv.Rappel, r.Langue);
            // On any exception the mark is cleared by id alone so a later run retries, and the id
            // is not returned. The last argument is the responsable's address, or null when it is
            // empty.
            try
            {
                envoyer(smtp, mdp, [r.Email.Trim()], sujet, corps, logo, r.EmailResponsable.Trim() is { Length: > 0 } rep ? rep : null);
                envoyes.Add(r.Id);
            }
            catch (Exception) { c.Execute("UPDATE note_suivi SET rappel_envoye_le = NULL WHERE id = @Id", new { r.Id }); }
        }
        return envoyes;
    }

    /// <summary>Clôture les rendez-vous passés non clôturés et renvoie leurs identifiants.</summary>
    public static List<int> CloturerPasses(NpgsqlConnection c, int societeId, DateTime aujourdhui) => c.Query<int>(
        "UPDATE note_suivi SET cloturee = true, date_cloture = date_action\nWHERE societe_id = @societeId AND heure_rdv IS NOT NULL AND NOT cloturee AND date_action < @aujourdhui\nRETURNING id",
        new { societeId, aujourdhui = aujourdhui.Date }).ToList();

    /// <summary>
    /// SmtpAbsent is true only when Passer stops early for lack of SMTP settings.
    /// </summary>
    public record Bilan(string Societe, int Envoyes, int Echecs, List<string> Erreurs, bool SmtpAbsent, List<ActionCandidate> Partis);

    /// <summary>Un passage : avertit les actions dues, puis envoie le récapitulatif à l'expéditeur de la société.</summary>
    public static Bilan Passer(NpgsqlConnection c, int societeId, DateTime maintenant, Action<ReglagesSmtp, string, IReadOnlyList<string>, string, string> envoyer)
    {
        // A missing company name falls back to "Société #id".
        var nom = c.ExecuteScalar<string>("SELECT nom FROM societe WHERE id = @societeId", new { societeId }) ?? $"Société #{societeId}";
        var (smtp, mdp) = Smtp(c, societeId);
        if (smtp is null) return new(nom, 0, 0, [], true, []);
        var erreurs = new List<string>();
        var partis = new List<ActionCandidate>();
        // AAvertir returns nothing outside the sending hours, so a pass then only sends no
        // summary.
        foreach (var a in AAvertir(Candidates(c, societeId), maintenant))
        {
            // When the reservation fails (already warned today, version changed or closed), the
            // action is skipped without sending.
            if (!Reserver(c, a, maintenant)) continue;
            var envoyes = 0;
            var arreter = false;
            // Un courriel par groupe de langue : chaque responsable le lit dans la sienne.
            foreach (var (langue, emails) in Groupes(a))
            {
                var (s, corps) = Email(a, maintenant, langue);
                // When only some addresses of a group are refused, the send still counts. Any
                // other failure is logged with its inner message. Unless
                // Courriel.ErreurDeDestinataire says it concerns a recipient, the failure stops
                // both loops, and the actions not yet reached stay unreserved for the next pass.
                try { envoyer(smtp, mdp, emails, s, corps); envoyes++; }
                catch (Exception ex) when (Courriel.AdressesRefusees(ex) is { Count: > 0 } refusees && refusees.Count < emails.Count)
                {
                    // Seules certaines adresses du groupe ont été refusées : l'action compte comme partie.
                    envoyes++;
                    erreurs.Add($"action {a.Id} ({a.Sujet.Libelle}) : envoyé, mais adresse(s) refusée(s) : {string.Join(", ", refusees)}");
                }
                catch (Exception ex) { erreurs.Add($"action {a.Id} ({a.Sujet.Libelle}) : {ex.Message}{(ex.InnerException is {} ie ? " (" + ie.Message + ")" : "")}"); if (!Courriel.ErreurDeDestinataire(ex)) { arreter = true; break; } }
            }
            // One successful language group is enough to count the action as sent. Otherwise the
            // reservation is undone.
            if (envoyes > 0) partis.Add(a);
            else Liberer(c, a);
            // The current action is settled (kept or freed) before the pass stops.
            if (arreter) break;
        }
        // The summary language is set per company and defaults to French.
        var langueRecap = c.ExecuteScalar<string>("SELECT langue_recapitulatif FROM societe WHERE id = @societeId", new { societeId }) ?? "fr";
        // The summary goes to the company's own sender address. If it fails, the error is added
        // after the summary was built, so only the returned Bilan counts it.
        if (Recapitulatif(new Bilan(nom, partis.Count, erreurs.Count, erreurs, false, partis), maintenant, langueRecap) is { } note)
            try { envoyer(smtp, mdp, [smtp.Expediteur], note.Sujet, note.Corps); }
            catch (Exception ex) { erreurs.Add("récapitulatif non envoyé : " + ex.Message + (ex.InnerException is { } i ? " (" + i.Message + ")" : "")); }
        return new(nom, partis.Count, erreurs.Count, erreurs, false, partis);
    }
}
