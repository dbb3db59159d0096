using System.Data.Common;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Channels;

namespace DalsaLix.Services.AideEcran;

/// <summary>
/// Relais TCP des applications d'aide à l'écran, en TLS 1.2 ou 1.3 si un certificat
/// est fourni.
///
/// Chaque application présente en première ligne le jeton de session reçu par l'API ;
/// le jeton est validé par le callback d'ouverture, puis la session est pilotée.
/// Une première ligne <c>reprise &lt;code&gt;</c> est une reprise d'appli : on
/// cherche la session ouverte dont le code correspond et on lui remet la connexion.
///
/// Le nombre de sessions simultanées et le nombre de connexions en attente de jeton,
/// au total et par adresse, sont bornés.
/// </summary>
public sealed partial class RelaisAide
{
    private const int PremierPort = 5901;
    private const int DernierPort = 5999;
    // Longueur maximale de la première ligne.
    private const int JetonMax = 200;
    private const int AttenteMax = 65_536;

    private readonly IPEndPoint _ecouteAppli;
    private readonly SslStreamCertificateContext? _certificat;
    private readonly Func<string, Task<(int Session, string Client)?>> _ouvrir;
    private readonly Func<int, int, Task> _port;
    private readonly Func<int, Task> _fin;
    private readonly int _sessionsMax;
    private readonly int _attentesMax;
    private readonly int _attentesParIp;
    private readonly string? _dossierSockets;
    private readonly Func<int, Task<bool>>? _terminee;
    private readonly TimeSpan _delaiJeton;
    private readonly TimeSpan _attenteVisualiseur;
    private readonly TimeSpan _attenteReprise;
    private readonly TimeSpan _attenteAppli;
    private readonly TimeSpan _dureeMax;
    private readonly TimeSpan _sondeTerminee;
    private readonly Action<string> _journal;
    private int _sessions;
    private readonly Dictionary<IPAddress, int> _attentes = new();
    private int _attentesTotal;
    private readonly HashSet<Task> _encours = new();
    private readonly List<Session> _ouvertes = new();

    public RelaisAide(
        IPEndPoint ecouteAppli,
        SslStreamCertificateContext? certificat,
        Func<string, Task<(int Session, string Client)?>> ouvrir,
        Func<int, int, Task> port,
        Func<int, Task> fin,
        int sessionsMax = 20,
        TimeSpan? delaiJeton = null,
        TimeSpan? attenteVisualiseur = null,
        int attentesMax = 200,
        int attentesParIp = 4,
        TimeSpan? attenteReprise = null,
        TimeSpan? attenteAppli = null,
        TimeSpan? dureeMax = null,
        Action<string>? journal = null,
        string? dossierSockets = null,
        Func<int, Task<bool>>? terminee = null,
        TimeSpan? sondeTerminee = null)
    {
        _ecouteAppli = ecouteAppli;
        _certificat = certificat;
        _ouvrir = ouvrir;
        _port = port;
        _fin = fin;
        _sessionsMax = sessionsMax;
        _attentesMax = attentesMax;
        _attentesParIp = attentesParIp;
        _dossierSockets = dossierSockets;
        _terminee = terminee;
        _delaiJeton = delaiJeton ?? TimeSpan.FromSeconds(10);
        _attenteVisualiseur = attenteVisualiseur ?? TimeSpan.FromMinutes(61);
        _attenteReprise = attenteReprise ?? TimeSpan.FromMinutes(2);
        _attenteAppli = attenteAppli ?? TimeSpan.FromSeconds(10);
        _dureeMax = dureeMax ?? TimeSpan.FromHours(4);
        _sondeTerminee = sondeTerminee ?? TimeSpan.FromSeconds(3);
        _journal = journal ?? Console.WriteLine;
    }

