/*
 * Encodes a rectangle of a BGRA frame as ZRLE. It walks the rectangle in 64x64 tiles and writes
 * each tile either as one solid-colour CPIXEL or as raw CPIXELs, all through one zlib stream that
 * persists across calls. Each call flushes that stream and returns only that rectangle's
 * compressed bytes, so calls must stay in order for the same decoder.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace DalsaLix.Services.AideEcran;

/// <summary>ZRLE : macro-blocs 64x64, CPIXEL compact, UN SEUL flux zlib avec flush synchrone par rectangle.</summary>
public sealed class Zrle : IDisposable
{
    private readonly ZLibStream _zlib;
    private readonly MemoryStream _sortie = new();

    public Zrle()
    {
        _zlib = new ZLibStream(_sortie, CompressionLevel.Fastest, leaveOpen: true);
    }

    public byte[] Encoder(byte[] bgra, int largeur, (int X, int Y, int L, int H) r, Format f)
    {
        var (cp, saut) = f.CPixel();
        Span<byte> p = stackalloc byte[4];
        var tuile = new byte[1 + 4 * 64 * 64];
        for (var y = r.Y; y < r.Y + r.H; y += 64)
            for (var x = r.X; x < r.X + r.L; x += 64)
            {
                // Edge tiles shrink; for example, with X=0 and L=100, the tile at x=64 gets 36
                // columns.
                var lt = Math.Min(64, r.X + r.L - x);
                var ht = Math.Min(64, r.Y + r.H - y);
                var unie = true;
                var depart = (y * largeur + x) * 4;
                var l = 1;
                for (var j = 0; j < ht; j++)
                    for (var i = 0; i < lt; i++)
                    {
                        var o = ((y + j) * largeur + x + i) * 4;
                        // Uniformity compares only the three colour bytes with the tile's first
                        // pixel, so alpha is ignored.
                        if (unie && (bgra[o] != bgra[depart] || bgra[o + 1] != bgra[depart + 1] || bgra[o + 2] != bgra[depart + 2])) unie = false;
                        f.Ecrire(p, bgra[o], bgra[o + 1], bgra[o + 2]);
                        Compacter(p, f.Octets, cp, saut).CopyTo(tuile.AsSpan(l)); l += cp;
                    }
                if (unie)
                {
                    // Sous-encodage 1 : une seule couleur, pas de palette
                    tuile[0] = 1;
                    // A solid tile keeps only the first CPIXEL, which is already stored at offset
                    // 1.
                    l = 1 + cp;
                }
                else tuile[0] = 0; // RAW
                _zlib.Write(tuile, 0, l);
            }
        _zlib.Flush(); // SYNC_FLUSH : borne le bloc, flux toujours actif
        // Emptying the buffer after copying lets the next call start fresh while the zlib
        // dictionary state carries over.
        var v = _sortie.ToArray(); _sortie.SetLength(0); return v;
    }

    private static ReadOnlySpan<byte> Compacter(Span<byte> pixel, int octets, int n, int saut)
    {
        // CPIXEL 32 bits avec bits de poids fort nuls = 3 octets
        if (n == octets) return pixel[..octets];
        // For a three-byte CPIXEL, a saut of zero drops the first byte; otherwise the last byte is
        // dropped.
        return saut == 0 ? pixel.Slice(1, 3) : pixel[..3];
    }

    public void Dispose() { _zlib.Dispose(); _sortie.Dispose(); }
}
