/*
 * Works out who must be emailed when a follow-up appointment note is created, changed, closed or
 * deleted, then sends the emails. Photo takes a snapshot of the note before an edit. AEnvoyer
 * compares that snapshot with the edited note and returns who gets an invitation or a
 * cancellation. DemanderAuClient then decides by dialog whether the client is included. Envoyer
 * builds one message per recipient, each with its own language and an ICS attachment.
 */
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>Calcule les envois dus, puis prépare et envoie le courriel par l'intermédiaire du serveur.</summary>
public static class RendezVousEnvoi
{
    /// <summary>
    /// When set, Envoyer calls this delegate synchronously instead of the server, once per
    /// recipient lot.
    /// </summary>
    internal static Action<IReadOnlyList<string>, string, string, IReadOnlyList<PieceJointe>>? EnvoiPourTests { get; set; }

    /// <summary>
    /// A note with Version 0 has no snapshot, so AEnvoyer treats it as not yet an active
    /// appointment; the id lists are deduplicated to match what AEnvoyer builds.
    /// </summary>
    public static PhotoRdv? Photo(NoteSuivi n) => n.Version == 0 ? null
        : new(n.DateAction, n.HeureRdv, n.DureeRdv, n.ResponsableIds.Distinct().ToList(), n.Cloturee, n.SalarieIds.Distinct().ToList());

    /// <summary>
    /// EnvoiRdv fields are, in order: client type, then responsables invited and cancelled, then
    /// salariés invited and cancelled.
    /// </summary>
    public static EnvoiRdv AEnvoyer(PhotoRdv? avant, NoteSuivi apres, DateTime aujourdhui)
    {
        // An appointment counted as active before only if it had an hour and was not closed.
        bool active = avant is { Heure: not null } && !avant.Cloturee;
        bool activeApres = apres is { EstRendezVous: true, Cloturee: false };
        var respAprès = apres.ResponsableIds.Distinct().ToList();
        var salAprès = apres.SalarieIds.Distinct().ToList();
        var rien = Array.Empty<int>();

        // A new or reactivated appointment invites the client and every current participant.
        if (!active) return activeApres ? new(TypeEnvoiRdv.Confirmation, respAprès, rien, salAprès, rien) : EnvoiRdv.Rien;
        // Closing keeps HeureRdv, so closing a meeting dated today or earlier sends nothing, while
        // closing one dated tomorrow sends a full cancellation; removing the hour cancels whatever
        // the date.
        if (!activeApres) return apres.HeureRdv != null && (avant.Date == null || avant.Date.Value.Date <= aujourdhui.Date) ? EnvoiRdv.Rien
            : new(TypeEnvoiRdv.Annulation, rien, avant.Responsables, rien, avant.Salaries);

        // People dropped from the lists are always sent a cancellation, whether or not the time
        // changed.
        var respPerdus = avant.Responsables.Except(respAprès).ToList();
        var salPerdus = avant.Salaries.Except(salAprès).ToList();
        // Any change to date, hour or duration re-invites the client and everyone remaining.
        if (avant.Date != apres.DateAction || avant.Heure != apres.HeureRdv || avant.Duree != apres.DureeRdv)
            return new(TypeEnvoiRdv.Confirmation, respAprès, respPerdus, salAprès, salPerdus);
        // With the same time, only newcomers are invited and the client gets nothing: before {1,2}
        // and after {2,3} invites 3 and cancels 1.
        return new(null, respAprès.Except(avant.Responsables).ToList(), respPerdus, salAprès.Except(avant.Salaries).ToList(), salPerdus);
    }

    /// <summary>
    /// Checks affaire, then tiers, then chantier, in that order; the first id present decides, with
    /// no fallback if its record is missing.
    /// </summary>
    public static Tiers? ContactDe(NoteSuivi n) => n.AffaireId is int a ? Donnees.Affaire(a)?.Contact
        : n.TiersId is int t ? Donnees.Tiers(t)
        : n.ChantierId is int c ? Donnees.Chantier(c)?.Client : null;

    static (string nom, string courriel, string langue) Client(NoteSuivi n)
    {
        var contact = ContactDe(n);
        // Without a contact the email is empty, which later drops the client, and the language
        // defaults to French.
        return contact == null ? ("", "", "fr") : (contact.ToString(), contact.Email.Trim(), contact.Langue);
    }