    /// <summary>
    /// Accepte les applications sur l'écoute et sert chacune en tâche de fond, après
    /// lui avoir réservé une place d'attente de jeton pour son adresse. À l'arrêt,
    /// attend la fin des sessions en cours.
    /// </summary>
    /// <param name="arret">L'arrêt du processus, qui coupe aussi les sessions en cours.</param>
    public async Task Lancer(CancellationToken arret)
    {
        var ecoute = new TcpListener(_ecouteAppli);
        ecoute.Start();
        _journal($"Relais : écoute sur {_ecouteAppli}{(_certificat is null ? " sans TLS" : " en TLS")}.");
        try
        {
            while (true)
            {
                TcpClient appli;
                IPAddress ip;
                try
                {
                    appli = await ecoute.AcceptTcpClientAsync(arret);
                    try
                    {
                        ip = (appli.Client.RemoteEndPoint as IPEndPoint)?.Address ?? IPAddress.None;
                    }
                    catch
                    {
                        // Once accepted, the client is owned here until it is handed to Servir, so
                        // it must be disposed if reading its address fails.
                        appli.Dispose();
                        throw;
                    }
                }
                catch (SocketException se)
                {
                    // Une connexion annulée en cours d'acceptation ne doit pas tuer le relais.
                    _journal($"Relais : erreur d'écoute ({se.SocketErrorCode}), reprise dans 1 s.");
                    // Cancellation during this pause ends the loop through the same
                    // OperationCanceledException path as a normal stop.
                    await Task.Delay(1000, arret);
                    continue;
                }
                // A refused address is closed right away, before any TLS handshake or read takes
                // place.
                if (!Reserver(ip))
                {
                    _journal($"Relais : {ip} refusé, trop de connexions en attente de jeton.");
                    appli.Dispose();
                    continue;
                }
                var tache = Servir(appli, ip, arret);
                lock (_encours)
                {
                    _encours.Add(tache);
                }
                // Each finished task removes itself from the set, so the set holds only tasks
                // still running.
                _ = tache.ContinueWith(t =>
                {
                    lock (_encours)
                    {
                        _encours.Remove(t);
                    }
                }, TaskScheduler.Default);
            }
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            ecoute.Stop();
            Task[] restantes;
            lock (_encours)
            {
                restantes = _encours.ToArray();
            }
            // Shutdown waits for the tasks that were running when accepting stopped. The lock
            // covers only the snapshot, so the removal continuations can still run.
            await Task.WhenAll(restantes);
        }
    }

    /// <summary>
    /// Une connexion en attente de sa première ligne occupe une place d'attente par
    /// adresse et une place au total.
    /// </summary>
    private bool Reserver(IPAddress ip)
    {
        lock (_attentes)
        {
            var occupees = _attentes.GetValueOrDefault(ip);
            // Both limits are checked before anything is counted, so a refusal changes no state
            // and needs no Liberer call.
            if (_attentesTotal >= _attentesMax || occupees >= _attentesParIp)
            {
                return false;
            }
            _attentes[ip] = occupees + 1;
            _attentesTotal++;
            return true;
        }
    }

    private void Liberer(IPAddress ip)
    {
        lock (_attentes)
        {
            // This is balanced one-for-one with a successful Reserver, so the key is always
            // present. The entry is removed at zero so the dictionary does not grow with each new
            // address.
            if (--_attentes[ip] == 0)
            {
                _attentes.Remove(ip);
            }
            _attentesTotal--;
        }
    }

