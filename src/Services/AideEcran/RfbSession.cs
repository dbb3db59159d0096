using System.Buffers.Binary;
using System.Text;

namespace DalsaLix.Services.AideEcran;

/// <summary>
/// Une session VNC (RFB 3.8, ou 3.3 si le visualiseur le demande) avec un visualiseur.
///
/// <para><see cref="ISourceImage"/> fournit les images, <see cref="IRecepteurEntrees"/> reçoit
/// le clavier, la souris et le presse-papiers. Les changements sont repérés par comparaison
/// (<see cref="Tuiles"/>).</para>
///
/// <para>Encodages : RAW et ZRLE. Si le visualiseur annonce <c>DesktopSize</c> (-223), un
/// changement de taille lui est envoyé ; sinon l'image est recadrée à la taille annoncée.</para>
///
/// <para>Le texte copié côté application part en <c>ServerCutText</c> ; le <c>ClientCutText</c>
/// du visualiseur est transmis aux entrées.</para>
/// </summary>
public sealed class RfbSession
{
    private const int EncBrut = 0, EncZrle = 16, EncTaille = -223;

    private Stream _flux;
    private ISourceImage _source;
    private IRecepteurEntrees _entrees;
    private string _nom;
    private volatile Format _format;
    private volatile bool _zrle, _taille;
    private readonly SemaphoreSlim _demande = new(0, 1);
    private int _complete;
    private readonly SemaphoreSlim _ecriture = new(1, 1);

    public event Action? VisualiseurConnecte;

    public RfbSession(Stream flux, ISourceImage source, IRecepteurEntrees entrees, string nom)
    {
        _flux = flux; _source = source; _entrees = entrees; _nom = nom; _format = Format.Defaut;
    }

    /// <summary>S'arrête quand <paramref name="arret"/> l'est, ou quand la connexion tombe.</summary>
    public async Task Servir(CancellationToken arret)
    {
        using var fin = CancellationTokenSource.CreateLinkedTokenSource(arret);
        try
        {
            int l, h;
            (l, h) = await Poignee(fin.Token);
            void EnvoyerCopie(string texte) => Silencieux(EnvoyerTexte(texte, fin.Token));
            _entrees.TexteCopie += EnvoyerCopie;
            try
            {
                VisualiseurConnecte?.Invoke();
                var lecture = Lire(fin.Token);
                var ecriture = Ecrire(l, h, fin.Token);
                await Task.WhenAny(lecture, ecriture);
                fin.Cancel();
                await Task.WhenAll(Silencieux(lecture), Silencieux(ecriture));
            }
            finally { _entrees.TexteCopie -= EnvoyerCopie; }
        }
        // Un visualiseur qui coupe n'est pas une erreur.
        catch (Exception e) when (e is IOException or OperationCanceledException or ObjectDisposedException) { }
    }

    private static async Task Silencieux(Task t)
    {
        try { await t; } catch { }
    }

    /// <returns>les dimensions annoncées au visualiseur</returns>
    private async Task<(int larg, int haut)> Poignee(CancellationToken arret)
    {
        await _flux.WriteAsync("RFB 003.008\n"u8.ToArray(), arret);
        var version = await Lire(12, arret);
        if (version[10] == '3')
        {
            // RFB 3.3 : le serveur impose le type de sécurité, ici 2 (VNC).
            await _flux.WriteAsync(new byte[] { 0, 0, 0, 2 }, arret);
        }
        else
        {
            await _flux.WriteAsync(new byte[] { /* un type */ 1, /* VNC */ 2 }, arret);
            await Lire(1, arret); // choix du visualiseur
        }
        // Défi nul, réponse lue sans être vérifiée, puis SecurityResult à 0 (accepté).
        await _flux.WriteAsync(new byte[16], arret);
        await Lire(16, arret);
        await _flux.WriteAsync(new byte[4], arret);

        await Lire(1, arret); // ClientInit : drapeau de partage

        var (l, h, initiaux) = _source.Capturer();
        var nom = Encoding.UTF8.GetBytes(_nom);
        var ss = new byte[24 + nom.Length];
        BinaryPrimitives.WriteUInt16BigEndian(ss, (ushort)l);
        BinaryPrimitives.WriteUInt16BigEndian(ss.AsSpan(2), (ushort)h);
        var f = Format.Defaut;
        ss[4] = (byte)f.Bits;
        ss[5] = 24; // profondeur : les bits servant vraiment à une couleur
        ss[6] = 0; // petit-boutiste
        ss[7] = 1; // couleurs réelles
        BinaryPrimitives.WriteUInt16BigEndian(ss.AsSpan(8), (ushort)f.RMax);
        BinaryPrimitives.WriteUInt16BigEndian(ss.AsSpan(10), (ushort)f.GMax);
        BinaryPrimitives.WriteUInt16BigEndian(ss.AsSpan(12), (ushort)f.BMax);
        ss[14] = (byte)f.RDecalage; ss[15] = (byte)f.VDecalage; ss[16] = (byte)f.BDecalage;
        BinaryPrimitives.WriteUInt32BigEndian(ss.AsSpan(20), (uint)nom.Length);
        nom.CopyTo(ss, 24);
        await _flux.WriteAsync(ss, arret);

        return (l, h);
    }

