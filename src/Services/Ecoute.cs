using System.Collections.Concurrent;
using System.IO;
using System.Text.Json;
using Npgsql;
using Avalonia.Threading;

namespace DalsaLix.Services;

/// <summary>
/// Listens to the server's change stream, batches notices, and falls back to a full reload after an
/// outage or when a batch is too large.
/// </summary>
public static class Ecoute
{
    static readonly ConcurrentQueue<string> enAttente = new();
    static CancellationTokenSource? arret;
    static int programme;

    // Au-delà, recharger les listes entières coûte moins cher.
    const int SeuilRelectureComplete = 20;

    /// relire : demander au démarrage une relecture complète, qui rattrape
    /// d'éventuels changements survenus pendant l'absence
    public static void Demarrer(bool relire = false)
    {
        Arreter();
        arret = new CancellationTokenSource();
        var jeton = arret.Token;
        // The loop gets its own token, so a later Demarrer cancels this one without touching the
        // new loop.
        _ = Task.Run(() => Boucle(jeton, relire));
    }

    public static void Arreter()
    {
        arret?.Cancel();
        arret = null;
    }

    static async Task Boucle(CancellationToken jeton, bool relire)
    {
        // Starts true only when asked, so the first successful read also triggers a full reload.
        var coupure = relire;
        while (!jeton.IsCancellationRequested)
        {
            try
            {
                await using var flux = await Api.OuvrirEvenements(jeton);
                // With no stream, the loop waits until it is stopped and never retries.
                if (flux == null) { await Task.Delay(Timeout.Infinite, jeton); return; }
                using var lecteur = new StreamReader(flux);
                // One line must arrive before the reload, so it runs only once the stream is
                // proven alive.
                await Lire(lecteur, jeton);
                if (coupure) { await ToutRelire(jeton); coupure = false; }
                Dispatcher.UIThread.Post(() => Donnees.HorsConnexion = false);
                while (true)
                {
                    var ligne = await Lire(lecteur, jeton);
                    if (ligne?.StartsWith("data:") == true)
                        Recevoir(ligne.Substring(5).Trim());
                }
            }
            catch (OperationCanceledException) when (jeton.IsCancellationRequested) { break; }
            catch (Exception e) when (e is PostgresException { SqlState: "28P01" }) { break; }
            catch (Exception e)
            {
                coupure = true;
                // ServeurErreurException does not mark the client offline, but the next connection
                // still reloads.
                if (e is not ServeurErreurException) Dispatcher.UIThread.Post(() => Donnees.HorsConnexion = true);
                try { await Task.Delay(TimeSpan.FromSeconds(5), jeton); }
                catch (OperationCanceledException) { break; }
            }
        }
    }

    // Sans plafond d'attente, une connexion muette le resterait indéfiniment
    // sans jamais rattraper un changement manqué.
    static async Task<string> Lire(StreamReader lecteur, CancellationToken jeton)
    {
        using var délai = CancellationTokenSource.CreateLinkedTokenSource(jeton);
        délai.CancelAfter(TimeSpan.FromSeconds(60));
        // A null line means the server closed the stream, turned into an IOException so the outer
        // loop reconnects.
        try { return await lecteur.ReadLineAsync(délai.Token) ?? throw new IOException("flux des événements fermé"); }
        catch (OperationCanceledException) when (!jeton.IsCancellationRequested) { throw new IOException("flux des événements muet"); }
    }

    static async Task ToutRelire(CancellationToken jeton)
    {
        var societe = Donnees.SocieteId;
        var donnees = await Task.Run(() => Stockage.Charger(societe), jeton);
        Dispatcher.UIThread.Post(() =>
        {
            // Drops the result if the loop was stopped or the company changed during the load.
            if (jeton.IsCancellationRequested || Donnees.SocieteId != societe) return;
            Donnees.Fusionner(donnees);
            Donnees.PhotosModifiees();
        });
    }

    // Un lot de messages est traité d'un coup : après une coupure, le
    // rattrapage peut en apporter beaucoup d'un seul coup (un par ligne modifiée)
    // et ça ne justifie pas un traitement séparé pour chacun.
    static void Recevoir(string message)
    {
        enAttente.Enqueue(message);
        // Only the first message of a window schedules processing, and later ones just join the
        // queue.
        if (Interlocked.Exchange(ref programme, 1) != 0) return;
        _ = Task.Delay(200).ContinueWith(_ => Traiter(arret?.Token ?? CancellationToken.None));
    }

    static async Task Traiter(CancellationToken jeton)
    {
        // Resets the flag before draining, so a message arriving during the drain schedules a new
        // pass.
        Interlocked.Exchange(ref programme, 0);
        var lot = new List<string>();
        while (enAttente.TryDequeue(out var m)) lot.Add(m);
        try
        {
            var notifications = lot.Select(m => JsonDocument.Parse(m).RootElement).ToList();
            // Les photos se rechargent par société, pas par ligne.
            var photos = notifications.Where(EstPhoto).DistinctBy(n => n.GetProperty("societe_id").GetInt32()).ToList();
            notifications = notifications.Where(n => !EstPhoto(n)).ToList();
            notifications.AddRange(photos);
            // Photo notices don't count toward the threshold: 21 other notices force a full
            // reload, 20 do not.
            if (notifications.Count - photos.Count > SeuilRelectureComplete)
            {
                await ToutRelire(jeton);
                return;
            }
            Dispatcher.UIThread.Post(() =>
            {
                try
                {
                    foreach (var n in notifications)
                        Donnees.AppliquerNotification(n.GetProperty("table").GetString(), n.GetProperty("id").GetInt32(),
                            n.GetProperty("societe_id").GetInt32(), n.GetProperty("version").GetInt32());
                }
                // On appartient au fil d'interface : la lecture d'un message peut
                // lever en plein milieu de la mise à jour.
                catch (Exception e) when (e is NpgsqlException or System.Net.Sockets.SocketException or TimeoutException) { }
            });
        }
        catch (Exception e) when (e is NpgsqlException or OperationCanceledException or TimeoutException) { }
    }

    static bool EstPhoto(JsonElement n) => n.GetProperty("table").GetString() == "photo";
}
