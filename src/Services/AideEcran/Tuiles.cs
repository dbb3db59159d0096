namespace DalsaLix.Services.AideEcran;

/// <summary>
/// Découpage d'une image BGRA en tuiles de <see cref="Cote"/> pixels, pour n'envoyer que ce qui a changé.
/// </summary>
public static class Tuiles
{
    public const int Cote = 64;

    /// <returns>les tuiles de l'image qui diffèrent de la précédente ; toutes si pas d'avant</returns>
    public static List<(int X, int Y, int L, int H)> Changees(byte[]? avant, byte[] apres, int largeur, int hauteur)
    {
        bool entier = avant is null || avant.Length != apres.Length;
        var liste = new List<(int X, int Y, int L, int H)>();
        for (int y = 0; y < hauteur; y += Cote)
            for (int x = 0; x < largeur; x += Cote)
            {
                int l = Math.Min(Cote, largeur - x), h = Math.Min(Cote, hauteur - y);
                if (entier || Differe(avant!, apres, largeur, x, y, l, h)) liste.Add((x, y, l, h));
            }
        return liste;
    }

    private static bool Differe(byte[] a, byte[] b, int largeur, int x, int y, int l, int h)
    {
        for (int j = 0; j < h; j++)
        {
            int p = ((y + j) * largeur + x) * 4;
            if (!a.AsSpan(p, l * 4).SequenceEqual(b.AsSpan(p, l * 4))) return true;
        }
        return false;
    }
}

/// <summary>
/// Format de pixel choisi par le visualiseur.
/// </summary>
public record Format(int Bits, bool GrosBoutiste, int RMax, int GMax, int BMax,
    int RDecalage, int VDecalage, int BDecalage)
{
    /// <summary>Le format annoncé au visualiseur : 32 bits, petit-boutiste, BGRX.</summary>
    public static readonly Format Defaut = new(32, false, 255, 255, 255, 16, 8, 0);

    public int Octets => Bits / 8;

    /// <summary>Écrit un pixel dans le format du visualiseur.</summary>
    public void Ecrire(Span<byte> dest, byte b, byte g, byte r)
    {
        uint v = (uint)((r * RMax / 255) << RDecalage | (g * GMax / 255) << VDecalage | (b * BMax / 255) << BDecalage);
        int n = Octets;
        for (int i = 0; i < n; i++) dest[i] = (byte)(v >> 8 * (GrosBoutiste ? n - 1 - i : i));
    }

    /// <summary>La taille d'un CPIXEL (ZRLE) et le décalage de ses octets dans le pixel complet.</summary>
    public (int Taille, int Decalage) CPixel()
    {
        if (Bits != 32) return (Octets, 0);
        uint masque = (uint)(RMax << RDecalage | GMax << VDecalage | BMax << BDecalage);
        if ((masque & 0xFF000000) == 0) return (3, GrosBoutiste ? 0 : 3);
        if ((masque & 0xFF) == 0) return (3, GrosBoutiste ? 3 : 0);
        return (4, 0);
    }
}