    /// <summary>
    /// Lit la première ligne (après la poignée TLS) dans le délai du jeton, puis
    /// traite une reprise d'appli ou ouvre et pilote une nouvelle session.
    /// </summary>
    private async Task Servir(TcpClient tcp, IPAddress ip, CancellationToken arret)
    {
        EndPoint? distant = null;
        var enAttente = true;
        var gardee = false;
        try
        {
            distant = tcp.Client.RemoteEndPoint;
            GarderEnVie(tcp.Client);
            Stream flux = tcp.GetStream();
            string? ligne;
            using (var delai = CancellationTokenSource.CreateLinkedTokenSource(arret))
            {
                // A single deadline covers both the TLS handshake and the first line, so a client
                // that stalls in either step is dropped after _delaiJeton.
                delai.CancelAfter(_delaiJeton);
                if (_certificat is not null)
                {
                    var ssl = new SslStream(flux);
                    flux = ssl;
                    await ssl.AuthenticateAsServerAsync(new SslServerAuthenticationOptions
                    {
                        ServerCertificateContext = _certificat,
                        EnabledSslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13,
                    }, delai.Token);
                }
                ligne = await LireLigne(flux, delai.Token);
            }
            if (ligne is null)
            {
                _journal($"Relais : {distant} sans première ligne lisible, fermé.");
                return;
            }
            // The waiting slot is released here, before the token is checked, so a slow _ouvrir
            // call never holds a slot. enAttente stops the finally block from releasing it a
            // second time.
            enAttente = false;
            Liberer(ip);

            if (ligne.StartsWith("reprise ", StringComparison.Ordinal))
            {
                // Reclamer clears the session's wait before it returns it, so only one connection
                // can take a code. A second attempt with the same code finds nothing and is
                // refused.
                gardee = Reclamer(ligne["reprise ".Length..])?.TrySetResult(new Appli(tcp, flux)) ?? false;
                _journal(gardee ? $"Relais : reprise depuis {distant}." : $"Relais : {distant} reprise refusée.");
                if (!gardee)
                {
                    try
                    {
                        await flux.WriteAsync("refus\n"u8.ToArray(), arret);
                    }
                    catch (Exception ex) when (ex is IOException or OperationCanceledException or ObjectDisposedException)
                    {
                    }
                }
                return;
            }

            (int Session, string Client)? ouverte;
            try
            {
                ouverte = await _ouvrir(ligne);
            }
            catch (Exception ex)
            {
                _journal($"Relais : {distant} refusé ({ex.Message}).");
                return;
            }
            if (ouverte is not { } session)
            {
                _journal($"Relais : {distant} jeton refusé.");
                return;
            }
            // The counter is incremented first and rolled back if it exceeds the cap, so two
            // connections racing for the last slot cannot both get in. A refused session is still
            // recorded as ended.
            if (Interlocked.Increment(ref _sessions) > _sessionsMax)
            {
                Interlocked.Decrement(ref _sessions);
                _journal($"Relais : session {session.Session} refusée, déjà {_sessionsMax} sessions.");
                await Terminer(session.Session);
                return;
            }
            // From here on, Piloter owns the TcpClient, so the finally block must not dispose it.
            gardee = true;
            try
            {
                await Piloter(new Appli(tcp, flux), session.Session, session.Client, distant, arret);
            }
            finally
            {
                Interlocked.Decrement(ref _sessions);
            }
        }
        catch (Exception ex) when (ex is IOException or SocketException or OperationCanceledException or ObjectDisposedException or AuthenticationException)
        {
            // After shutdown, or once a connection has been handed off, this is a normal close and
            // is not logged.
            if (!arret.IsCancellationRequested && !gardee)
            {
                _journal($"Relais : {distant} fermé avant la première ligne ({ex.GetType().Name}).");
            }
        }
        catch (Exception ex)
        {
            _journal($"Relais : {distant}, erreur : {ex.Message}");
        }
        finally
        {
            // A connection handed to a session or to a resumption now belongs to that side, and
            // only unclaimed connections are closed here.
            if (!gardee)
            {
                tcp.Dispose();
            }
            if (enAttente)
            {
                Liberer(ip);
            }
        }
    }

    /// <summary>
    /// Cherche la session ouverte qui attend une reprise avec ce code (en hexadécimal)
    /// et lui retire son attente, pour qu'une seule connexion puisse la reprendre.
    /// </summary>
    private TaskCompletionSource<Appli>? Reclamer(string hex)
    {
        byte[] code;
        try
        {
            code = Convert.FromHexString(hex);
        }
        catch (FormatException)
        {
            return null;
        }
        lock (_ouvertes)
        {
            foreach (var s in _ouvertes)
            {
                var reprise = s.Reprise;
                // A fixed-time comparison does not stop at the first differing byte, so the time
                // taken does not reveal how much of a guessed code was right. A hex string that
                // decodes to the wrong length never matches.
                if (reprise is not null && CryptographicOperations.FixedTimeEquals(s.Code, code))
                {
                    // The read, the comparison and the clearing all happen under one lock on
                    // _ouvertes, so claiming a code is atomic with respect to EnvoyerCode.
                    s.Reprise = null;
                    return reprise;
                }
            }
        }
        return null;
    }

