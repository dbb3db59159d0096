using System.Runtime.InteropServices;
using Avalonia.Controls;

namespace DalsaLix.Services;

/// <summary>
/// Les boutons natifs d'une fenêtre macOS (fermer, réduire, agrandir) quand le contenu s'étend
/// sous la barre de titre : centrés sur une bande du haut de la hauteur voulue, décalés depuis le
/// bord gauche. Ailleurs, rien ne change.
/// </summary>
public static class BoutonsFenetreMac
{
    [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "objc_msgSend")]
    private static extern void MsgOrigine(IntPtr cible, IntPtr sel, Point origine);

    [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "objc_msgSend")]
    private static extern Cadre MsgCadre(IntPtr cible, IntPtr sel);

    [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "objc_msgSend_stret")]
    private static extern void MsgCadreStret(out Cadre cadre, IntPtr cible, IntPtr sel);

    private record struct Point(double X, double Y);
    private record struct Cadre(double X, double Y, double L, double H);

    /// <summary>Les boutons se centrent à <paramref name="milieu"/> du haut, le premier à
    /// <paramref name="gauche"/> du bord.</summary>
    public static void Centrer(Window fenetre, double milieu, double gauche)
    {
        if (!OperatingSystem.IsMacOS()) return;
        fenetre.ExtendClientAreaToDecorationsHint = true;
        // La barre de titre a deux fois la hauteur du milieu voulu : macOS y centre ses boutons.
        fenetre.ExtendClientAreaTitleBarHeightHint = 2 * milieu;
        fenetre.Opened += (_, _) => Decaler(fenetre, gauche);
        fenetre.Resized += (_, _) => Decaler(fenetre, gauche);
    }

    /// <summary>Glisse les trois boutons vers la droite, à leur écart habituel de 20 points.</summary>
    private static void Decaler(Window fenetre, double gauche)
    {
        try
        {
            if (fenetre.TryGetPlatformHandle() is not { HandleDescriptor: "NSWindow" } h || h.Handle == IntPtr.Zero) return;
            for (int i = 0; i < 3; i++)
            {
                var bouton = PartageMac.Msg(h.Handle, PartageMac.Sel("standardWindowButton:"), (IntPtr)i);
                if (bouton == IntPtr.Zero) continue;
                // Une structure de quatre doubles revient par registres sur Arm64, par adresse ailleurs.
                Cadre cadre;
                if (RuntimeInformation.ProcessArchitecture == Architecture.Arm64) cadre = MsgCadre(bouton, PartageMac.Sel("frame"));
                else MsgCadreStret(out cadre, bouton, PartageMac.Sel("frame"));
                MsgOrigine(bouton, PartageMac.Sel("setFrameOrigin:"), new Point(gauche + 20 * i, cadre.Y));
            }
        }
        catch (Exception e) when (e is DllNotFoundException or EntryPointNotFoundException) { }
    }
}
