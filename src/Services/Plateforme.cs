using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Avalonia.Input;

namespace DalsaLix.Services;

public static partial class Plateforme
{
    // ── Ce qui dépend de l'OS ──────────────────────────────────

    // Touche principale des raccourcis : ⌘ sur Mac, Ctrl ailleurs
    public static KeyModifiers Cmd { get; } = OperatingSystem.IsMacOS() ? KeyModifiers.Meta : KeyModifiers.Control;

    // Le même, affiché à l'utilisateur dans les libellés
    public static string LibelleCmd { get; } = OperatingSystem.IsMacOS() ? "⌘" : "Ctrl+";

    // Nom court de la touche, pour les boutons de l'éditeur de tableau
    public static string NomCmd { get; } = OperatingSystem.IsMacOS() ? "⌘" : "Ctrl";

    // « {cmd}O » → « ⌘O » sur Mac, « Ctrl+O » ailleurs ; « {touche} » → « ⌘ » ou « Ctrl ».
    public static string AvecCmd(string texte)
        => texte.Replace("{cmd}", LibelleCmd).Replace("{touche}", NomCmd);

    // Un geste de raccourci écrit pour le Mac (« Meta+C », « Meta+Ctrl+P ») et ce qu'il
    // devient ailleurs : Meta+Ctrl+ tombe à Ctrl+Shift+, Meta+ à Ctrl+. Un geste avec Alt+
    // n'a pas d'équivalent : le raccourci n'est pas assigné (null).
    public static string? Geste(string geste)
    {
        // On macOS the gesture is already written for the Mac and is returned unchanged.
        if (OperatingSystem.IsMacOS())
            return geste;
        // Checked before the Meta replacements, so any gesture containing Alt+ comes back null
        // even if it also has Meta+.
        if (geste.Contains("Alt+"))
            return null;
        // Meta+Ctrl+ is tested first: replacing Meta+ alone would turn "Meta+Ctrl+P" into
        // "Ctrl+Ctrl+P" and drop the second modifier.
        return geste.Contains("Meta+Ctrl+")
            ? geste.Replace("Meta+Ctrl+", "Ctrl+Shift+")
            : geste.Replace("Meta+", "Ctrl+");
    }

    // Police du système
    public static string PoliceSysteme { get; } = OperatingSystem.IsWindows() ? "Segoe UI" : ".AppleSystemUIFont";

    // Le site DalsaLix, dans la langue de l'interface ; n'importe quelle langue non
    // couverte retombe sur le français.
    public static string SiteApp => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName switch
    {
        "es" => "https://erp.example/?lang=es",
        "en" => "https://erp.example/?lang=en",
        _ => "https://erp.example/",
    };

    // ── Dossiers ───────────────────────────────────────────────

    private static readonly string Profil = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

    // Le dossier est créé au premier accès.
    public static string DossierReglages { get; } = Creer(OperatingSystem.IsWindows()
        ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DalsaLix")
        : Path.Combine(Profil, "Library", "Application Support", "DalsaLix"));

    // Journaux d'erreur : le dossier que macOS sait ouvrir dans Console.
    public static string DossierJournaux { get; } = Creer(OperatingSystem.IsMacOS()
        ? Path.Combine(Profil, "Library", "Logs", "DalsaLix")
        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DalsaLix", "Logs"));

    /// <summary>
    /// True on every platform except Windows, Linux included.
    /// </summary>
    public static bool AvecPartageMac { get; } = !OperatingSystem.IsWindows();

    public static string DossierTelechargements { get; } = Path.Combine(Profil, "Downloads");

    /// <summary>
    /// Failure to create the folder is swallowed so that a read-only or refused location cannot
    /// break the static initialiser; the path is returned whether or not it exists.
    /// </summary>
    private static string Creer(string dossier)
    {
        try { Directory.CreateDirectory(dossier); }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException) { }
        return dossier;
    }

    // ── Ouvrir avec l'application du système ───────────────────

