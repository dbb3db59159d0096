using Dapper;
using DalsaLix.Services;
using Npgsql;

namespace ServeurErp.Tests;

/// <summary>Les tâches de serveur du programme sur la base du serveur de remplacement : rappels de
/// rendez-vous et avertissements d'actions (Avertissements), demandes du site (MessagesSite).</summary>
public partial class ServeurErpTests
{
    /// <summary>
    /// Friday 14 November 2025 at 08:00, the "now" given to every task; adding one day gives
    /// Saturday the 15th.
    /// </summary>
    static readonly DateTime Vendredi = new(2025, 11, 14, 8, 0, 0);

    NpgsqlConnection Ouvrir()
    {
        var c = new NpgsqlConnection(serveur.Chaine + "telvavel");
        c.Open();
        // Gives company 1 an SMTP server, a sender and a password. The sender address is the
        // recipient of the summary checked in the warnings test. A conflicting password row is
        // skipped, so calling this again does not fail.
        c.Execute("""
            UPDATE societe SET smtp_serveur = '127.0.0.1', smtp_expediteur = 'bureau@essai.es' WHERE id = 1;
            INSERT INTO parametres_secrets (societe_id, cle, valeur) VALUES (1, 'smtp_mot_de_passe', 'x') ON CONFLICT DO NOTHING;
            """);
        return c;
    }

    [Fact]
    public void RappelsDesRendezVousConfirmesJusquAuLundiLeVendrediDansLaLangueDuClient_PassesClos()
    {
        using var c = Ouvrir();
        var client = c.ExecuteScalar<int>("INSERT INTO tiers (societe_id, nom, email, langue) VALUES (1, 'García', 'garcia@exemple.es', 'es') RETURNING id");
        // Books a 10:00 appointment of 1.5 hours, which is shown as "1 h 30", on the given
        // November day. It is confirmed at 07:00 on the day in the second argument.
        int Rdv(int jour, int confirme) => c.ExecuteScalar<int>(
            "INSERT INTO note_suivi (societe_id, tiers_id, texte, date_action, heure_rdv, duree_rdv, confirme_le) VALUES (1, @client, 'Visite', @date, '10:00', 1.5, @confirme) RETURNING id",
            new { client, date = new DateTime(2025, 11, jour), confirme = new DateTime(2025, 11, confirme, 7, 0, 0) });
        // Saturday 15 and Monday 17 are expected. Tuesday 18, today 14, Saturday 15 confirmed on
        // the 14th and the past 13th are not.
        var (samedi, lundi) = (Rdv(15, 10), Rdv(17, 10));
        Rdv(18, 10);
        Rdv(14, 10);
        Rdv(15, 14);
        var passe = Rdv(13, 10);
        var envois = new List<(string A, string Objet, string Corps)>();
        // Keeps only the first recipient, the subject and the body of each message.
        List<int> Rappeler(DateTime quand) => Avertissements.Rappels(c, 1, quand, (_, _, a, objet, corps, _, _) => envois.Add((a[0], objet, corps)));

        // Rien le samedi ; le vendredi, samedi et lundi (pas aujourd'hui, pas mardi, pas confirmé du jour).
        Assert.Empty(Rappeler(Vendredi.AddDays(1)));
        Assert.Equal([samedi, lundi], Rappeler(Vendredi));
        Assert.Equal(("garcia@exemple.es", "Recordatorio: cita el 15/11/2025 a las 10:00 — Essai"), (envois[0].A, envois[0].Objet));
        Assert.Contains("El 15/11/2025 a las 10:00 (duración: 1 h 30)", envois[0].Corps);
        // A second run on the same Friday sends nothing, since both reminders are already
        // recorded.
        Assert.Empty(Rappeler(Vendredi));
        // La fiche du rendez-vous, modifiée puis abandonnée, garde son rappel : enregistrée, il ne repart pas.
        Donnees.Charger(1);
        var vm = new DalsaLix.ViewModels.NoteSuiviViewModel(Donnees.Notes.Single(n => n.Id == samedi));
        vm.Photographier();
        vm.Note.Texte = "Visite du chantier";
        vm.AbandonnerModifications();
        Assert.True(Donnees.EnregistrerOuAnnuler(vm.Note));
        Assert.Empty(Rappeler(Vendredi));
        // Only the appointment of the 13th, before Friday, is closed.
        Assert.Equal([passe], Avertissements.CloturerPasses(c, 1, Vendredi));
    }