    public static async Task<EnvoiRdv?> Preparer(NoteSuivi n, PhotoRdv? avant)
        => await DemanderAuClient(n, AEnvoyer(avant, n, DateTime.Today));

    /// <summary>Prépare l'annulation d'un rendez-vous supprimé : un rendez-vous clos ou passé
    /// se supprime sans courriel.</summary>
    public static async Task<EnvoiRdv?> PreparerSuppression(NoteSuivi n)
        => n is { EstRendezVous: true, Cloturee: false } && n.DateAction is { } date && date.Date >= DateTime.Today
            ? await DemanderAuClient(n, new(TypeEnvoiRdv.Annulation, [],
                n.ResponsableIds.Distinct().ToList(), [], n.SalarieIds.Distinct().ToList()))
            : null;

    /// <summary>Demande s'il faut aussi prévenir le client. Il est écarté si la note a un responsable,
    /// s'il n'a pas de courriel ou si l'envoi est refusé.</summary>
    static async Task<EnvoiRdv?> DemanderAuClient(NoteSuivi n, EnvoiRdv envoi)
    {
        // A note with a ResponsableId never notifies the client.
        if (n.ResponsableId != null) envoi = envoi with { Client = null };
        if (envoi.Client is { } sort)
        {
            var (nom, courriel, _) = Client(n);
            if (courriel == "")
            {
                await Fenetres.Informer(T.Rdv_PasDEmail.F(nom));
                return envoi with { Client = null };
            }
            if (!await Fenetres.Confirmer((sort == TypeEnvoiRdv.Annulation ? T.Rdv_EnvoyerAnnulation : T.Rdv_EnvoyerConfirmation).F(nom), T.Rdv_Envoyer))
                return envoi with { Client = null };
            // ConfirmeLe is set when the user accepts, before any send, and is only kept if the
            // caller saves the note.
            if (sort == TypeEnvoiRdv.Confirmation) n.ConfirmeLe = DateTime.Now;
        }
        return envoi;
    }

    public static bool PeutRenvoyer(NoteSuivi n)
        => n is { EstRendezVous: true, Cloturee: false, Version: > 0 }
            && n.ResponsableId == null && Client(n).courriel != "";

    /// <summary>Renvoie la confirmation au seul client et note la date de confirmation.</summary>
    public static async Task<string?> RenvoyerAuClient(NoteSuivi n)
    {
        // Any failed condition, not only a missing email, returns the no-email message.
        if (!PeutRenvoyer(n)) return T.Rdv_PasDEmail.F(Client(n).nom);
        // No snapshot is passed, so the start time must come from the note itself.
        string? erreur = await Envoyer(n, EnvoiRdv.Rien with { Client = TypeEnvoiRdv.Confirmation }, null);
        if (erreur != null) return erreur;
        n.ConfirmeLe = DateTime.Now;
        return Donnees.Enregistrer(n) ? null : T.Rdv_ConfirmationNonNotee;
    }

    /// <summary>Ferme le rendez-vous et prévient les invités. Une défaillance n'annule pas la fermeture.</summary>
    public static async Task<bool> Cloturer(NoteSuivi n)
    {
        // The snapshot is taken before closing so that AEnvoyer sees the change from active to
        // closed.
        var avant = Photo(n);
        n.Cloturee = true;
        n.DateCloture = DateTime.Today;
        var envoi = await Preparer(n, avant);
        // If the save fails, the closing is undone and no email is sent.
        if (!Donnees.Enregistrer(n)) { n.Cloturee = false; n.DateCloture = null; return false; }
        // Send errors are only shown; the closing stays saved and true is returned.
        if (await Envoyer(n, envoi, avant) is { } erreur) await Fenetres.Informer(erreur);
        return true;
    }