    public static void OuvrirFichier(string chemin) => Ouvrir(chemin);
    public static void OuvrirUrl(string url) => Ouvrir(url);

    /// <summary>
    /// On Windows the shell resolves the associated application; elsewhere the target is passed as
    /// a single argument to open or xdg-open, so spaces in the path need no quoting.
    /// </summary>
    private static void Ouvrir(string cible)
    {
        if (OperatingSystem.IsWindows())
            Process.Start(new ProcessStartInfo(cible) { UseShellExecute = true });
        else
            Process.Start(new ProcessStartInfo(OperatingSystem.IsMacOS() ? "open" : "xdg-open") { ArgumentList = { cible } });
    }

    // Ouvre l'explorateur / Finder avec le fichier sélectionné
    public static void MontrerDansDossier(string chemin)
    {
        // Windows and macOS select the file; elsewhere xdg-open opens the folder that holds it.
        if (OperatingSystem.IsWindows())
            Process.Start(new ProcessStartInfo("explorer.exe") { Arguments = $"/select,\"{chemin}\"" });
        else if (OperatingSystem.IsMacOS())
            Process.Start("open", ["-R", chemin]);
        else
            Ouvrir(Path.GetDirectoryName(Path.GetFullPath(chemin))!);
    }

    // ── Trousseau ──────────────────────────────────────────────
    // Les secrets sont soit dans le Trousseau de macOS, soit dans le gestionnaire
    // d'identifiants de Windows.

    // Le mot de passe, seulement s'il a été enregistré pour ce compte — un mot de passe
    // Gmail ne doit pas servir de sauvegarde à celui d'Outlook
    public static string? LireSecret(string service, string compte)
    {
        // The account name must match exactly; a secret stored for another account under the same
        // service yields null, as does a missing entry.
        var trouvé = LireCompte(service);
        return trouvé is { compte: var c, secret: { } secret } && c == compte ? secret : null;
    }

    public static (string compte, string secret)? LireCompte(string service)
        => OperatingSystem.IsWindows() ? Windows.Lire(service) : Mac.Lire(service);

    public static void EcrireSecret(string service, string compte, string valeur)
    {
        if (OperatingSystem.IsWindows())
            Windows.Ecrire(service, compte, valeur);
        else
            Mac.Ecrire(service, compte, valeur);
    }

    // Sur Mac, supprime tout ce qui est stocké sous ce service, pas seulement le premier
    // compte : après un changement de boîte mail, les deux mots de passe se retrouvent sous
    // le même service du trousseau, et un seul effacement en laisserait un.
    public static void EffacerSecret(string service, string? compte = null)
    {
        if (OperatingSystem.IsWindows())
            Windows.Effacer(service);
        else
            Mac.Effacer(service, compte);
    }

    private static partial class Mac
    {
        // L'outil `security` est appelé par son chemin absolu : il n'est pas résolu via le
        // PATH, qui est ici celui de l'app lancée depuis le Finder.
        private static (int code, string sortie) Security(params string[] args)
        {
            // Standard error is redirected but never read, so error text from security does not
            // reach the app's console.
            var info = new ProcessStartInfo("/usr/bin/security") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var a in args)
                info.ArgumentList.Add(a);
            using var p = Process.Start(info)!;
            // Output is read to the end before WaitForExit, so a full pipe cannot leave the child
            // blocked while the parent waits.
            var sortie = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return (p.ExitCode, sortie);
        }

        public static (string compte, string secret)? Lire(string service)
        {
            // With -w, security prints only the password on standard output; a non-zero exit code
            // means no entry for this service.
            var (code, secret) = Security("find-generic-password", "-s", service, "-w");
            if (code != 0)
                return null;
            // A second call without -w is needed to get the attributes text, from which the
            // account name is taken; if no acct line matches, the account is the empty string.
            var attributs = Security("find-generic-password", "-s", service).sortie;
            var compte = Compte().Match(attributs) is { Success: true } m ? m.Groups[1].Value : "";
            // security ends the password with a newline, which is not part of the secret.
            return (compte, secret.TrimEnd('\n'));
        }

