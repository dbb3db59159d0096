using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;

using Npgsql;

namespace DalsaLix.Services.AideEcran;
// L'aide à distance d'un poste : le flux RFB de la fenêtre partagée, émis vers un
// relais (encapsulé TLS au besoin) où un opérateur le reprend.
public static class AideEcran
{
    public static int BoitesSysteme;
    private static CancellationTokenSource? _arret;
    private static int? _demande;
    // Demande l'aide d'un opérateur, sert la session au travers du relais et la reprend
    // après une coupure, jusqu'à l'arrêt ou faute de connexion dans le délai.
    public static async Task Demander()
    {
        if (Etat != EtatAide.Aucune) return;
        CancellationTokenSource arret = new();
        _arret = arret;
        Changer(EtatAide.EnAttente);
        int? id = null;
        TcpClient? tcp = null;
        try
        {
            JsonNode? reponse = await Task.Run(() =>
                Api.Appeler("aide/demander", new { }));
            int demande = reponse!["Id"]!.GetValue<int>();
            string jeton = reponse["Jeton"]!.GetValue<string>();
            id = demande;
            _demande = demande;
            var (client, flux, ligne) = await Connecter(jeton, arret.Token);
            tcp = client;
            string tampon = ligne ?? throw new IOException("relais : jeton refusé");
            // The relay answers "ok " followed by a reprise code; anything else, including a
            // closed stream giving a null line, counts as a refused token.
            if (tampon.Length < 3 || tampon[0] != 'o' || tampon[1] != 'k' || tampon[2] != ' ')
                throw new IOException("relais : jeton refusé");
            string code = tampon[3..];
            DateTime limite = DateTime.UtcNow + AttenteMax;
            while (true)
            {
                bool connecte = false;
                using (CancellationTokenSource delai = CancellationTokenSource.CreateLinkedTokenSource(arret.Token))
                {
                    // Max clamps a limit already passed to zero, so the session is cancelled at
                    // once instead of CancelAfter throwing on a negative span.
                    delai.CancelAfter(Max(limite - DateTime.UtcNow));
                    RfbSession session = new RfbSession(flux,
                        new CaptureAvalonia(() => Fenetres.Partagee()),
                        new EntreesAvalonia(() => Fenetres.Partagee()),
                        T.Commun_NomApp);
                    session.VisualiseurConnecte += () =>
                    {
                        connecte = true;
                        // Une session qui va durer ne doit plus avoir de fin fixée d'avance.
                        try { delai.CancelAfter(Timeout.InfiniteTimeSpan); }
                        catch (ObjectDisposedException) { }
                        Dispatcher.UIThread.Post(() => Changer(EtatAide.Connectee));
                    };
                    await Task.Run(() => session.Servir(delai.Token));
                }
                // The relay connection of this round is closed before any reprise; a new TcpClient
                // replaces tcp when the reprise succeeds, so the finally block only ever disposes
                // the latest one.
                tcp.Dispose();
                if (arret.IsCancellationRequested) break;
                // A session that reached a viewer restarts the full wait; one that never did keeps
                // the original limit, so repeated drops before a viewer cannot extend the wait
                // past AttenteMax.
                if (connecte) limite = DateTime.UtcNow + AttenteMax;
                else if (DateTime.UtcNow >= limite) break;
                Dispatcher.UIThread.Post(() => Changer(EtatAide.EnAttente));
                var reprise = await Reprendre(code, arret.Token);
                if (reprise is null) break;
                (tcp, flux, code) = reprise.Value;
            }
        }
        catch (Exception exc) when (exc is IOException or SocketException or OperationCanceledException
                                        or NpgsqlException or System.Security.Authentication.AuthenticationException
                                        or InvalidOperationException)
        {
            // Errors after a user stop are expected and stay silent; only unrequested failures are
            // reported to the user.
            if (!arret.IsCancellationRequested)
                Dispatcher.UIThread.Post(() => Fenetres.Informer(T.Aide_Erreur));
        }
        finally
        {
            tcp?.Dispose();
            if (id is { } n)
                await Task.Run(() => Terminer(n));
            // Only the run that still owns _arret clears the shared fields; a newer Demander
            // started after this one must keep its own token and request id.
            if (_arret == arret) { _arret = null; _demande = null; }
            // Arreter may still call Cancel on this source after disposal, which is why it catches
            // ObjectDisposedException.
            arret.Dispose();
            Dispatcher.UIThread.Post(() => Changer(EtatAide.Aucune));
        }
    }
    // Met fin à l'aide en cours, s'il y en a une.
    public static void Arreter()
    {
        try { _arret?.Cancel(); }
        catch (ObjectDisposedException) { }
    }
    // Met fin à l'aide à l'arrêt de l'application, sans attendre les réseaux.
    public static void ArreterEnQuittant()
    {
        // The id is read before Arreter because the cancelled Demander clears _demande in its
        // finally, possibly before this call gets to Terminer.
        int? id = _demande;
        Arreter();
        // Terminer runs synchronously here so the request is closed before the process exits;
        // Demander may also call it, so the end call can be sent twice.
        if (id is { } n) Terminer(n);
    }
    // Le poste a perdu son relais : il se reconnecte avec le code de reprise, en
    // renouvelant l'essai jusqu'à un refus, l'arrêt ou la fin de la fenêtre de reprise.
    private static async Task<(TcpClient tcp, Stream flux, string code)?> Reprendre(string code,
        CancellationToken arret)
    {
        DateTime limite = DateTime.UtcNow + FenetreReprise;
        for (int essai = 0; ; essai++)
        {
            try
            {
                var (tcp, flux, ligne) = await Connecter("reprise " + code, arret);
                if (ligne is not null && ligne.Length >= 3 && ligne[0] == 'o' && ligne[1] == 'k'
                    && ligne[2] == ' ')
                    return (tcp, flux, ligne[3..]);
                tcp.Dispose();
                // Only an explicit "refus" stops the retries at once; an empty or other answer is
                // retried like a network failure.
                if (ligne == "refus") return null;
            }
            catch (Exception exc) when (exc is IOException or SocketException or OperationCanceledException
                                            or System.Security.Authentication.AuthenticationException) { }
            // With delays 1, 3, 10, 30, 60 s and a two-minute window, the 60 s wait is skipped
            // when fewer than 60 s remain, so at most six attempts are made.
            if (arret.IsCancellationRequested || essai >= DelaisReprise.Length
                || DateTime.UtcNow + DelaisReprise[essai] >= limite)
                return null;
            try { await Task.Delay(DelaisReprise[essai], arret); }
            catch (OperationCanceledException) { return null; }
        }
    }
    private static TimeSpan Max(TimeSpan t) => t > TimeSpan.Zero ? t : TimeSpan.Zero;
    // Le relais à joindre : TELVAVEL_RELAIS (hôte:port) s'il est donné, en TLS hors du
    // poste local ; sinon le serveur de la base sur le port 443 en TLS, ou, en local,
    // le port 5443 en clair.
    private static (string hote, int port, bool tls) RelaisParDefaut()
    {
        string? force = Environment.GetEnvironmentVariable("TELVAVEL_RELAIS");
        // A value without exactly one colon or with a non-numeric port is ignored and the database
        // server is used instead.
        if (force is { Length: > 0 } and string str)
        {
            string[] par = str.Split(':');
            if (par.Length == 2 && int.TryParse(par[1], out int p))
            {
                string hote = par[0];
                // An explicit relay on the loopback address is spoken to in clear; any other host
                // requires TLS.
                return (hote, p, hote is not ("localhost" or "127.0.0.1"));
            }
        }
        return Base.Serveur is "localhost" or "127.0.0.1"
            ? ("127.0.0.1", 5443, false)
            : (Base.Serveur, 443, true);
    }
    public static (string hote, int port, bool tls) Relais { get; set; } = RelaisParDefaut();
    // Durée maximale d'une attente de prise en main (demande auprès d'un opérateur).
    public static TimeSpan AttenteMax { get; set; } = TimeSpan.FromMinutes(60);
    // Délais entre deux essais de reprise d'un flux interrompu, puis le délai total.
    public static TimeSpan[] DelaisReprise { get; set; }
        = new[] { 1, 3, 10, 30, 60 }.Select(s => TimeSpan.FromSeconds(s)).ToArray();
    public static TimeSpan FenetreReprise { get; set; } = TimeSpan.FromMinutes(2);
    // Ouvre la connexion au relais, en TLS quand il l'exige, envoie une ligne de signal,
    // puis lit la ligne de réponse (terminée par \n). Le TcpClient rend la main à
    // l'appelant pour qu'il garde la connexion ou la ferme.
    private static async Task<(TcpClient tcp, Stream flux, string? ligne)> Connecter(string ligne,
        CancellationToken arret)
    {
        TcpClient tcp = new() { NoDelay = true };
        try
        {
            await tcp.ConnectAsync(Relais.hote, Relais.port, arret);
            RelaisAide.GarderEnVie(tcp.Client);
            Stream flux = tcp.GetStream();
            if (Relais.tls)
            {
                SslStream ssl = new(flux);
                await ssl.AuthenticateAsClientAsync(new SslClientAuthenticationOptions
                    { TargetHost = Relais.hote }, arret);
                flux = ssl;
            }
            await flux.WriteAsync(System.Text.Encoding.ASCII.GetBytes(ligne + "\n"), arret);
            await flux.FlushAsync(arret);
            using CancellationTokenSource delai = CancellationTokenSource.CreateLinkedTokenSource(arret);
            // The reply line must arrive within 15 seconds of sending the signal, on top of the
            // caller's own cancellation.
            delai.CancelAfter(TimeSpan.FromSeconds(15));
            List<byte> ligneLue = new();
            byte[] octet = new byte[1];
            // Reading stops after 200 bytes without a newline; the truncated line is returned as
            // is and will not match "ok ".
            while (ligneLue.Count < 200)
            {
                // A closed stream before any newline yields a null line while the TcpClient is
                // still returned for the caller to dispose.
                if (await flux.ReadAsync(octet, delai.Token) == 0) return (tcp, flux, null);
                if (octet[0] == '\n') break;
                ligneLue.Add(octet[0]);
            }
            return (tcp, flux, System.Text.Encoding.ASCII.GetString(ligneLue.ToArray()));
        }
        catch { tcp.Dispose(); throw; }
    }
    private static void Terminer(int id)
    {
        // Only database and invalid-operation errors are swallowed; the request may then stay open
        // on the server side.
        try { Api.Appeler("aide/terminer", new { Id = id }); }
        catch (Exception exc) when (exc is NpgsqlException or InvalidOperationException) { }
    }
    private static void Changer(EtatAide etat)
    {
        // Repeating the current state raises no event and leaves the arrows untouched.
        if (Etat == etat) return;
        Etat = etat;
        // Arrows only make sense while an operator is connected, so every other state clears them.
        if (etat != EtatAide.Connectee) Fleches.Effacer();
        EtatChange?.Invoke();
    }
    public static event Action? EtatChange;
    public static EtatAide Etat { get; private set; }
    // Vrai tant qu'au moins une boîte système est ouverte.
    public static bool BoiteSysteme => Volatile.Read(ref BoitesSysteme) > 0;
}
// Capture de la fenêtre partagée, en octets par pixel rangés à la largeur de l'image.
public sealed class CaptureAvalonia : ISourceImage
{
    private Func<TopLevel?> _fenetre;
    public CaptureAvalonia(Func<TopLevel?> fenetre) { _fenetre = fenetre; }
    public (int largeur, int hauteur, byte[] octets) Capturer()
    {
        // RenderTargetBitmap relit la surface rendue : l'appel passe par le fil UI.
        if (!Dispatcher.UIThread.CheckAccess())
            return Dispatcher.UIThread.Invoke(Dessiner);
        return Dessiner();
    }
    private (int largeur, int hauteur, byte[] octets) Dessiner()
    {
        // Pendant une boîte système, ou sans fenêtre rendable, un fond gris la remplace.
        TopLevel? f = AideEcran.BoiteSysteme ? null : _fenetre();
        if (f is null || f.ClientSize.Width < 1 || f.ClientSize.Height < 1)
            return Gris();
        // Fractional client sizes are truncated, e.g. 800.6 × 500.4 gives an 800 × 500 capture.
        PixelSize p = new((int)f.ClientSize.Width, (int)f.ClientSize.Height);
        // Les flèches se recalent sur la fenêtre avant la capture.
        Fleches.Suivre(f);
        using RenderTargetBitmap rt = new(p, new Vector(96, 96));
        rt.Render(f);
        if (Fleches.PositionClient(f) is null)
            return (p.Width, p.Height, Octets(rt));
        // Les flèches sont leur propre visuel : elles se superposent après coup.
        using RenderTargetBitmap superpose = new(p, new Vector(96, 96));
        using (var ctx = superpose.CreateDrawingContext())
        {
            ctx.DrawImage(rt, new Avalonia.Rect(0, 0, p.Width, p.Height));
            Fleches.DessinerClient(ctx, f);
        }
        return (p.Width, p.Height, Octets(superpose));
    }
    // Pixels du bitmap, quatre octets chacun, haut en premier.
    private static byte[] Octets(Bitmap b)
    {
        int l = b.PixelSize.Width, h = b.PixelSize.Height;
        // Four bytes per pixel with a stride of width × 4, so a 800 × 500 image takes 1,600,000
        // bytes.
        byte[] o = new byte[l * h * 4];
        var ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(o.Length);
        try
        {
            b.CopyPixels(new PixelRect(0, 0, l, h), ptr, o.Length, l * 4);
            System.Runtime.InteropServices.Marshal.Copy(ptr, o, 0, o.Length);
        }
        finally { System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr); }
        // En Rgba8888, le canal rouge et le bleu sont échangés.
        if (b.Format == Avalonia.Platform.PixelFormats.Rgba8888)
            for (int i = 0; i < o.Length; i += 4) (o[i], o[i + 2]) = (o[i + 2], o[i]);
        return o;
    }
    private static (int, int, byte[]) Gris()
    {
        // Fond gris portant un message, à la place de la fenêtre non rendable.
        using RenderTargetBitmap rt = new(new PixelSize(800, 500), new Vector(96, 96));
        using (var ctx = rt.CreateDrawingContext())
        {
            ctx.FillRectangle(new SolidColorBrush(Color.FromRgb(142, 142, 147)), new Avalonia.Rect(0, 0, 800, 500));
            var ft = new FormattedText(T.Aide_FenetreSysteme, System.Globalization.CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight, Typeface.Default, 18, Brushes.White);
            // The message is centred in the 800 × 500 frame whatever its measured size.
            ctx.DrawText(ft, new Point((800 - ft.Width) / 2, (500 - ft.Height) / 2));
        }
        return (800, 500, Octets(rt));
    }
}
