using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Input.Raw;
using Avalonia.Platform;
using Avalonia.Threading;
using Pointer = Avalonia.Input.Pointer;

namespace DalsaLix.Services.AideEcran;

/// <summary>
/// Injecte les actions de la manette comme de vraies entrées souris et clavier, dans l'InputRoot
/// de la fenêtre Avalonia.
/// InputRoot, MouseDevice, KeyboardDevice.Instance et les Raw*EventArgs : tout passe par la réflexion.
/// </summary>
public sealed class EntreesAvalonia : IRecepteurEntrees
{
    /// <summary>
    /// Returns the window to drive at the moment of each event; null means there is none and the
    /// event is dropped.
    /// </summary>
    private readonly Func<TopLevel?> _fenetre;
    private readonly object _souris;
    /// <summary>
    /// Last button mask received (bit 1 left, 2 middle, 4 right, 8 wheel up, 16 wheel down); each
    /// call is diffed against it.
    /// </summary>
    private byte _boutons;
    // Les modificateurs sont suivis à part: la manette envoie ses touches une par une, pas des
    // RawInputModifiers en ligne. Ils se joignent à chaque entrée, sinon Shift+clic ne
    // sélectionne pas une plage.
    private RawInputModifiers _modifs = RawInputModifiers.None;

    public EntreesAvalonia(Func<TopLevel?> fenetre)
    {
        _fenetre = fenetre;
        // One mouse device for the life of this object, so every injected event carries the same
        // pointer id recorded in Fleches.Injectes.
        _souris = Interne.Souris();
    }

    public void Pointeur(byte boutons, int x, int y)
    {
        Dispatcher.UIThread.Post(() =>
        {
            // While the system box is shown, nothing is injected and the button state is left
            // unchanged.
            if (AideEcran.BoiteSysteme) return;
            var f = _fenetre();
            if (f == null) return;
            var entree = Interne.Entree(f);
            // Both the input delegate and the InputRoot are needed; if either is missing the event
            // is dropped before _boutons changes.
            var w = entree == null ? null : Interne.Racine(f);
            if (w == null) return;
            var p = new Point(x, y);
            var avant = _boutons;
            _boutons = boutons;

            // A click is a left, middle or right bit that is set now but was not before. Holding a
            // button therefore draws only one ring.
            Fleches.Assistance(f, p, (boutons & ~avant & 0b111) != 0);
            // The flag stays set only for the synchronous injection, so a pointer exit raised by
            // it does not clear the tracked real position.
            Fleches.EnInjection = true;
            try { Injecter(entree!, w, p, avant, boutons); }
            finally { Fleches.EnInjection = false; }
        });
    }

    // Mouvement d'abord, puis les boutons, puis la molette.
    private void Injecter(Action<object> entree, object w, Point p, byte avant, byte boutons)
    {
        // The move is sent first so a press lands at the new position and not at the previous one.
        entree(Interne.Pointeur(_souris, Horodatage(), w, RawPointerEventType.Move, p, Modifs()));
        foreach (var (bit, descendu, monte) in Boutons)
        {
            var ete = (avant & bit) != 0;
            var etat = (boutons & bit) != 0;
            // Only edges produce events. A mask equal to the previous one sends just the move.
            if (etat && !ete)
                entree(Interne.Pointeur(_souris, Horodatage(), w, descendu, p, Modifs()));
            else if (!etat && ete)
                entree(Interne.Pointeur(_souris, Horodatage(), w, monte, p, Modifs()));
        }
        // Wheel bits fire once on their rising edge. A second notch needs the bit cleared in
        // between.
        if ((boutons & 8) != 0 && (avant & 8) == 0)
            entree(Interne.Molette(_souris, Horodatage(), w, p, new Vector(0, 1), Modifs()));
        if ((boutons & 16) != 0 && (avant & 16) == 0)
            entree(Interne.Molette(_souris, Horodatage(), w, p, new Vector(0, -1), Modifs()));
    }

