/*
 * Runs the screen-help relay end to end over loopback. The app sends a token line and gets "ok"
 * plus a 64-hex code. The relay reports a viewer port through a callback, and bytes pass both
 * ways, including those the app wrote before the viewer joined. When the viewer leaves, the app's
 * connection drops. The code then allows one resumption and is refused on a second use. Cancelling
 * stops the relay, and the end callback receives session 7.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using DalsaLix.Services.AideEcran;

namespace DalsaLix.Tests;

/// <summary>Le relais de l'aide à l'écran : jeton, visualiseur relié à l'application, reprise.</summary>
public class RelaisAideTests
{
    [Fact(Timeout = 30_000)]
    public async Task VisualiseurRelieALAppliPuisRepriseParSonCode()
    {
        var j = TestContext.Current.CancellationToken;
        var ecoute = new TcpListener(IPAddress.Loopback, 0);
        ecoute.Start();
        // A free port is found and released so that the relay can listen on it.
        var portAppli = ((IPEndPoint)ecoute.LocalEndpoint).Port;
        ecoute.Stop();
        var portVisualiseur = new TaskCompletionSource<int>();
        var finie = new TaskCompletionSource<int>();
        using var arret = new CancellationTokenSource();
        // Only the token "bon" maps to session 7 ("client"), and any other token is rejected by
        // returning null.
        var relais = new RelaisAide(new IPEndPoint(IPAddress.Loopback, portAppli), null,
            jeton => Task.FromResult<(int, string)?>(jeton == "bon" ? (7, "client") : null),
            (session, port) => { portVisualiseur.TrySetResult(port); return Task.CompletedTask; },
            session => { finie.TrySetResult(session); return Task.CompletedTask; },
            journal: _ => { });
        var lancement = relais.Lancer(arret.Token);

        var (appli, flux, ok) = await Connecter(portAppli, "bon", j);
        Assert.Matches("^ok [0-9a-f]{64}$", ok);
        await flux.WriteAsync("RFB 003.008\n"u8.ToArray(), j);

        // Ce que l'application a écrit avant l'arrivée du visualiseur lui parvient, et inversement.
        var port = await portVisualiseur.Task;
        Assert.InRange(port, 5901, 5999);
        using (var visualiseur = new TcpClient())
        {
            await visualiseur.ConnectAsync(IPAddress.Loopback, port, j);
            Assert.Equal("RFB 003.008\n", await Lire(visualiseur.GetStream(), 12, j));
            await visualiseur.GetStream().WriteAsync("RFB 003.003\n"u8.ToArray(), j);
            Assert.Equal("RFB 003.003\n", await Lire(flux, 12, j));
        }
        // Le visualiseur parti, le relais coupe l'application, qui revient avec son code.
        Assert.Equal(0, await flux.ReadAsync(new byte[1], j));
        appli.Dispose();
        var (reprise, _, nouveau) = await Connecter(portAppli, "reprise " + ok[3..], j);
        Assert.Matches("^ok [0-9a-f]{64}$", nouveau);
        // The old code was consumed by the first resumption, so reusing it is refused.
        var (refus, _, ancien) = await Connecter(portAppli, "reprise " + ok[3..], j);
        Assert.Equal("refus", ancien);

        arret.Cancel();
        await lancement;
        Assert.Equal(7, await finie.Task);
        reprise.Dispose();
        refus.Dispose();
    }

    static async Task<(TcpClient, NetworkStream, string)> Connecter(int port, string ligne, CancellationToken j)
    {
        var tcp = new TcpClient();
        await tcp.ConnectAsync(IPAddress.Loopback, port, j);
        var flux = tcp.GetStream();
        await flux.WriteAsync(Encoding.ASCII.GetBytes(ligne + "\n"), j);
        var lue = new StringBuilder();
        var octet = new byte[1];
        while (await flux.ReadAsync(octet, j) == 1 && octet[0] != '\n') lue.Append((char)octet[0]);
        return (tcp, flux, lue.ToString());
    }

    static async Task<string> Lire(Stream flux, int n, CancellationToken j)
    {
        var octets = new byte[n];
        // ReadExactlyAsync throws if the stream ends before n bytes arrive.
        await flux.ReadExactlyAsync(octets, j);
        return Encoding.ASCII.GetString(octets);
    }
}