    # region lecture

    private async Task Lire(CancellationToken arret)
    {
        while (true)
        {
            switch ((await Lire(1, arret))[0])
            {
                case 0: // SetPixelFormat
                    var fp = await Lire(19, arret);
                    if (fp[6] == 0) return; // pas en couleurs réelles
                    _format = new Format(fp[3], fp[5] != 0,
                        BinaryPrimitives.ReadUInt16BigEndian(fp.AsSpan(7)),
                        BinaryPrimitives.ReadUInt16BigEndian(fp.AsSpan(9)),
                        BinaryPrimitives.ReadUInt16BigEndian(fp.AsSpan(11)),
                        fp[13], fp[14], fp[15]);
                    if (_format.Bits is not (8 or 16 or 32)) return;
                    // Le prochain envoi doit être une image complète, pas un delta.
                    Volatile.Write(ref _complete, 1);
                    break;
                case 2: // SetEncodings
                    var se = await Lire(3, arret);
                    var n = BinaryPrimitives.ReadUInt16BigEndian(se.AsSpan(1));
                    var liste = await Lire(4 * n, arret);
                    var encodages = Enumerable.Range(0, n)
                        .Select(i => BinaryPrimitives.ReadInt32BigEndian(liste.AsSpan(4 * i))).ToHashSet();
                    _zrle = encodages.Contains(EncZrle);
                    _taille = encodages.Contains(EncTaille);
                    break;
                case 3: // FramebufferUpdateRequest
                    var fu = await Lire(9, arret);
                    if (fu[0] == 0) Volatile.Write(ref _complete, 1);
                    if (_demande.CurrentCount == 0) _demande.Release();
                    break;
                case 4: // KeyEvent
                    var ke = await Lire(7, arret);
                    _entrees.Touche(ke[0] != 0, BinaryPrimitives.ReadUInt32BigEndian(ke.AsSpan(3)));
                    break;
                case 5: // PointerEvent
                    var pe = await Lire(5, arret);
                    _entrees.Pointeur(pe[0], BinaryPrimitives.ReadUInt16BigEndian(pe.AsSpan(1)),
                        BinaryPrimitives.ReadUInt16BigEndian(pe.AsSpan(3)));
                    break;
                case 6: // ClientCutText — Latin-1, d'après la RFC.
                    var longueur = BinaryPrimitives.ReadUInt32BigEndian((await Lire(7, arret)).AsSpan(3));
                    if (longueur > 1 << 20) return;
                    _entrees.PressePapiers(Encoding.Latin1.GetString(await Lire((int)longueur, arret)));
                    break;
                default:
                    return;
            }
        }
    }

    # endregion
    # region écriture

    /// <summary>Une image par changement, à 10 i/s au plus.</summary>
    private async Task Ecrire(int largeur, int hauteur, CancellationToken arret)
    {
        using var zrle = new Zrle();
        byte[]? precedente = null;
        var dernier = DateTime.MinValue;
        while (true)
        {
            await _demande.WaitAsync(arret);
            // Une demande reste en attente jusqu'à ce qu'il y ait quelque chose à envoyer.
            while (true)
            {
                // Au plus une capture par intervalle.
                var attente = dernier + Intervalle - DateTime.UtcNow;
                if (attente > TimeSpan.Zero) await Task.Delay(attente, arret);

                var (l, h, apres) = _source.Capturer();
                // Sans DesktopSize, le visualiseur garde la taille annoncée : on recadre l'image.
                if ((l, h) != (largeur, hauteur) && !_taille)
                {
                    apres = Recadrer(apres, l, h, largeur, hauteur);
                    (l, h) = (largeur, hauteur);
                }

                // Sauf quand la taille vient de changer : un delta contre l'ancienne taille, on ne sait
                // pas le faire, et c'est justement la situation où il faut une image complète.
                var tuiles = Tuiles.Changees(
                    Interlocked.Exchange(ref _complete, 0) == 1 || (l, h) != (largeur, hauteur) && _taille
                        ? null : precedente,
                    apres, l, h);
                dernier = DateTime.UtcNow;
                if (tuiles.Count == 0 && !((l, h) != (largeur, hauteur) && _taille)) continue;

                await Envoyer(zrle, apres, l, h, tuiles, (l, h) != (largeur, hauteur) && _taille, arret);
                (largeur, hauteur, precedente) = (l, h, apres);
                break;
            }
        }
    }