    public void Touche(bool appuyee, uint keysym)
    {
        Dispatcher.UIThread.Post(() =>
        {
            if (AideEcran.BoiteSysteme) return;
            var f = _fenetre();
            if (f == null) return;
            var entree = Interne.Entree(f);
            var w = entree == null ? null : Interne.Racine(f);
            if (w == null) return;
            // The second argument lets the keysym translation depend on the platform.
            var (touche, texte) = Keysym.Traduire(keysym, OperatingSystem.IsWindows());
            var mod = touche switch
            {
                Key.LWin or Key.RWin => RawInputModifiers.Meta,
                Key.LeftShift or Key.RightShift => RawInputModifiers.Shift,
                Key.LeftCtrl or Key.RightCtrl => RawInputModifiers.Control,
                Key.LeftAlt or Key.RightAlt => RawInputModifiers.Alt,
                _ => RawInputModifiers.None,
            };
            // Modifier state changes on both press and release. If a release is never received,
            // the modifier stays set.
            if (mod != RawInputModifiers.None) _modifs = appuyee ? _modifs | mod : _modifs & ~mod;
            var clavier = Clavier();
            // A keysym with no key still gives text input but no key down or up.
            if (touche != Key.None)
                entree!(Interne.ToucheBrute(clavier, Horodatage(), w,
                    appuyee ? RawKeyEventType.KeyDown : RawKeyEventType.KeyUp, touche, _modifs));
            // Ctrl+C, Ctrl+X: le texte copié est renvoyé.
            if (appuyee && ((touche is Key.C or Key.X) && (_modifs & (RawInputModifiers.Control | RawInputModifiers.Meta)) != 0))
                _ = EnvoyerCopie(f);
            // Le texte seulement hors Ctrl: Ctrl+W injecterait sinon la lettre "w" dedans.
            if (appuyee && texte != null && (_modifs & (RawInputModifiers.Control | RawInputModifiers.Meta)) == 0)
                entree!(Interne.Texte(clavier, Horodatage(), w, texte));
        });
    }

    /// <summary>Texte copié dans Avalonia après Ctrl+C ou Ctrl+X.</summary>
    public event Action<string>? TexteCopie;

    // Le presse-papiers arrive un peu après la touche.
    private async Task EnvoyerCopie(TopLevel f)
    {
        // Gives the app time to write the clipboard after handling the key. If it is slower, the
        // previous clipboard content is sent.
        await Task.Delay(150);
        try
        {
            var clip = f.Clipboard;
            if (clip != null)
            {
                var texte = await clip.TryGetTextAsync();
                // Empty or missing text is not sent. Any clipboard error is swallowed so the
                // fire-and-forget task never faults.
                if (!string.IsNullOrEmpty(texte)) TexteCopie?.Invoke(texte);
            }
        }
        catch (Exception) { }
    }

    /// <summary>Le texte reçu est écrit dans le presse-papiers d'Avalonia.</summary>
    public void PressePapiers(string texte)
    {
        // Sous Windows, les fins de ligne passent en CRLF.
        Dispatcher.UIThread.Post(() =>
        {
            var clip = _fenetre()?.Clipboard;
            // Normalising to LF first keeps existing CRLF from becoming CR CR LF: "a\r\nb" stays
            // "a\r\nb".
            if (clip != null) _ = clip.SetTextAsync(OperatingSystem.IsWindows() ? texte.Replace("\r\n", "\n").Replace("\n", "\r\n") : texte);
        });
    }

    /// <summary>
    /// Les modificateurs portent aussi les boutons de la souris, ajoutés ici depuis leur état.
    /// </summary>
    private RawInputModifiers Modifs()
    {
        var m = _modifs;
        // Button bits come from _boutons, already updated by Pointeur, so a press event already
        // carries its own button.
        if ((_boutons & Bgauche) != 0) m |= RawInputModifiers.LeftMouseButton;
        if ((_boutons & Bdroit) != 0) m |= RawInputModifiers.RightMouseButton;
        if ((_boutons & Bmilieu) != 0) m |= RawInputModifiers.MiddleMouseButton;
        return m;
    }

    /// <summary>
    /// The middle bit is 2 and the right bit is 4. This differs from the order of the
    /// RawInputModifiers flags, hence the explicit mapping.
    /// </summary>
    private const byte Bgauche = 1, Bmilieu = 2, Bdroit = 4;

    private static readonly (byte bit, RawPointerEventType down, RawPointerEventType up)[] Boutons =
    {
        (Bgauche, RawPointerEventType.LeftButtonDown, RawPointerEventType.LeftButtonUp),
        (Bmilieu, RawPointerEventType.MiddleButtonDown, RawPointerEventType.MiddleButtonUp),
        (Bdroit, RawPointerEventType.RightButtonDown, RawPointerEventType.RightButtonUp),
    };

    /// <summary>
    /// Millisecond tick count since system start, the unit used for these raw event timestamps.
    /// </summary>
    private static ulong Horodatage() => (ulong)Environment.TickCount64;

    // Le clavier est partagé par tous les TopLevel.
    private static object? Clavier() => Interne.Clavier();