    /// <summary>Envoie l'invitation ou l'annulation au client, aux responsables et aux salariés.
    /// Les échecs sont regroupés dans le message renvoyé.</summary>
    public static async Task<string?> Envoyer(NoteSuivi n, EnvoiRdv? envoi, PhotoRdv? avant)
    {
        // A cancellation may concern a note that no longer has an hour, so the snapshot's date
        // plus hour is used in that case.
        DateTime? debut = n.DebutRdv ?? (avant is { Date: { } d, Heure: { } h } ? d.Date + h : null);
        if (envoi == null || debut == null) return null;

        var s = Donnees.Societe;
        // The first responsable with a name supplies the signature and the reply-to address; the
        // signature leaves out blank name, phone or email lines.
        var resp = n.ResponsableIds.Select(Donnees.Responsable).OfType<Responsable>().FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.Nom));
        var infos = new InfosRendezVous(s.Id, n.Id, n.Version, n.Resume, debut.Value, n.DureeRdv ?? avant?.Duree ?? 0, Lieu(n), s.Nom, s.SmtpExpediteur,
            resp == null ? "" : string.Join('\n', new[] { resp.Nom.Trim(), resp.Telephone.Trim(), resp.Email.Trim() }.Where(x => x != "")));
        string? repondreA = string.IsNullOrWhiteSpace(resp?.Email) ? null : resp.Email.Trim();

        // One lot per recipient, so that each message uses that recipient's language.
        var lots = new List<(IReadOnlyList<string> destinataires, TypeEnvoiRdv type, string langue)>();
        if (envoi.Client is { } t && Client(n).courriel is { Length: > 0 } courriel) lots.Add(([courriel], t, Client(n).langue));

        void AjouterResponsables(IEnumerable<int> ids, TypeEnvoiRdv type)
        {
            // Unknown ids and blank emails are skipped without any error.
            foreach (var r in ids.Select(Donnees.Responsable).Where(r => !string.IsNullOrWhiteSpace(r?.Email)))
                lots.Add(([r!.Email.Trim()], type, r.Langue));
        }
        AjouterResponsables(envoi.ResponsablesInvites, TypeEnvoiRdv.Confirmation);
        AjouterResponsables(envoi.ResponsablesAnnules, TypeEnvoiRdv.Annulation);
        void AjouterSalaries(IEnumerable<int> ids, TypeEnvoiRdv type)
        {
            foreach (var s in ids.Select(Donnees.Salarie).Where(x => !string.IsNullOrWhiteSpace(x?.Email)))
                lots.Add(([s!.Email.Trim()], type, s.Langue));
        }
        AjouterSalaries(envoi.SalariesInvites, TypeEnvoiRdv.Confirmation);
        AjouterSalaries(envoi.SalariesAnnules, TypeEnvoiRdv.Annulation);

        var erreurs = new List<string>();
        // A failure on one recipient does not stop the others; the inner exception's message is
        // preferred when there is one.
        foreach (var (a, type, langue) in lots)
        {
            var (objet, corps) = RendezVous.Email(infos, type, langue);
            // The ICS content is marked as a cancellation for Annulation lots.
            var pieces = new[] { new PieceJointe("invitation.ics", System.Text.Encoding.UTF8.GetBytes(RendezVous.Ics(infos, type == TypeEnvoiRdv.Annulation))) };
            try
            {
                if (EnvoiPourTests != null) EnvoiPourTests(a, objet, corps, pieces);
                else await Task.Run(() => CourrielServeur.Envoyer(s.Id, s.SmtpExpediteur, a, objet, corps, pieces, s.Logo, repondreA));
            }
            catch (Exception ex) { erreurs.Add(string.Join(", ", a) + " : " + (ex.InnerException?.Message ?? ex.Message)); }
        }
        // Null means every lot was sent, or there was nothing to send.
        return erreurs.Count == 0 ? null : T.Rdv_EnvoiImpossible.F(string.Join("\n", erreurs));
    }

    public static string Lieu(NoteSuivi n)
    {
        // Blank parts are dropped: street "" with postcode "75001" and city "" gives "75001".
        static string Adresse(string rue, string cp, string ville) => string.Join(", ", new[] { rue, (cp + " " + ville).Trim() }.Where(x => x.Trim() != ""));
        var a = Donnees.Affaire(n.AffaireId);
        var ch = Donnees.Chantier(n.ChantierId ?? a?.ChantierId);
        var c = ContactDe(n);
        // Chantier address first (the note's own chantier or the affaire's), then the affaire's
        // address, then the contact's address, but only when the note has no chantier; empty if
        // none is found.
        return new[] {
            ch == null ? "" : Adresse(ch.Adresse, ch.CodePostal, ch.Ville),
            a == null ? "" : Adresse(a.Adresse, a.CodePostal, a.Ville),
            c != null && n.ChantierId == null ? Adresse(c.Adresse, c.CodePostal, c.Ville) : ""
        }.FirstOrDefault(x => x != "") ?? "";
    }
}
