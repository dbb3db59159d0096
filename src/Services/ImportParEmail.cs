/*
 * Imports the attachments of a received mail into one company's data and builds the reply to send
 * back. TraiterPourExpediteur picks that company among those eligible for the single sender
 * address, calls the rattacher callback with it, runs Traiter, and then calls rattacher with the
 * fallback company. Traiter finds or creates the ImportEmail record for the message and checks
 * that the sender is authenticated and known. It writes the pieces kept by PiecesPdf to a
 * temporary folder and passes them to an importer, ImporterPdf by default. The record is saved
 * before and after the work, and Reponse turns its bilan into the localized reply text.
 */
using System.Text;
using System.Data;
using Dapper;
using DalsaLix.Models;
using MimeKit;
using Npgsql;

namespace DalsaLix.Services;

/// <summary>Import des factures et relevés envoyés par mail.</summary>
public static partial class ImportParEmail
{
    /// <summary>
    /// Traiter increments Essais before each attempt. Once Essais has reached 3, the next call
    /// marks the import "erreur" without trying again.
    /// </summary>
    public const int EssaisMax = 3;
    /// <summary>Plafond des dégâts: un mail ne peut monopoliser les ressources du serveur.</summary>
    public const int PdfMax = 50;
    /// <summary>
    /// Limit in bytes on the decoded content of one attachment, not on its encoded size in the
    /// mail.
    /// </summary>
    public const long TailleMax = 20_000_000;
    /// <summary>
    /// An Authentication-Results header counts only if its first ';'-separated field, the server
    /// that wrote it, equals this host.
    /// </summary>
    public const string ServeurOvh = "mx.mail.ovh.net";