    private async Task EnvoyerCode(Session s, Stream flux, CancellationToken jeton)
    {
        // Nouveau code de reprise, tiré au hasard et envoyé à l'application.
        var code = RandomNumberGenerator.GetBytes(32);
        // Each send replaces the code under the same lock Reclamer uses, so the code sent before
        // it stops working.
        lock (_ouvertes)
        {
            s.Code = code;
        }
        // 32 random bytes are sent as 64 lowercase hex characters. Reclamer accepts either case.
        await flux.WriteAsync(Encoding.ASCII.GetBytes($"ok {Convert.ToHexStringLower(code)}\n"), jeton);
    }

    /// <summary>
    /// Enregistre la fin d'une session. Une fin déjà enregistrée (SqlState P0001)
    /// est simplement journalisée.
    /// </summary>
    private async Task Terminer(int id)
    {
        try
        {
            await _fin(id);
        }
        catch (DbException dbEx) when (dbEx.SqlState == "P0001")
        {
            _journal($"Relais : session {id}, fin déjà enregistrée ({dbEx.Message}).");
        }
        catch (Exception ex)
        {
            _journal($"Relais : session {id}, fin non enregistrée : {ex.Message}");
        }
    }

    private async Task Accepter(Socket ecoute, Session s, ChannelWriter<Socket> visualiseurs, CancellationToken jeton)
    {
        try
        {
            while (true)
            {
                Socket accept = await ecoute.AcceptAsync(jeton);
                // If the channel refuses the socket, it is closed here so it does not leak.
                if (!visualiseurs.TryWrite(accept))
                {
                    accept.Dispose();
                }
            }
        }
        catch (Exception ex) when (ex is OperationCanceledException or SocketException or ObjectDisposedException)
        {
            // Arrêt normal ou annulation.
        }
    }

    /// <summary>
    /// Lit la première ligne, octet par octet. Au-delà de JetonMax octets sans fin de
    /// ligne, ou si le flux se ferme avant, la ligne est jugée illisible.
    /// </summary>
    private static async Task<string?> LireLigne(Stream flux, CancellationToken arret)
    {
        var ligne = new byte[JetonMax];
        var n = 0;
        while (n < JetonMax)
        {
            // Reading one byte at a time means nothing past the newline is consumed, so the bytes
            // that follow stay in the stream for the session.
            if (await flux.ReadAsync(ligne.AsMemory(n, 1), arret) == 0)
            {
                return null;
            }
            if (ligne[n] == '\n')
            {
                return Encoding.UTF8.GetString(ligne, 0, n).TrimEnd('\r');
            }
            n++;
        }
        // If JetonMax bytes arrive with no newline, the line is rejected without waiting for more.
        return null;
    }

    private static async Task Recopier(Task<int> lecture, byte[] tampon, Stream de, Stream vers, CancellationToken arret)
    {
        int lus;
        // The first read is started by the caller, so the copy can begin on a read that is already
        // under way.
        while ((lus = await lecture) > 0)
        {
            await vers.WriteAsync(tampon.AsMemory(0, lus), arret);
            lecture = de.ReadAsync(tampon, arret).AsTask();
        }
    }

    /// <summary>
    /// Keepalive TCP : première sonde après 60 s de silence, puis toutes les 10 s,
    /// 3 sondes au plus.
    /// </summary>
    internal static void GarderEnVie(Socket s)
    {
        s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
        // These values are in seconds. With 3 unanswered probes, a silent peer is detected after
        // about 60 + 3×10 = 90 s.
        s.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.TcpKeepAliveTime, 60);
        s.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.TcpKeepAliveInterval, 10);
        s.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.TcpKeepAliveRetryCount, 3);
    }

    private sealed class Session
    {
        public readonly int Id;
        public byte[] Code;
        public TaskCompletionSource<Appli>? Reprise;

        public Session(int id)
        {
            Id = id;
            Code = RandomNumberGenerator.GetBytes(32);
        }
    }

    private sealed record Appli(TcpClient Tcp, Stream Flux);
}
