// Stand-in for the ERP server: it hosts the program's remote-help relay (RelaisAide) and runs the
// program's reminder job (Avertissements) at start and once a day over its own database.
using System.Net;
using System.Net.Mail;
using DalsaLix.Services;
using DalsaLix.Services.AideEcran;
using Npgsql;

namespace ServeurErp;

/// <summary>Le relais de l'aide à l'écran, en clair sur 127.0.0.1:5443 (AideEcran le joint là
/// pour un serveur local), ou sur l'adresse:port de TELVAVEL_RELAIS, le réglage du programme ;
/// les jetons sont ceux d'aide/demander.</summary>
public sealed class Relais(NpgsqlDataSource source, IConfiguration reglages, ILogger<Relais> journal) : BackgroundService
{
    protected override async Task ExecuteAsync(CancellationToken arret)
    {
        var relais = new RelaisAide(IPEndPoint.Parse(reglages["TELVAVEL_RELAIS"] ?? "127.0.0.1:5443"), null,
            jeton => Aide.Ouvrir(source, jeton),
            (session, port) => Aide.Noter(source, "UPDATE aide_demande SET port = @p WHERE id = @id", session, port),
            session => Aide.Noter(source, "UPDATE aide_demande SET terminee_le = now() WHERE id = @id AND terminee_le IS NULL", session),
            journal: m => journal.LogInformation("{Relais}", m),
            terminee: session => Aide.Terminee(source, session));
        Aide.Disponible = true;
        try { await relais.Lancer(arret); }
        catch (Exception e) when (e is not OperationCanceledException) { journal.LogWarning(e, "Relais de l'aide arrêté"); }
        finally { Aide.Disponible = false; }
    }
}

/// <summary>Les avertissements du programme pour chaque société : actions dues, rappels de
/// rendez-vous, rendez-vous passés clôturés ; au démarrage puis chaque jour.</summary>
public sealed class Rappels(NpgsqlDataSource source, ILogger<Rappels> journal) : BackgroundService
{
    protected override async Task ExecuteAsync(CancellationToken arret)
    {
        while (!arret.IsCancellationRequested)
        {
            try { await Passer(); }
            catch (Exception e) { journal.LogError(e, "Avertissements"); }
            try { await Task.Delay(TimeSpan.FromDays(1), arret); }
            catch (OperationCanceledException) { }
        }
    }

    async Task Passer()
    {
        await using var c = await source.OpenConnectionAsync();
        var societes = new List<int>();
        await using (var cmd = new NpgsqlCommand("SELECT id FROM societe ORDER BY id", c))
        await using (var r = await cmd.ExecuteReaderAsync())
            while (await r.ReadAsync()) societes.Add(r.GetInt32(0));
        var maintenant = DateTime.Now;
        foreach (var societe in societes)
        {
            var bilan = Avertissements.Passer(c, societe, maintenant,
                (smtp, mdp, a, objet, corps) => Envoyer(smtp, mdp, Courriel.Composer(smtp.Expediteur, a, objet, corps)));
            var rappels = Avertissements.Rappels(c, societe, maintenant, (smtp, mdp, a, objet, corps, logo, repondreA)
                => Envoyer(smtp, mdp, Courriel.Composer(smtp.Expediteur, a, objet, corps, null, logo, repondreA)));
            var closes = Avertissements.CloturerPasses(c, societe, maintenant);
            journal.LogInformation("Avertissements {Societe} : {Envoyes} envoyés, {Echecs} échecs, {Rappels} rappels, {Closes} rendez-vous clos",
                bilan.Societe, bilan.Envoyes, bilan.Echecs, rappels.Count, closes.Count);
        }
    }

    static void Envoyer(ReglagesSmtp smtp, string motDePasse, MailMessage m)
    {
        using (m) Courriels.Envoyer(smtp, motDePasse, m).GetAwaiter().GetResult();
    }
}