    /// <summary>
    /// Matches "dmarc=pass" as whole words, case-insensitive, with optional spaces around '='.
    /// Because of the trailing \b, "dmarc=passed" does not match.
    /// </summary>
    [System.Text.RegularExpressions.GeneratedRegex(@"\bdmarc\s*=\s*pass\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase)]
    private static partial System.Text.RegularExpressions.Regex ReDmarcPasse();

    private static string Adresse(string a) => a.Trim().ToLowerInvariant();

    private static string? AdresseUnique(MimeMessage m)
    {
        var expediteurs = m.From.Mailboxes.ToList();
        // Returns null when From holds zero or several mailboxes, or when the only mailbox has an
        // empty address.
        return expediteurs.Count == 1 ? expediteurs[0].Address is { Length: > 0 } a ? a : null : null;
    }

    /// <summary>Le serveur a authentifié ce mail: DMARC passé.</summary>
    private static bool ExpediteurVerifie(MimeMessage m)
    {
        // Takes the first Authentication-Results header, in message order, whose first field is
        // the OVH server. Headers written by any other server are skipped.
        var entete = m.Headers.FirstOrDefault(h => h.Field.Equals("Authentication-Results", StringComparison.OrdinalIgnoreCase)
            && h.Value.Split(';')[0].Trim().Equals(ServeurOvh, StringComparison.OrdinalIgnoreCase));
        // The mail is verified only if that header exists and also contains dmarc=pass.
        return entete != null && ReDmarcPasse().IsMatch(entete.Value);
    }

    /// <summary>L'expéditeur authentifié: un responsable de la société, ou l'adresse de la société elle-même.</summary>
    public static Responsable? ExpediteurAccepte(MimeMessage m, IEnumerable<Responsable> responsables, Societe societe)
    {
        // Both a single sender address and the DMARC check are required before any address
        // matching is done.
        var adresse = AdresseUnique(m);
        if (adresse == null || !ExpediteurVerifie(m)) return null;
        // Compares the address with each responsable's Email and the ';'-separated AutresEmails,
        // skipping blank entries. The first matching responsable in enumeration order wins.
        var r = responsables.FirstOrDefault(r => r.AutresEmails.Split(';').Append(r.Email).Any(a => a.Trim() != "" && Adresse(a) == Adresse(adresse)));
        // As a fallback, the company's own address is accepted. It yields a Responsable built on
        // the spot, carrying the company's recap language.
        if (r == null && societe.Email.Trim() != "" && Adresse(societe.Email) == Adresse(adresse))
            r = new Responsable { Email = societe.Email.Trim(), Langue = societe.LangueRecapitulatif };
        return r;
    }

    /// <summary>Vrai si la fonction import_repos() est déployée dans la base.</summary>
    public static bool MultiSociete(NpgsqlConnection c)
        => c.ExecuteScalar<bool>("SELECT to_regprocedure('public.import_repos()') IS NOT NULL");

    /// <summary>Lance import_repos() sous verrou consultatif; faux si le verrou est déjà pris.</summary>
    public static bool Repos(NpgsqlConnection c, long verrou)
    {
        // pg_try_advisory_lock does not wait: if another session holds the lock, it returns false
        // at once and nothing runs.
        if (!c.ExecuteScalar<bool>("SELECT pg_try_advisory_lock(@Verrou)", new { Verrou = verrou })) return false;
        // The unlock sits in finally, so the lock is released even when import_repos() throws.
        try { c.Execute("SELECT import_repos()"); }
        finally { c.Execute("SELECT pg_advisory_unlock(@Verrou)", new { Verrou = verrou }); }
        return true;
    }

    /// <summary>Distribue un mail reçu: l'expéditeur désigne les sociétés éligibles, l'objet ou
    /// le contenu des PDF départagent quand elles sont plusieurs.</summary>
    public static async Task<Resultat> TraiterPourExpediteur(MimeMessage m, int societeRepos,
        Func<string, IReadOnlyList<Candidate>> candidates, Action<int> rattacher,
        Func<IReadOnlyList<string>, Task<List<LigneBilanEmail>>>? importer = null)
    {
        // The finally calls rattacher(societeRepos) on every exit, including refusals and
        // exceptions.
        try
        {
            var adresse = AdresseUnique(m);
            // Without a single sender address, the candidates callback is not called and no
            // company is eligible.
            var eligibles = adresse != null ? candidates(adresse) : [];
            // Sans la preuve que le serveur a authentifié ce mail, rien ne départage plusieurs sociétés.
            var verifie = ExpediteurVerifie(m);
            // Refuses only when several companies are eligible and the mail is unverified. With
            // one or none eligible, the flow goes on and Traiter applies its own acceptance check.
            if (eligibles.Count > 1 && !verifie)
                return new Resultat(new ImportEmail { Statut = "refuse", Expediteur = m.From.ToString().Replace("\0", "") }, null, null);
            int? societe;
            MotifChoix motif;
            // A company designated by the subject wins only if it is among the eligible ones;
            // otherwise ChoixSocieteImport decides. PDF texts, possibly through OCR, are extracted
            // only when more than one company is eligible.
            if (TypesImport.SocieteDeLObjet(m.Subject) is { } designee && eligibles.Any(c => c.SocieteId == designee))
                (societe, motif) = (designee, MotifChoix.Unique);
            else
                (societe, motif) = ChoixSocieteImport.Choisir(eligibles, eligibles.Count > 1 ? await TextesPdf(m) : new List<string>());
            // An ambiguous choice returns an unsaved refusal. The reply is written in Spanish then
            // French and goes to the sender address.
            if (motif == MotifChoix.Ambigu)
                return new Resultat(new ImportEmail { Statut = "refuse", Expediteur = m.From.ToString().Replace("\0", "") },
                    Langues.Texte("Iem_ExpediteurAmbigu", "es") + "\n\n" + Langues.Texte("Iem_ExpediteurAmbigu", "fr"), adresse);
            // A null choice falls back to the fallback company.
            var choisie = societe ?? societeRepos;
            rattacher(choisie);
            return await Traiter(m, choisie, importer);
        }
        finally { rattacher(societeRepos); }
    }

    /// <summary>Textes des PDF du mail, hors relevés; un PDF sans couche texte passe par l'OCR local.</summary>
    private static async Task<List<string>> TextesPdf(MimeMessage m)
    {
        // Builds one text per attached PDF, in attachment order, skipping files whose extension
        // marks them as bank statements.
        var textes = new List<string>();
        foreach (var p in PiecesPdf(m).pdf.Where(p => !EstReleveTexte(p.nom)))
        {
            string texte;
            // A PDF whose reading throws counts as having no text.
            try { texte = LecturePdfLocale.Texte(p.octets); } catch { texte = ""; }
            // An empty text layer triggers local OCR on a copy written to a fresh temporary
            // folder. The folder is deleted in finally, and the OCR output file is deleted after
            // it is read.
            if (texte.Trim() == "")
            {
                var dossier = Directory.CreateTempSubdirectory("telvavel-email-").FullName;
                try {
                    var ocr = await OcrLocal.Convertir(Ecrire(dossier, 0, p.nom, p.octets), false, false);
                    // Any OCR failure leaves an empty text, so one bad PDF does not stop the
                    // others from being read.
                    if (ocr != null) { try { texte = LecturePdfLocale.Texte(File.ReadAllBytes(ocr)); } finally { File.Delete(ocr); } }
                }
                catch { texte = ""; }
                finally { Directory.Delete(dossier, true); }
            }
            textes.Add(texte);
        }
        return textes;
    }

    /// <summary>Extension d'un relevé.</summary>
    private static bool EstReleveTexte(string nom) => ImportReleves.Extensions.Contains(Path.GetExtension(nom).ToLowerInvariant());

    /// <summary>Pièces jointes PDF d'un mail, avec leurs noms, et les pièces écartées avec le motif
    /// à reporter à l'expéditeur (vide pour une pièce d'un type non pris).</summary>
    public static (List<(string nom, byte[] octets)> pdf, List<(string nom, string motif)> ignorees) PiecesPdf(MimeMessage m)
    {
        // Files to import; despite the name, this includes non-PDF parts named .pdf or carrying a
        // statement extension.
        var pdf = new List<(string nom, byte[] octets)>();
        // Reported pieces. An empty reason means an unsupported type; a non-empty reason is a
        // refusal shown to the sender.
        var ignorees = new List<(string nom, string motif)>();
        void Parcourir(MimeMessage message)
        {
            foreach (var part in message.BodyParts)
            {
                // Attached messages are walked recursively, so pieces inside a forwarded mail are
                // collected too.
                if (part is MessagePart mp && mp.Message != null) { Parcourir(mp.Message); continue; }
                if (part is not MimePart pj) continue;
                var estPdf = pj.ContentType.IsMimeType("application", "pdf");
                // Un logo ou une signature n'est pas une pièce.
                if (pj.ContentType.MediaType.Equals("image", StringComparison.OrdinalIgnoreCase)
                    && (pj.ContentId is { Length: > 0 } || pj.ContentDisposition?.Disposition == "inline")) continue;
                // Un PDF sans nom en reçoit un; une autre pièce sans nom est écartée.
                var nom = pj.FileName;
                // Parts without a file name that are not PDF, such as the text body, are dropped
                // without any report.
                if (nom is not { Length: > 0 } && !estPdf) continue;
                // An unnamed PDF is numbered after every piece kept or reported so far. For
                // example, after 2 PDFs and 1 ignored piece it becomes "piece-4.pdf".
                if (nom is not { Length: > 0 }) nom = $"piece-{pdf.Count + ignorees.Count + 1}.pdf";
                if (!estPdf && !nom.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) && !EstReleveTexte(nom))
                { ignorees.Add((nom, "")); continue; }
                using var flux = new MemoryStream();
                // Decoding undoes the transfer encoding, so the size check below applies to the
                // real file size.
                pj.Content?.DecodeTo(flux);
                // Un mail ne peut pas monopoliser le serveur.
                if (flux.Length > TailleMax) { ignorees.Add((nom, T.Iem_TropGros)); continue; }
                // The size check comes first, so an oversized piece does not use one of the 50
                // slots. From the 51st accepted piece onward, each is reported as too many.
                if (pdf.Count >= PdfMax) { ignorees.Add((nom, T.Iem_TropDePdf)); continue; }
                pdf.Add((nom, flux.ToArray()));
            }
        }
        Parcourir(m);
        return (pdf, ignorees);
    }

    /// <summary>
    /// Traite un courrier reçu pour une société: importe ses pièces jointes. Idempotent: un même courrier
    /// traité deux fois ne crée rien en double. Retourne le compte rendu de l'import, enregistré.
    /// </summary>
    public static async Task<Resultat> Traiter(MimeMessage m, int societeId, Func<IReadOnlyList<string>, Task<List<LigneBilanEmail>>>? importer = null)
    {
        // Loads the company's data, so Donnees.Responsables and Donnees.Societe used below refer
        // to this company.
        Donnees.Charger(societeId);
        // Uses the Message-ID with NUL characters removed. When it is missing, a hash of the whole
        // message is used instead, so the same raw mail always maps to the same record.
        var identifiant = m.MessageId is { Length: > 0 } id ? id.Replace("\0", "") : Empreinte(m);
        // A stored record is returned unchanged in two cases: its status is neither "en_cours" nor
        // "refuse", or it is "refuse" and the sender is still not accepted. An "en_cours" record
        // is an interrupted attempt and is retried.
        var import = Stockage.ImportParMessage(societeId, identifiant);
        // Un import déjà traité n'est pas refait; un refus ne l'est que si l'expéditeur est désormais accepté.
        if (import != null && import.Statut is not "en_cours" and not "refuse"
            || import is { Statut: "refuse" } && ExpediteurAccepte(m, Donnees.Responsables, Donnees.Societe) == null)
            return new Resultat(import, null, null);

        import ??= new ImportEmail { MessageId = identifiant, RecuLe = m.Date == DateTimeOffset.MinValue ? DateTime.UtcNow : m.Date.UtcDateTime };
        import.Expediteur = m.From.ToString().Replace("\0", "");
        import.Sujet = (m.Subject ?? "").Replace("\0", "");

        var autorise = ExpediteurAccepte(m, Donnees.Responsables, Donnees.Societe);
        // A refusal produces no reply text and no recipient, so nothing is sent back to an
        // unaccepted sender. Each PDF is still listed as refused in the stored bilan.
        if (autorise == null)
        {
            import.Statut = "refuse";
            import.Bilan = PiecesPdf(m).pdf.Select(x => new LigneBilanEmail(x.nom, "facture", null, "refuse", "", "")).ToList();
            Stockage.EnregistrerImport(societeId, import);
            return new Resultat(import, null, null);
        }

        // Earlier attempts that crashed or threw already used up the limit. The import is closed
        // as an error and the sender is told.
        if (import.Essais >= EssaisMax)
        { import.Statut = "erreur"; import.Bilan = [new("", "ignore", null, "erreur", T.Iem_ImportInterrompu)]; Stockage.EnregistrerImport(societeId, import); return new Resultat(import, Reponse(import, autorise.Langue), autorise.Email.Trim()); }

        // Saving "en_cours" with the incremented Essais before importing means a crash during the
        // import still counts as an attempt.
        var (pdf, ignorees) = PiecesPdf(m);
        import.Essais++;
        import.Statut = "en_cours";
        Stockage.EnregistrerImport(societeId, import);

        // The temporary folder is deleted in finally, whether the import succeeds or throws.
        var dossier = Directory.CreateTempSubdirectory("telvavel-email-").FullName;
        try
        {
            var chemins = pdf.Select((p, k) => Ecrire(dossier, k, p.nom, p.octets)).ToList();
            // With no file to import, the importer is not called. The default importer takes its
            // import type from the subject.
            var bilan = chemins.Count == 0 ? [] : await (importer ?? (c => ImporterPdf(c, TypesImport.DeLObjet(m.Subject))))(chemins);

            // Reported pieces are appended after the imported ones. An empty reason gives
            // "ignore", any other reason gives "refuse".
            bilan.AddRange(ignorees.Select(x => new LigneBilanEmail(x.nom, "ignore", null, x.motif == "" ? "ignore" : "refuse", x.motif)));
            import.Bilan = bilan;
            import.Statut = "importe";
        }
        catch (Exception e)
        {
            // While attempts remain, an exception leaves the record "en_cours" with no reply, so a
            // later call retries. For example, if the third attempt throws, Essais is 3, the test
            // fails and the record becomes "erreur" with the exception message.
            if (import.Essais < EssaisMax) { Stockage.EnregistrerImport(societeId, import); return new Resultat(import, null, null); }
            import.Statut = "erreur";
            import.Bilan = [new("", "ignore", null, "erreur", e.Message)];
        }
        finally { Directory.Delete(dossier, true); }

        // The final state is saved, and the reply goes to the trimmed address of the accepted
        // sender.
        Stockage.EnregistrerImport(societeId, import);
        return new Resultat(import, Reponse(import, autorise.Langue), autorise.Email.Trim());
    }

    /// <summary>Vrai pour un import qui n'est plus en cours.</summary>
    public static bool ASupprimer(ImportEmail i) => i.Statut != "en_cours";

    private static string Ecrire(string dossier, int rang, string nom, byte[] contenu)
    {
        // Keeps only the file-name part and removes characters that are invalid in file names. For
        // example, "../Facture mars.pdf" becomes "Facture mars.pdf".
        var propre = string.Concat(Path.GetFileName(nom).Split(Path.GetInvalidFileNameChars()));
        // An extension longer than 10 characters is not preserved when the name is truncated.
        var ext = Path.GetExtension(propre) is { Length: <= 10 } e ? e : "";
        // Names are cut to 60 characters, keeping the extension at the end.
        if (propre.Length > 60) propre = propre[..(60 - ext.Length)] + ext;
        // Prefixes the 1-based rank on two digits, e.g. "01-Facture mars.pdf". An empty name
        // becomes "01-piece.pdf".
        var chemin = Path.Combine(dossier, $"{rang + 1:00}-{(propre is "" ? "piece.pdf" : propre)}");
        File.WriteAllBytes(chemin, contenu);
        return chemin;
    }

    private static string Empreinte(MimeMessage m)
    {
        using var flux = new MemoryStream();
        m.WriteTo(flux);
        // Formats the SHA-256 of the serialized message in uppercase hex inside angle brackets,
        // shaped like a Message-ID.
        return "<sha256-" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(flux.ToArray())) + ">";
    }

