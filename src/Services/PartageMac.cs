using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Avalonia.Controls;

namespace DalsaLix.Services;

/// <summary>
/// Ouvre la feuille de partage native de macOS (<c>NSSharingServicePicker</c>) pour partager un ou plusieurs fichiers.
/// Uniquement sur Mac ; ailleurs, l'appel répond faux.
/// </summary>
public static class PartageMac
{
    private const string ObjC = "/usr/lib/libobjc.A.dylib";

    // ----- le runtime Objective-C -----

    [DllImport(ObjC, EntryPoint = "objc_getClass")]
    internal static extern IntPtr objc_getClass([MarshalAs(UnmanagedType.LPUTF8Str)] string nom);

    [DllImport(ObjC, EntryPoint = "sel_registerName")]
    internal static extern IntPtr sel_registerName([MarshalAs(UnmanagedType.LPUTF8Str)] string nom);

    [DllImport(ObjC, EntryPoint = "objc_msgSend")]
    internal static extern IntPtr Msg(IntPtr cible, IntPtr sel);

    [DllImport(ObjC, EntryPoint = "objc_msgSend")]
    internal static extern IntPtr Msg(IntPtr cible, IntPtr sel, IntPtr arg);

    /// <summary>
    /// The bool is marshalled as one byte, the size of an Objective-C BOOL.
    /// </summary>
    [DllImport(ObjC, EntryPoint = "objc_msgSend")]
    [return: MarshalAs(UnmanagedType.I1)]
    internal static extern bool MsgBool(IntPtr cible, IntPtr sel, IntPtr arg);

    [DllImport(ObjC, EntryPoint = "objc_msgSend")]
    internal static extern IntPtr MsgTexte(IntPtr cible, IntPtr sel, [MarshalAs(UnmanagedType.LPUTF8Str)] string texte);

    [DllImport(ObjC, EntryPoint = "objc_msgSend")]
    private static extern CGPoint MsgPoint(IntPtr cible, IntPtr sel);

    [DllImport(ObjC, EntryPoint = "objc_msgSend")]
    private static extern CGPoint MsgPoint(IntPtr cible, IntPtr sel, CGPoint point);

    /// <summary>
    /// The CGRect is passed by value, so this signature must match the selector's argument layout
    /// exactly.
    /// </summary>
    [DllImport(ObjC, EntryPoint = "objc_msgSend")]
    private static extern void MsgMontrer(IntPtr cible, IntPtr sel, CGRect rect, IntPtr vue, nuint bord);

    internal static IntPtr Sel(string nom) => sel_registerName(nom);
    internal static IntPtr Texte(string texte) => MsgTexte(objc_getClass("NSString"), Sel("stringWithUTF8String:"), texte);
    internal static IntPtr Url(string chemin) => Msg(objc_getClass("NSURL"), Sel("fileURLWithPath:"), Texte(chemin));

    /// <summary>
    /// The edge value 1 is passed as preferredEdge, so the sheet opens below the anchor rectangle.
    /// </summary>
    private const nuint SousLaSouris = 1; // NSMinYEdge
    // Une CGRect fait 32 octets : elle est passée par valeur comme struct.
    private record struct CGPoint(double X, double Y);
    private record struct CGRect(double X, double Y, double W, double H);

    // ----- l'appel en soi, sur le thread de l'UI -----

    /// <param name="fenetre">Sert à trouver la vue d'attache, l'<c>NSSharingServicePicker</c> en demande une non nulle.</param>
    /// <returns>Faux si la feuille n'a pas pu s'ouvrir, l'appelant tombe alors sur son repli habituel.</returns>
    public static bool Partager(TopLevel fenetre, IReadOnlyList<string> fichiers)
    {
        // Outside macOS, or with no files, nothing is attempted and false is returned.
        if (!OperatingSystem.IsMacOS() || fichiers.Count == 0) return false;
        try
        {
            // Only a native NSWindow handle can be messaged below. Any other platform handle falls
            // back to the caller.
            if (fenetre.TryGetPlatformHandle() is not { HandleDescriptor: "NSWindow" } h || h.Handle == IntPtr.Zero) return false;

            // La vue de contenu de la fenêtre sert d'ancre à la feuille.
            var vue = Msg(h.Handle, Sel("contentView"));
            if (vue == IntPtr.Zero) return false;

            // The autoreleased array holds one file URL per path, in the order given.
            var elements = Msg(objc_getClass("NSMutableArray"), Sel("array"));
            foreach (var f in fichiers) Msg(elements, Sel("addObject:"), Url(f));

            var picker = Msg(Msg(objc_getClass("NSSharingServicePicker"), Sel("alloc")), Sel("initWithItems:"), elements);

            // La feuille s'ancre sous le clic, comme un menu contextuel : on prend la position de la souris en coordonnées d'écran,
            // on les ramène dans la fenêtre, et on donne un petit rectangle centré dessus.
            var ecran = MsgPoint(objc_getClass("NSEvent"), Sel("mouseLocation"));
            // Screen coordinates are converted into the window's coordinates, because the anchor
            // rectangle is interpreted relative to its view.
            var dansFenetre = MsgPoint(h.Handle, Sel("convertPointFromScreen:"), ecran);
            // This is a 2×2 rectangle centred on the pointer. A pointer at (100, 50) gives the
            // rectangle (99, 49, 2, 2).
            var ancre = new CGRect(dansFenetre.X - 1, dansFenetre.Y - 1, 2, 2);

            MsgMontrer(picker, Sel("showRelativeToRect:ofView:preferredEdge:"), ancre, vue, SousLaSouris);
            return true;
        }
        catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException or InvalidOperationException)
        {
            // Only a missing library, a missing entry point, or an invalid operation turns into
            // false. Other exceptions still propagate to the caller.
            return false;
        }
    }
}
