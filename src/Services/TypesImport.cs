using System.Text.RegularExpressions;

namespace DalsaLix.Services;

/// <summary>
/// Les mots-clés que l'objet d'un mail d'import porte : le type d'import voulu (« [IMPOT] »…)
/// et la société destinataire (« [S12] »). L'envoi les écrit, l'import par mail les relit.
/// </summary>
public static partial class TypesImport
{
    private static readonly Dictionary<TypeImport, string> MotsCles = new()
    {
        [TypeImport.Impot] = "[IMPOT]",
        [TypeImport.CompteCourant] = "[COMPTE-COURANT]",
        [TypeImport.Releve] = "[RELEVE]",
        [TypeImport.Commande] = "[COMMANDE]",
    };

    /// <summary>Le mot-clé du type ; vide pour l'import automatique.</summary>
    public static string MotCle(TypeImport type) => MotsCles.GetValueOrDefault(type, "");

    /// <summary>Le mot-clé qui désigne la société.</summary>
    public static string MotCleSociete(int societeId) => $"[S{societeId}]";

    /// <summary>Le type d'import que l'objet demande ; automatique sans mot-clé.</summary>
    public static TypeImport DeLObjet(string? objet) =>
        MotsCles.FirstOrDefault(m => (objet ?? "").Contains(m.Value, StringComparison.OrdinalIgnoreCase)).Key;

    /// <summary>La société que l'objet désigne ; null sans mot-clé de société.</summary>
    public static int? SocieteDeLObjet(string? objet) =>
        ReSociete().Match(objet ?? "") is { Success: true } m && int.TryParse(m.Groups[1].Value, out var id) ? id : null;

    [GeneratedRegex(@"\[S(\d+)\]", RegexOptions.IgnoreCase)] private static partial Regex ReSociete();
}
