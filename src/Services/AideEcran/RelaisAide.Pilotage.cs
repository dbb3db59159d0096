using System.Net;
using System.Net.Sockets;
using System.Threading.Channels;

namespace DalsaLix.Services.AideEcran;

/// <summary>
/// La moitié « visualiseur » du relais : chaque session reçoit un port de 5901 à 5999 où le
/// visualiseur VNC de l'opérateur se connecte, et le relais recopie les octets entre lui et
/// l'application.
/// </summary>
public sealed partial class RelaisAide
{
    private const int TailleTampon = 64 * 1024;

    /// <summary>
    /// Sert une session ouverte : réserve son port de visualiseur et le note, envoie à
    /// l'application son code de reprise, puis relie à elle chaque visualiseur qui se connecte.
    /// Quand le visualiseur part, l'application est coupée et doit revenir par une reprise dans
    /// le délai court ; quand c'est elle qui tombe, elle a le délai de reprise. La session finit
    /// faute de visualiseur ou de reprise à temps, au bout de la durée maximale, quand elle est
    /// terminée ailleurs, ou à l'arrêt ; sa fin est alors enregistrée.
    /// </summary>
    private async Task Piloter(Appli appli, int id, string client, EndPoint? distant, CancellationToken arret)
    {
        var s = new Session(id);
        lock (_ouvertes)
        {
            _ouvertes.Add(s);
        }
        using var fin = CancellationTokenSource.CreateLinkedTokenSource(arret);
        fin.CancelAfter(_dureeMax);
        // One viewer may wait while another is connected; any further one is closed by Accepter.
        var visualiseurs = Channel.CreateBounded<Socket>(1);
        Appli? courante = appli;
        TaskCompletionSource<Appli>? reprise = null;
        Socket? ecoute = null;
        string? chemin = null;
        Task accepter = Task.CompletedTask, sonde = Task.CompletedTask;
        try
        {
            (ecoute, var port, chemin) = Ecouter();
            await _port(id, port);
            _journal($"Relais : session {id} ({client}) depuis {distant}, visualiseur sur le port {port}.");
            accepter = Accepter(ecoute, s, visualiseurs.Writer, fin.Token);
            sonde = Sonder(id, fin);
            var limite = DateTime.UtcNow + _attenteVisualiseur;
            while (courante is not null)
            {
                // A reprise is accepted at any time with the code just sent: the application may
                // notice a drop before the relay does.
                reprise = new TaskCompletionSource<Appli>(TaskCreationOptions.RunContinuationsAsynchronously);
                lock (_ouvertes)
                {
                    s.Reprise = reprise;
                }
                await EnvoyerCode(s, courante.Flux, fin.Token);
                var tampon = new byte[TailleTampon];
                // Started now so that a closed application is seen while no viewer is there; what
                // it reads first goes to the viewer once one comes.
                var lecture = courante.Flux.ReadAsync(tampon, fin.Token).AsTask();

                Socket? visualiseur;
                var fermee = Fermee(lecture);
                Task premiere;
                using (var delai = CancellationTokenSource.CreateLinkedTokenSource(fin.Token))
                {
                    delai.CancelAfter(limite - DateTime.UtcNow is { Ticks: > 0 } reste ? reste : TimeSpan.Zero);
                    var attente = visualiseurs.Reader.ReadAsync(delai.Token).AsTask();
                    premiere = await Task.WhenAny(attente, reprise.Task, fermee);
                    // The channel read is cancelled, or its socket taken, so that no viewer is lost
                    // to a read nobody awaits.
                    delai.Cancel();
                    visualiseur = attente.IsCompletedSuccessfully ? attente.Result : null;
                }
                if (premiere == reprise.Task || visualiseur is null)
                {
                    visualiseur?.Dispose();
                    courante.Tcp.Dispose();
                    if (premiere == reprise.Task)
                    {
                        courante = reprise.Task.Result;
                        continue;
                    }
                    if (premiere != fermee)
                    {
                        if (!fin.IsCancellationRequested) _journal($"Relais : session {id}, aucun visualiseur dans le délai.");
                        break;
                    }
                    // L'application est tombée avant l'arrivée d'un visualiseur.
                    courante = await Reprise(id, reprise, _attenteReprise, fin.Token);
                    continue;
                }

                _journal($"Relais : session {id}, visualiseur connecté.");
                Task versAppli, versVisualiseur;
                using (var fluxVisualiseur = new NetworkStream(visualiseur, ownsSocket: true))
                {
                    var tamponVisualiseur = new byte[TailleTampon];
                    versVisualiseur = Recopier(lecture, tampon, courante.Flux, fluxVisualiseur, fin.Token);
                    versAppli = Recopier(fluxVisualiseur.ReadAsync(tamponVisualiseur, fin.Token).AsTask(),
                        tamponVisualiseur, fluxVisualiseur, courante.Flux, fin.Token);
                    premiere = await Task.WhenAny(versVisualiseur, versAppli, reprise.Task);
                }
                // Closing both ends stops the other copy; the RFB session of the application ends
                // with its connection.
                courante.Tcp.Dispose();
                await Task.WhenAll(Silencieux(versVisualiseur), Silencieux(versAppli));
                if (fin.IsCancellationRequested) break;
                _journal($"Relais : session {id}, visualiseur déconnecté.");
                limite = DateTime.UtcNow + _attenteVisualiseur;
                // A viewer that left cleanly leaves the application to come back at once; an
                // application that dropped gets the full reprise delay.
                var visualiseurParti = premiere == versAppli && versAppli.IsCompletedSuccessfully;
                courante = premiere == reprise.Task
                    ? reprise.Task.Result
                    : await Reprise(id, reprise, visualiseurParti ? _attenteAppli : _attenteReprise, fin.Token);
            }
        }
        finally
        {
            lock (_ouvertes)
            {
                _ouvertes.Remove(s);
                s.Reprise = null;
            }
            // A reprise claimed while the session was ending is closed with it.
            if (reprise is { Task.IsCompletedSuccessfully: true } && reprise.Task.Result != courante)
                reprise.Task.Result.Tcp.Dispose();
            courante?.Tcp.Dispose();
            fin.Cancel();
            ecoute?.Dispose();
            await Task.WhenAll(Silencieux(accepter), Silencieux(sonde));
            while (visualiseurs.Reader.TryRead(out var enTrop))
                enTrop.Dispose();
            if (chemin is not null)
            {
                try
                {
                    File.Delete(chemin);
                }
                catch (IOException)
                {
                }
            }
            await Terminer(id);
            _journal($"Relais : session {id} terminée.");
        }
    }