    /// <summary>
    /// Undoes the "NN-" prefix added by Ecrire: when the third character is '-', the first three
    /// characters are dropped, so "01-Facture.pdf" gives "Facture.pdf".
    /// </summary>
    private static string NomOrigine(string fichier) => fichier.Length > 3 && fichier[2] == '-' ? fichier[3..] : fichier;

    /// <summary>Importe les pièces enregistrées: les relevés, puis le reste selon le type, et rapproche
    /// les nouveaux mouvements bancaires.</summary>
    public static async Task<List<LigneBilanEmail>> ImporterPdf(IReadOnlyList<string> chemins, TypeImport type = TypeImport.Automatique)
    {
        // A file is treated as a statement if Releve was requested, if its extension is a
        // statement extension, or, in automatic mode, if ImportReleves recognizes it.
        var enReleves = chemins.Where(c => type == TypeImport.Releve || EstReleveTexte(c)
            || type == TypeImport.Automatique && ImportReleves.EstReleve(c)).ToList();
        List<ImportPdf.Resultat> resultats = enReleves.Count == 0 ? [] : ImportReleves.Importer(enReleves);

        var lignes = BilanReleves(resultats);
        // Every file not taken as a statement goes through the import for the requested type.
        var reste = chemins.Except(enReleves).ToList();
        if (reste is { Count: > 0 }) lignes.AddRange(await ImporterDepenses(reste, type));

        // Gathers the bank movements newly added by the statements. Only these are passed to
        // automatic reconciliation.
        var nouveaux = resultats.Select(r => r.Fiche).OfType<ImportReleves.Lu>().SelectMany(l => l.Nouveaux).ToHashSet();
        if (nouveaux.Count == 0) return lignes;
        // A false result is reported as one bilan line without a file name, and the lines already
        // built are returned.
        if (await RapprochementBancaire.Automatique(new List<string>(), null, nouveaux) == false)
        {
            lignes.Add(new LigneBilanEmail("", "rapprochement", null, "refuse", T.Iem_RapprochementNonEnregistre));
            return lignes;
        }

        // Lists the reconciled movements (Affecte not 0) by date, each followed by its distinct,
        // non-empty invoice and third-party labels.
        var rapproches = nouveaux.Where(m => m.Affecte != 0).OrderBy(m => m.Date).Select(m =>
        {
            var c = $"\n  • {Impression.Date(m.Date)} {Impression.Euro(m.Montant)} {m.Libelle}";
            var dest = string.Join(", ", m.Reglements.Select(r => Tresorerie.Joindre(r.NumeroFacture, r.NomTiers)).Where(x => x != "").Distinct());
            return c + (dest.Length > 0 ? " → " + dest : "");
        }).ToList();
        // All reconciled movements are combined into a single bilan line.
        if (rapproches.Count > 0) lignes.Add(new LigneBilanEmail("", "rapprochement", null, "importe", "", string.Concat(rapproches)));
        return lignes;
    }