        public static void Ecrire(string service, string compte, string valeur)
        {
            // -U updates an existing entry for the same account and service instead of failing on
            // a duplicate.
            if (Security("add-generic-password", "-U", "-a", compte, "-s", service, "-w", valeur).code != 0)
                throw new InvalidOperationException(T.Err_Trousseau);
        }

        public static void Effacer(string service, string? compte)
        {
            // Without an account every entry of the service is removed; with one, only that
            // account's entries.
            var filtre = compte is null ? Array.Empty<string>() : ["-a", compte];
            // Each call deletes one matching item; the loop repeats until security reports that
            // nothing is left.
            while (Security([.. new[] { "delete-generic-password", "-s", service }, .. filtre]).code == 0)
            {
            }
        }

        /// <summary>
        /// Captures the value in quotes from an attribute line of the form
        /// "acct"&lt;blob&gt;="name".
        /// </summary>
        [GeneratedRegex("\"acct\"<blob>=\"(.*)\"")]
        private static partial Regex Compte();
    }

    private static class Windows
    {
        /// <summary>
        /// Field order and types follow the Win32 CREDENTIAL structure, which CredRead and
        /// CredWrite read by position; reordering the fields would corrupt the marshalling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct Credential
        {
            public uint Flags;
            public uint Type;
            public string TargetName;
            public string? Comment;
            public long LastWritten;
            public uint CredentialBlobSize;
            public nint CredentialBlob;
            public uint Persist;
            public uint AttributeCount;
            public nint Attributes;
            public string? TargetAlias;
            public string? UserName;
        }

        private const uint Generic = 1;
        private const uint PersistLocalMachine = 2;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CredRead(string cible, uint type, uint drapeaux, out nint credential);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CredWrite(ref Credential credential, uint drapeaux);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CredDelete(string cible, uint type, uint drapeaux);

        [DllImport("advapi32.dll")]
        private static extern void CredFree(nint tampon);

        public static (string compte, string secret)? Lire(string service)
        {
            // On failure no buffer was allocated, so returning without CredFree is correct here.
            if (!CredRead(service, Generic, 0, out var ptr))
                return null;
            try
            {
                // The copied structure still points into the buffer returned by CredRead, so the
                // blob must be copied out before CredFree runs in finally.
                var cred = Marshal.PtrToStructure<Credential>(ptr);
                var octets = new byte[cred.CredentialBlobSize];
                Marshal.Copy(cred.CredentialBlob, octets, 0, octets.Length);
                // The blob is decoded as UTF-8 to match what Ecrire stores.
                return (cred.UserName ?? "", Encoding.UTF8.GetString(octets));
            }
            finally
            {
                CredFree(ptr);
            }
        }

        public static void Ecrire(string service, string compte, string valeur)
        {
            var octets = Encoding.UTF8.GetBytes(valeur);
            // At least one byte is allocated so that an empty secret still gives a valid pointer
            // for CredentialBlob.
            var tampon = Marshal.AllocHGlobal(Math.Max(octets.Length, 1));
            try
            {
                Marshal.Copy(octets, 0, tampon, octets.Length);
                var cred = new Credential
                {
                    Type = Generic,
                    TargetName = service,
                    UserName = compte,
                    CredentialBlobSize = (uint)octets.Length,
                    CredentialBlob = tampon,
                    Persist = PersistLocalMachine,
                };
                // The Win32 error code is taken right after the call, before any other native call
                // can overwrite it.
                if (!CredWrite(ref cred, 0))
                    throw new InvalidOperationException($"{T.Err_Trousseau} (Win32 {Marshal.GetLastWin32Error()})");
            }
            finally
            {
                Marshal.FreeHGlobal(tampon);
            }
        }

        /// <summary>
        /// The CredDelete result is ignored: deleting a missing entry is not an error.
        /// </summary>
        public static void Effacer(string service) => CredDelete(service, Generic, 0);
    }
}