    [Fact]
    public void ActionDueAvertieAuResponsableDansSaLangue_RecapitulatifALaSociete()
    {
        using var c = Ouvrir();
        var client = c.ExecuteScalar<int>("INSERT INTO tiers (societe_id, nom, email) VALUES (1, 'Martin', 'martin@exemple.es') RETURNING id");
        var responsable = c.ExecuteScalar<int>("INSERT INTO responsable (societe_id, nom, email, langue) VALUES (1, 'John', 'john@exemple.es', 'en') RETURNING id");
        // Due on the 17th with a 3-day warning, so Friday the 14th (17 − 3) falls in the warning
        // window.
        var action = c.ExecuteScalar<int>("INSERT INTO note_suivi (societe_id, tiers_id, texte, date_action, jours_avertissement) VALUES (1, @client, 'Rappeler le client', @date, 3) RETURNING id",
            new { client, date = new DateTime(2025, 11, 17) });
        c.Execute("INSERT INTO note_responsable (societe_id, note_id, responsable_id) VALUES (1, @action, @responsable)", new { action, responsable });
        var envois = new List<(string A, string Objet, string Corps)>();
        Avertissements.Bilan Passer() => Avertissements.Passer(c, 1, Vendredi, (_, _, a, objet, corps) => envois.Add((string.Join(",", a), objet, corps)));

        // The company summary is the second message, yet the count is 1, so it does not count as a
        // warning.
        Assert.Equal(1, Passer().Envoyes);
        // The English subject follows the responsible person's language 'en'.
        Assert.Equal(("john@exemple.es", "[CRM] Action on 17/11/2025 — Martin"), (envois[0].A, envois[0].Objet));
        Assert.Contains("Contact: Martin", envois[0].Corps);
        Assert.Equal(("bureau@essai.es", "[CRM] Récapitulatif du 14/11/2025 08:00 — 1 avertissement(s) envoyé(s)"), (envois[1].A, envois[1].Objet));
        // Déjà averti aujourd'hui.
        Assert.Equal(0, Passer().Envoyes);
    }

    [Fact]
    public void DemandeDuSiteDevientContactAffaireEtAction_UneSeuleFois()
    {
        using var c = Ouvrir();
        // The phone number is padded with spaces and the request has no name.
        var m = MessagesSite.Lire("""{"date":"2025-11-14","langue":"es","email":"ana@exemple.es","telephone":" 600 ","message":"Quiero reformar la cocina"}""")!;
        var r = MessagesSite.Enregistrer(c, 1, m);

        Assert.True(r.NouveauContact && r.NouvelleAffaire);
        // The email serves as the name and the phone number is stored trimmed.
        Assert.Equal(("ana@exemple.es", "es", "600"), c.QuerySingle<(string, string, string)>("SELECT nom, langue, telephone FROM tiers WHERE id = @ContactId", r));
        Assert.Equal((r.ContactId, "Site Internet"), c.QuerySingle<(int, string)>(
            "SELECT a.tiers_id, o.nom FROM affaire a JOIN origine_contact o ON o.id = a.origine_id WHERE a.id = @AffaireId AND a.numero = @Numero", r));
        // The action is set for Monday the 17th, the first weekday after Friday, with a 1-day
        // warning.
        Assert.Equal((new DateTime(2025, 11, 17), 1), c.QuerySingle<(DateTime, int)>(
            "SELECT date_action, jours_avertissement FROM note_suivi WHERE affaire_id = @AffaireId AND texte = @texte", new { r.AffaireId, texte = MessagesSite.Texte(m) }));
        // Le même message n'est pas refait ; un autre du même visiteur va à son affaire en cours.
        Assert.Equal(0, MessagesSite.Enregistrer(c, 1, m).AffaireId);
        // A new message whose email differs only in case reuses the same contact and business
        // case.
        Assert.Equal(r with { NouveauContact = false, NouvelleAffaire = false },
            MessagesSite.Enregistrer(c, 1, m with { Email = "Ana@exemple.es", Message = "Y el baño" }));
        Assert.Equal("Su solicitud de contacto - Telvavel Invest SL", MessagesSite.Remerciement(m).Sujet);
    }
}