    /// <summary>
    /// A statement that was read counts as "doublon" when it added no movement. A result with
    /// neither a fiche nor a problem throws, which Traiter handles as a failed attempt.
    /// </summary>
    private static List<LigneBilanEmail> BilanReleves(List<ImportPdf.Resultat> resultats)
        => resultats.Select(r => r.Fiche is ImportReleves.Lu l
            ? new LigneBilanEmail(NomOrigine(r.Fichier), "releve", null, l.Nouveaux.Count > 0 ? "importe" : "doublon", "", l.Libelle)
            : r.Probleme switch
            {
                "" => throw new InvalidOperationException(T.Iem_EnregistrementRefuse),
                var p when p == T.Fen_Norma43Coupe && !EstReleveTexte(r.Fichier) => new LigneBilanEmail(NomOrigine(r.Fichier), "releve", null, "refuse", T.Iem_TypeContraire),
                _ => new LigneBilanEmail(NomOrigine(r.Fichier), "releve", null, "refuse", r.Probleme),
            }).ToList();

    /// <summary>Importe les pièces qui ne sont pas des relevés selon le type demandé; par défaut des
    /// factures fournisseur, avec les bulletins de paie repérés parmi elles.</summary>
    private static async Task<List<LigneBilanEmail>> ImporterDepenses(IReadOnlyList<string> chemins, TypeImport type)
    {
        // Each branch records the ids that existed before the import, so results pointing to them
        // can be recognized as duplicates.
        switch (type)
        {
            case TypeImport.Impot:
            {
                var avant = Donnees.Impots.Select(i => i.Id).ToHashSet();
                return Bilan("impot", ImportPdf.ImporterImpots(chemins), avant,
                    f => f is Impot i ? Tresorerie.Joindre(i.Modele, i.Periode) : "", f => ((Impot)f).Id);
            }
            case TypeImport.CompteCourant:
            {
                var avant = Donnees.ComptesCourants.Select(l => l.Id).ToHashSet();
                return Bilan("compte_courant", ImportPdf.ImporterCompteCourant(chemins), avant,
                    f => ((LigneCompteCourant)f).Libelle, f => ((LigneCompteCourant)f).Id);
            }
            case TypeImport.Commande:
            {
                var avant = Donnees.Commandes.Select(c => c.Id).ToHashSet();
                var res = await ImportPdf.ImporterCommandes(chemins);
                return Bilan("commande", res, avant,
                    f => Tresorerie.Joindre(((Commande)f).Numero, ((Commande)f).NomTiers), f => ((Commande)f).Id);
            }
            default:
            {
                // By default, files are imported as supplier invoices. The aBulletins list is
                // filled during that call, and its paths are then imported as payslips.
                var existants = Donnees.Documents.Select(d => d.Id).ToHashSet();
                var bulletins = Donnees.Bulletins.Select(b => b.Id).ToHashSet();

                var aBulletins = new List<string>();
                var resultats = await ImportPdf.Importer(chemins, DalsaLix.Models.TypeDocument.Facture, DalsaLix.Models.Sens.Fournisseur, null, aBulletins)
                    ?? throw new InvalidOperationException(T.Iem_EnregistrementRefuse);
                // An id met a second time within this mail is also marked "doublon", so one
                // document is counted as imported only once.
                var vus = new HashSet<int>();
                var lignes = resultats.Select(r => r.Fiche is Document d
                    ? new LigneBilanEmail(NomOrigine(r.Fichier), "facture", d.Id,
                        existants.Contains(d.Id) || !vus.Add(d.Id) ? "doublon"
                        : r.Probleme == "" ? "importe" : "a_verifier", r.Probleme,
                        Tresorerie.Joindre(d.Numero, Donnees.Tiers(d.TiersId)?.ToString() ?? "") + (r.Info == "" ? "" : $" ({r.Info})"))
                    : new LigneBilanEmail(NomOrigine(r.Fichier), "facture", null, r.Probleme.Contains(T.Iem_Illisible) ? "illisible" : "refuse", r.Probleme)).ToList();
                // A null result from the payslip import marks every payslip as refused.
                if (aBulletins.Count > 0)
                {
                    var lus = await ImportBulletins.Importer(aBulletins, null);
                    if (lus == null)
                        lignes.AddRange(aBulletins.Select(c => new LigneBilanEmail(NomOrigine(Path.GetFileName(c)), "bulletin", null, "refuse", T.Iem_EnregistrementRefuse)));
                    else
                        lignes.AddRange(lus.Select(r => r.Bulletin is { } b
                            ? new LigneBilanEmail(NomOrigine(r.Fichier), "bulletin", b.Id,
                                bulletins.Contains(b.Id) ? "doublon" : r.Probleme == "" ? "importe" : "a_verifier", r.Probleme,
                                Tresorerie.Joindre(Donnees.Salarie(b.SalarieId)?.ToString() ?? "", b.LibellePeriode))
                            : new LigneBilanEmail(NomOrigine(r.Fichier), "bulletin", null, "refuse", r.Probleme)));
                }
                return lignes;
            }
        }
    }

