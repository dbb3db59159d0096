using System.Text.Json;
using System.Text.Json.Serialization;

namespace DalsaLix.Services;

/// <summary>
/// Ce qui concerne l&apos;interface du poste — thème, transparence, barre latérale — et NE FAIT
/// PAS partie de la synchronisation.
/// </summary>
/// <remarks>
/// Les réglages sont un fichier JSON du poste, lu et écrit avec <c>File</c>. Le thème est le
/// premier réglage qu&apos;un utilisateur ajuste ; il doit se comporter de la même façon sur
/// Windows et macOS.
/// </remarks>
public static class ReglagesShell
{
    /// <summary>Fichier par défaut — celui des réglages du poste.</summary>
    public static string FichierDuPoste { get; } = Path.Combine(
        OperatingSystem.IsMacOS() || OperatingSystem.IsWindows()
            ? Plateforme.DossierReglages
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "DalsaLix"),
        "shell.json");

    /// <summary>
    /// Là où on lit et où l&apos;on écrit. Par défaut <see cref="FichierDuPoste"/> ; distinct pour
    /// les tests, qui n&apos;ont rien à faire dans le vrai dossier de l&apos;utilisateur.
    /// </summary>
    public static string Fichier { get; set; } = FichierDuPoste;

    /// <summary>L&apos;<c>[JsonStringEnumConverter]</c> y est — pour qu&apos;un fichier à la main dise « Sombre » et non « 2 » ; un nom survit à la renumérotation de l&apos;enum.</summary>
    private static readonly JsonSerializerOptions Options = new()
    {
        Converters = { new JsonStringEnumConverter() },
    };

    /// <summary>
    /// Les réglages du poste. Un enregistrement immuable.
    /// </summary>
    public sealed record Valeurs(
        ThemeShell Theme = ThemeShell.Auto,
        bool ReduireTransparence = false,
        bool SidebarReduite = false,
        string[]? SectionsRepliees = null)
    {
        /// <summary>La section <paramref name="section"/> est-elle repliée dans la barre latérale ?</summary>
        public bool Repliee(string section) => SectionsRepliees?.Contains(section) == true;
    }

    /// <summary>
    /// Lit — un fichier absent ou illisible vaut la valeur par défaut : le poste démarre toujours.
    /// </summary>
    public static Valeurs Lire()
    {
        try
        {
            // A file naming an enum value that no longer exists counts as unreadable: the whole
            // file falls back to defaults, not just the theme.
            if (File.Exists(Fichier)
                && JsonSerializer.Deserialize<Valeurs>(File.ReadAllText(Fichier), Options) is { Theme: var t } v
                && Enum.IsDefined(t))
            {
                // A file that deserializes to null (the literal "null") fails the pattern and also
                // falls back to defaults.
                return v;
            }
        }
        catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException) { }
        // Missing, unreadable or malformed files all land here, so startup never depends on the
        // file.
        return new();
    }

    /// <summary>
    /// Lit, applique <paramref name="changement"/>, ÉCRIT.
    /// </summary>
    public static void Modifier(Func<Valeurs, Valeurs> changement) => Ecrire(changement(Lire()));

    /// <summary>
    /// Unlike Lire, write errors are not caught here; an I/O or access failure reaches the caller.
    /// </summary>
    public static void Ecrire(Valeurs v)
    {
        // GetDirectoryName is null only for a root or bare path; Fichier is expected to name a
        // file inside a folder.
        Directory.CreateDirectory(Path.GetDirectoryName(Fichier)!);
        File.WriteAllText(Fichier, JsonSerializer.Serialize(v, Options));
    }
}