    /// <summary>
    /// L'écoute du visualiseur sur le premier port libre de 5901 à 5999 : en TCP sur la boucle
    /// locale, ou, avec un dossier de sockets, un socket Unix nommé d'après le port.
    /// </summary>
    private (Socket Ecoute, int Port, string? Chemin) Ecouter()
    {
        for (var port = PremierPort; port <= DernierPort; port++)
        {
            var chemin = _dossierSockets is null ? null : Path.Combine(_dossierSockets, $"{port}.sock");
            var ecoute = chemin is null
                ? new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
                : new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
            try
            {
                ecoute.Bind(chemin is null ? new IPEndPoint(IPAddress.Loopback, port) : new UnixDomainSocketEndPoint(chemin));
                ecoute.Listen();
                return (ecoute, port, chemin);
            }
            catch (SocketException se) when (se.SocketErrorCode == SocketError.AddressAlreadyInUse)
            {
                ecoute.Dispose();
            }
        }
        throw new InvalidOperationException($"aucun port libre de {PremierPort} à {DernierPort}");
    }

    /// <summary>
    /// Attend que l'application revienne avec son code dans le délai ; null si elle ne revient
    /// pas.
    /// </summary>
    private async Task<Appli?> Reprise(int id, TaskCompletionSource<Appli> reprise, TimeSpan delai, CancellationToken fin)
    {
        try
        {
            return await reprise.Task.WaitAsync(delai, fin);
        }
        catch (TimeoutException)
        {
            _journal($"Relais : session {id}, pas de reprise dans le délai.");
            return null;
        }
        catch (OperationCanceledException)
        {
            return null;
        }
    }

    /// <summary>
    /// Vérifie à intervalles réguliers que la session n'a pas été terminée ailleurs ; si elle
    /// l'est, met fin au pilotage. Une vérification qui échoue est journalisée et refaite.
    /// </summary>
    private async Task Sonder(int id, CancellationTokenSource fin)
    {
        if (_terminee is null) return;
        while (!fin.IsCancellationRequested)
        {
            await Task.Delay(_sondeTerminee, fin.Token);
            try
            {
                if (await _terminee(id))
                {
                    _journal($"Relais : session {id} terminée ailleurs.");
                    fin.Cancel();
                }
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _journal($"Relais : session {id}, état non lu : {ex.Message}");
            }
        }
    }

    /// <summary>Se termine quand la lecture rend 0 octet ou échoue : la connexion est fermée.</summary>
    private static async Task Fermee(Task<int> lecture)
    {
        try
        {
            if (await lecture > 0) await Task.Delay(Timeout.Infinite);
        }
        catch
        {
        }
    }

    private static async Task Silencieux(Task t)
    {
        try
        {
            await t;
        }
        catch
        {
        }
    }
}