    /// <summary>Compte rendu de l'import d'un type de pièces; avant: les identifiants déjà connus.</summary>
    private static List<LigneBilanEmail> Bilan(string type, List<ImportPdf.Resultat>? resultats, HashSet<int> avant, Func<object, string> libelle, Func<object, int> id)
        => (resultats ?? throw new InvalidOperationException(T.Iem_EnregistrementRefuse)).Select(r => r.Fiche is { } f
            ? new LigneBilanEmail(NomOrigine(r.Fichier), type, id(f), avant.Contains(id(f)) && r.Probleme != "" ? "doublon" : r.Probleme == "" ? "importe" : "a_verifier", r.Probleme, libelle(f))
            : new LigneBilanEmail(NomOrigine(r.Fichier), "facture", null, r.Probleme.Contains(T.Iem_Illisible) ? "illisible" : "refuse", r.Probleme)).ToList();

    /// <summary>
    /// Maps a bilan type to its message key. "facture" and any other unknown type use the invoice
    /// message.
    /// </summary>
    private static string CleImporte(string type) => type switch
    {
        "bulletin" => "Iem_BulletinImporte",
        "impot" => "Iem_ImpotImporte",
        "compte_courant" => "Iem_CompteCourantImporte",
        "commande" => "Iem_CommandeImportee",
        "releve" => "Iem_ReleveImporte",
        "rapprochement" => "Iem_Rapprochement",
        _ => "Iem_FactureImportee",
    };

