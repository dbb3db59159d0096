/*
 * Acts as a VNC viewer against RfbSession over a loopback TCP pair, with a headless Avalonia
 * window as the shared screen: CaptureAvalonia reads its pixels and EntreesAvalonia feeds it
 * input. The test writes the RFB 3.8 handshake by hand, requests one full ZRLE frame, and decodes
 * it to check two pixel colours. It then sends a click and keys and watches the window's events.
 * One 20 s token bounds every read, write and the server task.
 */
using System.Buffers.Binary;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using DalsaLix.Services.AideEcran;

namespace DalsaLix.Tests;

/// <summary>L'aide à l'écran vue du visualiseur : la fenêtre partagée arrive en ZRLE, et la souris
/// et le clavier du visualiseur agissent dans la fenêtre.</summary>
public class AideEcranTests
{
    [AvaloniaFact]
    public async Task LeVisualiseurVoitLaFenetreEtYClique()
    {
        // The red zone covers x 0–99, y 0–59 of the 200 × 120 window, so (30, 20) falls in red and
        // (150, 100) in white.
        var zone = new Border { Background = Brushes.Red, Width = 100, Height = 60,
            HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
        var fenetre = new Window { Width = 200, Height = 120, Background = Brushes.White, Content = zone };
        Avalonia.Point? clic = null;
        var touches = new List<Key>();
        var texte = "";
        zone.PointerPressed += (_, e) => clic = e.GetPosition(fenetre);
        fenetre.KeyDown += (_, e) => touches.Add(e.Key);
        fenetre.TextInput += (_, e) => texte += e.Text;
        fenetre.Show();

        using var delai = new CancellationTokenSource(TimeSpan.FromSeconds(20));
        var j = delai.Token;
        // Port 0 lets the system pick a free port; the listener stops after its single accept.
        var ecoute = new TcpListener(IPAddress.Loopback, 0);
        ecoute.Start();
        using var visualiseur = new TcpClient();
        await visualiseur.ConnectAsync(IPAddress.Loopback, ((IPEndPoint)ecoute.LocalEndpoint).Port, j);
        using var appli = await ecoute.AcceptTcpClientAsync(j);
        ecoute.Stop();
        var session = new RfbSession(appli.GetStream(), new CaptureAvalonia(() => fenetre), new EntreesAvalonia(() => fenetre), "Essai");
        var servie = Task.Run(() => session.Servir(j), j);

        var flux = visualiseur.GetStream();
        async Task<byte[]> Lire(int n) { var b = new byte[n]; await flux.ReadExactlyAsync(b, j); return b; }
        Task Ecrire(params byte[] octets) => flux.WriteAsync(octets, j).AsTask();
        // Poignée RFB 3.8, sécurité VNC, partage ; ServerInit : taille et nom de la fenêtre.
        Assert.Equal("RFB 003.008\n"u8.ToArray(), await Lire(12));
        await Ecrire("RFB 003.008\n"u8.ToArray());
        // One security type is offered, type 2; its 16-byte challenge gets zeros, a 4-byte result
        // of 0 follows, then ClientInit 1 asks to share.
        Assert.Equal(new byte[] { 1, 2 }, await Lire(2));
        await Ecrire(2);
        await Lire(16);
        await Ecrire(new byte[16]);
        Assert.Equal(new byte[4], await Lire(4));
        await Ecrire(1);
        var init = await Lire(24);
        Assert.Equal((200, 120), (BinaryPrimitives.ReadUInt16BigEndian(init), BinaryPrimitives.ReadUInt16BigEndian(init.AsSpan(2))));
        Assert.Equal("Essai"u8.ToArray(), await Lire((int)BinaryPrimitives.ReadUInt32BigEndian(init.AsSpan(20))));

        // ZRLE seul, puis une image complète.
        await Ecrire(2, 0, 0, 1, 0, 0, 0, 16);
        // This follows SetEncodings listing only ZRLE (16): a non-incremental
        // FramebufferUpdateRequest for the whole 200 × 120 window.
        await Ecrire(3, 0, 0, 0, 0, 0, 0, 200, 0, 120);
        var entete = await Lire(4);
        var rectangles = new List<(int X, int Y, int L, int H)>();
        var compresse = new MemoryStream();
        for (int i = BinaryPrimitives.ReadUInt16BigEndian(entete.AsSpan(2)); i > 0; i--)
        {
            var r = await Lire(12);
            Assert.Equal(16, BinaryPrimitives.ReadInt32BigEndian(r.AsSpan(8)));
            rectangles.Add((BinaryPrimitives.ReadUInt16BigEndian(r), BinaryPrimitives.ReadUInt16BigEndian(r.AsSpan(2)),
                BinaryPrimitives.ReadUInt16BigEndian(r.AsSpan(4)), BinaryPrimitives.ReadUInt16BigEndian(r.AsSpan(6))));
            // Each rectangle's data is a 4-byte length followed by that many bytes; they go into
            // one buffer because ZRLE keeps a single zlib stream for the connection.
            compresse.Write(await Lire((int)BinaryPrimitives.ReadUInt32BigEndian(await Lire(4))));
        }
        // Un seul flux zlib ; chaque rectangle (64 × 64 au plus) est une tuile ZRLE, unie (1) ou brute (0),
        // en CPIXEL de trois octets B, V, R.
        compresse.Position = 0;
        using var zlib = new ZLibStream(compresse, CompressionMode.Decompress);
        var image = new byte[200 * 120 * 3];
        foreach (var (x, y, l, h) in rectangles)
        {
            var unie = zlib.ReadByte() == 1;
            var pixels = new byte[unie ? 3 : l * h * 3];
            zlib.ReadExactly(pixels);
            // Pixel p of an l-wide tile lands at row y + p / l, column x + p % l of the 200-wide
            // image; a solid tile copies its one pixel each time. With l = 64, p = 65 gives row y
            // + 1, column x + 1.
            for (int p = 0; p < l * h; p++)
                Array.Copy(pixels, unie ? 0 : p * 3, image, ((y + p / l) * 200 + x + p % l) * 3, 3);
        }
        // Bytes run B, G, R, so 0, 0, 255 is red.
        Assert.Equal(new byte[] { 0, 0, 255 }, image.AsSpan((20 * 200 + 30) * 3, 3).ToArray());
        Assert.Equal(new byte[] { 255, 255, 255 }, image.AsSpan((100 * 200 + 150) * 3, 3).ToArray());

        // Clic gauche en (30, 20), puis « a » et Entrée.
        await Ecrire(5, 1, 0, 30, 0, 20);
        // A PointerEvent sets button mask 1, then 0, at x 30, y 20. Each KeyEvent has a down flag,
        // two padding bytes and a 4-byte keysym: 0x61 is pressed and released, and 0xFF0D (Return)
        // is only pressed.
        await Ecrire(5, 0, 0, 30, 0, 20);
        await Ecrire(4, 1, 0, 0, 0, 0, 0, 0x61);
        await Ecrire(4, 0, 0, 0, 0, 0, 0, 0x61);
        await Ecrire(4, 1, 0, 0, 0, 0, 0xFF, 0x0D);
        while (touches.Count < 2) await Task.Delay(20, j);
        Assert.Equal(new Avalonia.Point(30, 20), clic);
        Assert.Equal([Key.A, Key.Return], touches);
        Assert.Equal("a", texte);

        visualiseur.Close();
        // Closing the viewer socket lets Servir end, so awaiting it also surfaces any exception
        // from the session.
        await servie;
        Fleches.Effacer();
    }
}
