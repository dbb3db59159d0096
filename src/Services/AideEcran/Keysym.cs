using Avalonia.Input;

namespace DalsaLix.Services.AideEcran;

/// <summary>
/// Table Keysym X11 → touche Avalonia.
/// </summary>
public static class Keysym
{
    /// <summary>
    /// Touche Avalonia d'un keysym. <paramref name="windows"/> vaut vrai quand le
    /// visualiseur tourne sous Windows : Super et Meta y deviennent Ctrl. Le caractère
    /// imprimé du keysym est joint quand il existe.
    /// </summary>
    public static (Key Key, string? Texte) Traduire(uint keysym, bool windows = false)
    {
        // latin-1, §10 des directives X11.
        if (keysym is >= 0x20 and <= 0x7E or >= 0xA0 and <= 0xFF)
        {
            // Only Latin-1 keysyms reach here, and each one equals its own UTF-16 code unit, so
            // the cast keeps the printed character unchanged.
            var car = (char)keysym;
            // Upper and lower case letters map to the same key, since case is carried by the
            // joined text. Punctuation has no key of its own and yields Key.None with its text.
            return car switch
            {
                >= '0' and <= '9' => ((Key)((int)Key.D0 + car - '0'), car.ToString()),
                >= 'A' and <= 'Z' => ((Key)((int)Key.A + car - 'A'), car.ToString()),
                >= 'a' and <= 'z' => ((Key)((int)Key.A + car - 'a'), car.ToString()),
                ' ' => (Key.Space, " "),
                _ => (Key.None, car.ToString()),
            };
        }

        // Unicode direct.
        if (keysym is >= 0x01000100 and <= 0x0110FFFF)
            return (Key.None, char.ConvertFromUtf32((int)(keysym - 0x01000000)));

        // Touches de fonction, de F1 à F12.
        if (keysym is >= 0xFFBE and <= 0xFFC9)
            return ((Key)((int)Key.F1 + keysym - 0xFFBE), null);

        // Any keysym not listed returns Key.None with no text, so the caller gets nothing it can
        // act on.
        return keysym switch
        {
            0xFF08 => (Key.Back, null),
            0xFF09 => (Key.Tab, null),
            0xFF0D => (Key.Return, null),
            0xFF1B => (Key.Escape, null),
            0xFF50 => (Key.Home, null),
            0xFF51 => (Key.Left, null),
            0xFF52 => (Key.Up, null),
            0xFF53 => (Key.Right, null),
            0xFF54 => (Key.Down, null),
            0xFF55 => (Key.PageUp, null),
            0xFF56 => (Key.PageDown, null),
            0xFF57 => (Key.End, null),
            // Shift.
            0xFFE1 => (Key.LeftShift, null),
            0xFFE2 => (Key.RightShift, null),
            // Control.
            0xFFE3 => (Key.LeftCtrl, null),
            0xFFE4 => (Key.RightCtrl, null),
            // Meta et Super : Ctrl sous Windows, sinon touche Windows.
            0xFFE7 or 0xFFEB => (windows ? Key.LeftCtrl : Key.LWin, null),
            0xFFE8 or 0xFFEC => (windows ? Key.RightCtrl : Key.RWin, null),
            // Alt.
            0xFFE9 => (Key.LeftAlt, null),
            0xFFEA => (Key.RightAlt, null),
            0xFFFF => (Key.Delete, null),
            _ => (Key.None, null),
        };
    }
}
