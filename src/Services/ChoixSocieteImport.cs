using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Layout;
using Avalonia.Media;

namespace DalsaLix.Services;

/// <summary>Une société candidate du choix d'import : identifiant, numéro fiscal et langue.</summary>
/// <param name="SocieteId">id de la société.</param>
/// <param name="Nif">numéro fiscal de la société, comparé au PDF sans tenir compte des séparateurs.</param>
/// <param name="Langue">langue de la société.</param>
public sealed record Candidate(int SocieteId, string Nif, string Langue);

/// <summary>
/// Picks the company of an imported PDF from a list of candidates; returns an id only when exactly
/// one candidate is left, together with the reason for the choice.
/// </summary>
public static class ChoixSocieteImport
{
    /// <summary>Longueur minimale d'un NIF pour qu'il serve à reconnaître une société.</summary>
    private const int LongueurMiniNif = 8;

    /// <summary>Choisit la société d'un PDF importé. Une seule candidate est retenue d'office ; sinon, la société
    /// se reconnaît à son NIF cité dans le PDF. Aucun NIF trouvé ou plusieurs : le choix reste ouvert.</summary>
    /// <param name="textesPdf">le contenu du PDF par bribes.</param>
    public static (int? Id, MotifChoix Motif) Choisir(IReadOnlyList<Candidate> candidates,
        IReadOnlyList<string> textesPdf)
    {
        if (candidates.Count == 0)
        {
            return (null, MotifChoix.Inconnu);
        }
        if (candidates.Count == 1)
        {
            return (candidates[0].SocieteId, MotifChoix.Unique);
        }
        // Tax numbers shorter than eight characters once normalised are ignored, so a short number
        // cannot match by chance inside unrelated digits.
        var nifs = candidates
            .Where(c => NifNormalise(c.Nif) is { Length: >= LongueurMiniNif })
            .Where(c => textesPdf.Any(t => Trouve(NifNormalise(c.Nif), t)))
            .Select(c => c.SocieteId).Distinct().ToList();
        // Two companies sharing one tax number collapse to one id through Distinct, but two
        // different ids both found in the text leave the choice open.
        if (nifs.Count == 1)
        {
            return (nifs[0], MotifChoix.ParNif);
        }
        return (null, MotifChoix.Ambigu);
    }

    /// <summary>Le NIF du PDF ressort contigu ou séparé par des espaces, points ou tirets, précédé ou non
    /// de ES.</summary>
    private static bool Trouve(string nif, string texte) => System.Text.RegularExpressions.Regex.IsMatch(
        texte.ToUpperInvariant(),
        "(?<![A-Z0-9])(?:ES[ .\\-]*)?" + string.Join("[ .\\-]*",
            nif.Select(c => System.Text.RegularExpressions.Regex.Escape(c.ToString()))) + "(?![A-Z0-9])");

    /// <summary>
    /// Keeps letters and digits only, in upper case; "es-b12.345.678" becomes "ESB12345678", then
    /// loses the prefix to give "B12345678".
    /// </summary>
    public static string? NifNormalise(string? nif)
    {
        var normalise = new string((nif ?? "").Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
        // The prefix is dropped only when more than nine characters remain, so a nine-character
        // number that itself begins with ES is kept whole.
        return normalise.StartsWith("ES") && normalise.Length > 9 ? normalise[2..] : normalise;
    }
}