    /// <summary>Traduit dans la langue voulue les motifs connus contenus dans un problème.</summary>
    private static string Motif(string probleme, string langue)
        => Motifs.Aggregate(probleme, (p, k) => T.ResourceManager.GetString(k) is { Length: > 0 } texte
            ? p.Replace(texte, Langues.Texte(k, langue)) : p);

    /// <summary>Texte de la réponse à l'expéditeur, dans sa langue.</summary>
    public static string Reponse(ImportEmail i, string langue)
    {
        // Formats a message template in the requested language with the given arguments.
        string L(string nom, params object[] a) => string.Format(Langues.Texte(nom, langue), a);

        var lignes = new List<string> { L("Iem_ReponseDebut", i.Sujet), "" };
        // For an "erreur" import, only the first bilan line's problem is reported, and the
        // per-file lines below are skipped.
        if (i.Statut == "erreur")
            lignes.Add(L("Iem_ReponseErreur", Motif(i.Bilan.FirstOrDefault()?.Probleme ?? "", langue)));
        else if (i.Bilan.Count == 0)
            lignes.Add(L("Iem_AucunPdf"));
        foreach (var e in i.Statut == "erreur" ? new List<LigneBilanEmail>() : i.Bilan)
        {
            // A refusal without a file name, such as a failed reconciliation, shows only its
            // translated reason.
            var texte = e.Resultat switch
            {
                "importe" => L(CleImporte(e.Type), e.Fichier, e.Libelle),
                "a_verifier" => L(CleImporte(e.Type), e.Fichier, e.Libelle) + " — " + L("Iem_AVerifier", Motif(e.Probleme, langue)),
                "doublon" => L("Iem_Doublon", e.Fichier, e.Libelle),
                "illisible" => L("Iem_NonImporte", e.Fichier, Langues.Texte("Iem_Illisible", langue)),
                "ignore" => L("Iem_Ignore", e.Fichier),
                _ when e.Fichier == "" => Motif(e.Probleme, langue),
                _ => L("Iem_NonImporte", e.Fichier, Motif(e.Probleme, langue)),
            };
            lignes.Add("- " + texte);
        }
        lignes.AddRange(["", L("Iem_ReponseFin")]);
        return string.Join("\n", lignes);
    }

    /// <summary>Clés des motifs traduisibles, les plus longs textes d'abord.</summary>
    private static readonly string[] Motifs = new[]
    {
        "Iem_TypeContraire", "Iem_TropGros", "Iem_TropDePdf", "Iem_EnregistrementRefuse", "Iem_ImportInterrompu",
        "Iem_RapprochementNonEnregistre", "Iem_Illisible", "Fen_Norma43Coupe", "Pdf_SalarieNonTrouve", "Pdf_DejaImpot",
        "Pdf_CompteCourantNonLu", "Pdf_Banque", "Pdf_BanqueCourt", "Pdf_PasFacture", "Pdf_ImpotNonLu", "Pdf_ImpotMontant",
        "Pdf_DejaCompteCourant", "Pdf_PaiementCarte", "Pdf_ReleveDejaRapproche", "Pdf_ChantierAChoisir",
    }.OrderByDescending(k => T.ResourceManager.GetString(k)?.Length ?? 0).ToArray();

    /// <summary>
    /// A null Reponse means no reply is to be sent. Destinataire is the address the reply goes to.
    /// </summary>
    public record Resultat(ImportEmail Import, string? Reponse, string? Destinataire);
}