    /// <summary>
    /// Accès par réflexion aux internes d'Avalonia, qui changent d'une version à l'autre.
    /// </summary>
    private static class Interne
    {
        private static readonly Assembly Base = typeof(Pointer).Assembly;
        private const BindingFlags Tout = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;

        /// <summary>Une souris propre, avec son propre pointeur, pas celle du système.</summary>
        public static object Souris()
        {
            var type = Base.GetType("Avalonia.Input.MouseDevice", true)!;
            // Assumes exactly one constructor taking one argument. Otherwise Single throws and
            // construction fails.
            var ctor = type.GetConstructors(Tout).Single(c => c.GetParameters().Length == 1);
            return ctor.Invoke(new object[] { Injecte() });
        }

        /// <summary>
        /// Pointeur de la souris injectée, noté dans Fleches.Injectes pour que le suivi du vrai
        /// pointeur l'ignore.
        /// </summary>
        private static Pointer Injecte()
        {
            var p = new Pointer(Pointer.GetNextFreeId(), PointerType.Mouse, true);
            // Recorded before any event uses this pointer, so the real-pointer tracking never sees
            // it as a real pointer.
            Fleches.Injectes[p.Id] = 0;
            return p;
        }

        /// <summary>KeyboardDevice.Instance n'est pas public: réflexion.</summary>
        public static object Clavier()
            => Base.GetType("Avalonia.Input.KeyboardDevice", true)!
                   .GetProperty("Instance", Tout)!.GetValue(null)
               ?? throw new InvalidOperationException("KeyboardDevice.Instance absent");

        public static object? Racine(TopLevel f) => PInputRoot.GetValue(f);

        public static Action<object>? Entree(TopLevel f)
        {
            if (f.PlatformImpl is not { } platform) return null;
            // The class itself is searched before its interfaces, so an explicitly implemented
            // Input property is still found.
            var propriete = platform.GetType().GetInterfaces().Prepend(platform.GetType())
                .Select(t => t.GetProperty("Input", Tout))
                .FirstOrDefault(p => p != null);
            if (propriete?.GetValue(platform) is not Delegate d) return null;
            // DynamicInvoke wraps any exception thrown by the handler in a
            // TargetInvocationException.
            return args => d.DynamicInvoke(args);
        }

        /// <summary>
        /// Picks the first constructor whose arity and argument types fit. A null fits only a
        /// reference-type parameter.
        /// </summary>
        private static object Creer(Type t, params object?[] args)
            => t.GetConstructors(Tout).First(c =>
            {
                var ps = c.GetParameters();
                return ps.Length == args.Length &&
                       ps.Zip(args).All(x => x.Second == null ? !x.First.ParameterType.IsValueType
                                                              : x.First.ParameterType.IsInstanceOfType(x.Second));
            }).Invoke(args)!;

        public static object Pointeur(object souris, ulong quand, object racine,
            RawPointerEventType type, Point p, RawInputModifiers m)
            => Creer(TRawPointeur, souris, quand, racine, type, p, m);

        public static object Molette(object souris, ulong quand, object racine,
            Point p, Vector delta, RawInputModifiers m)
            => Creer(TRawMolette, souris, quand, racine, p, delta, m);

        public static object ToucheBrute(object clavier, ulong quand, object racine,
            RawKeyEventType type, Key touche, RawInputModifiers m)
            => Creer(TRawTouche, clavier, quand, racine, type, touche, m, PhysicalKey.None, null, KeyDeviceType.Keyboard);

        public static object Texte(object clavier, ulong quand, object racine, string texte)
            => Creer(TRawTexte, clavier, quand, racine, texte);

        private static readonly Type TRawPointeur = Base.GetType("Avalonia.Input.Raw.RawPointerEventArgs", true)!;
        private static readonly Type TRawMolette = Base.GetType("Avalonia.Input.Raw.RawMouseWheelEventArgs", true)!;
        private static readonly Type TRawTouche = Base.GetType("Avalonia.Input.Raw.RawKeyEventArgs", true)!;
        private static readonly Type TRawTexte = Base.GetType("Avalonia.Input.Raw.RawTextInputEventArgs", true)!;

        /// <summary>
        /// TopLevel.InputRoot n'est pas public; s'il manque, on échoue dès le chargement.
        /// </summary>
        private static readonly System.Reflection.PropertyInfo PInputRoot =
            typeof(TopLevel).GetProperty("InputRoot", Tout)
            ?? throw new MissingMemberException("TopLevel.InputRoot");
    }
}