    private async Task Envoyer(Zrle zrle, byte[] bgra, int l, int h, List<(int X, int Y, int L, int H)> tuiles,
        bool taille, CancellationToken arret)
    {
        var f = _format;
        using var m = new MemoryStream();
        var ent = new byte[4];
        BinaryPrimitives.WriteUInt16BigEndian(ent.AsSpan(2), (ushort)(tuiles.Count + (taille ? 1 : 0)));
        m.Write(ent);
        // Le changement de taille passe avant les images.
        if (taille) m.Write(Rectangle(0, 0, l, h, EncTaille));
        foreach (var (x, y, wL, wH) in tuiles)
        {
            if (_zrle)
            {
                m.Write(Rectangle(x, y, wL, wH, EncZrle));
                var donnees = zrle.Encoder(bgra, l, (x, y, wL, wH), f);
                var lg = new byte[4];
                BinaryPrimitives.WriteUInt32BigEndian(lg, (uint)donnees.Length);
                m.Write(lg);
                m.Write(donnees);
            }
            else
            {
                m.Write(Rectangle(x, y, wL, wH, EncBrut));
                var px = new byte[wL * wH * f.Octets];
                for (int j = 0; j < wH; j++)
                    for (int i = 0; i < wL; i++)
                    {
                        var p = ((y + j) * l + x + i) * 4;
                        f.Ecrire(px.AsSpan((j * wL + i) * f.Octets), bgra[p], bgra[p + 1], bgra[p + 2]);
                    }
                m.Write(px);
            }
        }
        await Ecrire(m, arret);
    }

    private async Task EnvoyerTexte(string texte, CancellationToken arret)
    {
        // RFB veut des fins de ligne LF.
        var octets = Encoding.Latin1.GetBytes(texte.Replace("\r\n", "\n"));
        using var m = new MemoryStream();
        var ent = new byte[8];
        ent[0] = 3; // ServerCutText
        BinaryPrimitives.WriteUInt32BigEndian(ent.AsSpan(4), (uint)octets.Length);
        m.Write(ent);
        m.Write(octets);
        await Ecrire(m, arret);
    }

    /// <summary>Un message complet, écrit d'un seul coup.</summary>
    private async Task Ecrire(MemoryStream m, CancellationToken arret)
    {
        await _ecriture.WaitAsync(arret);
        try
        {
            await _flux.WriteAsync(m.GetBuffer().AsMemory(0, (int)m.Length), arret);
            await _flux.FlushAsync(arret);
        }
        finally { _ecriture.Release(); }
    }

    private static byte[] Rectangle(int x, int y, int l, int h, int enc)
    {
        var r = new byte[12];
        BinaryPrimitives.WriteUInt16BigEndian(r, (ushort)x);
        BinaryPrimitives.WriteUInt16BigEndian(r.AsSpan(2), (ushort)y);
        BinaryPrimitives.WriteUInt16BigEndian(r.AsSpan(4), (ushort)l);
        BinaryPrimitives.WriteUInt16BigEndian(r.AsSpan(6), (ushort)h);
        BinaryPrimitives.WriteInt32BigEndian(r.AsSpan(8), enc);
        return r;
    }

    /// <summary>
    /// La nouvelle image, rognée ou complétée de noir, aux dimensions <paramref name="L"/> × <paramref name="H"/>.
    /// </summary>
    private static byte[] Recadrer(byte[] bgra, int l, int h, int L, int H)
    {
        var r = new byte[L * H * 4];
        for (int y = 0; y < Math.Min(h, H); y++)
            Buffer.BlockCopy(bgra, y * l * 4, r, y * L * 4, Math.Min(l, L) * 4);
        return r;
    }

    # endregion

    private async Task<byte[]> Lire(int n, CancellationToken arret)
    {
        var b = new byte[n];
        await _flux.ReadExactlyAsync(b, arret);
        return b;
    }

    private static readonly TimeSpan Intervalle = TimeSpan.FromMilliseconds(100);
}
