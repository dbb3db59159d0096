using System.Globalization;
using System.Text.RegularExpressions;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// Lecture des relevés de compte courant au format PDF, à partir du texte
/// extrait ligne à ligne.
///
/// Forme des lignes :
///
///     ES00 0000 0000 0000 0000 0000 01.06.2021 - 30.06.2021 15.168,50
///     SALDO ANTERIOR 30.339,88
///     21.06.2021 Nature de l'opération 15.171,38 15.168,50
///     21.06.2021 Oficina 1000 Ref.: 00000000000
///     Más datos: Referencia 00000000000
///
/// Le montant est affiché sans signe : c'est à l'écart entre le solde
/// précédent et le solde qui suit, et à lui seul, que le sens d'écriture se
/// lit. La ligne datée qui suit une opération en donne la date de valeur et
/// la référence ; « Más datos: » en donne les renseignements.
/// </summary>
public static partial class ReleveCaixaPdf
{
    /// <summary>
    /// Pattern for a Spanish-format amount such as "-15.168,50": dot thousands separators and
    /// exactly two decimals after the comma.
    /// </summary>
    private const string Nombre = @"-?\d{1,3}(?:\.\d{3})*,\d\d";

    public static bool Reconnait(IReadOnlyList<string> lignes) =>
        lignes.Any(l => ReEntete().IsMatch(l))
        && lignes.Any(l => l.StartsWith("SALDO ANTERIOR"));

    public static Norma43.Releve Lire(
        IReadOnlyList<string> lignes, IReadOnlyList<LecturePdfLocale.Rangee>? positions = null)
    {
        var entete = lignes.Select(l => ReEntete().Match(l))
            .FirstOrDefault(m => m.Success) ?? throw new FormatException(T.Ban_AucunCompte);
        // The "ES00" prefix is dropped, then the spaces, leaving 20 digits for the account number.
        var chiffres = entete.Groups["iban"].Value[4..].Replace(" ", "");
        // Gives "dddd dddd" followed by digits 11 to 20, so the 9th and 10th digits never reach
        // the account.
        var compte = $"{chiffres[..4]} {chiffres.Substring(4, 4)} {chiffres[10..]}";
        var du = Date(entete.Groups["du"].Value);
        var au = Date(entete.Groups["au"].Value);
        var solde = Montant(entete.Groups["solde"].Value);
        var anterieur = Montant((lignes.Select(l => ReAnterieur().Match(l))
            .FirstOrDefault(m => m.Success)
            ?? throw new FormatException(T.Ban_AucunCompte)).Groups[1].Value);
        List<MouvementBancaire> mouvements = [];
        MouvementBancaire? dernier = null;
        Dictionary<MouvementBancaire, string> valeurs = new(), donnees = new();

        for (var i = 0; i < lignes.Count; i++)
        {
            var ligne = lignes[i].Trim();
            var op = ReMouvement().Match(ligne);
            if (op.Success)
            {
                var montant = Montant(op.Groups["montant"].Value);
                var nouveauSolde = Montant(op.Groups["solde"].Value);
                // Le signe du montant n'est porté que par le solde.
                int sens = Math.Abs(anterieur + montant - nouveauSolde) < 0.005m ? 1
                    : Math.Abs(anterieur - montant - nouveauSolde) < 0.005m ? -1
                    : throw new FormatException(Langues.F(T.Ban_Illisible, i + 1,
                        Langues.F(T.Ban_PdfSolde, ligne)));
                dernier = new()
                {
                    Compte = compte,
                    Date = Date(op.Groups["date"].Value),
                    Montant = sens * montant,
                    Reference = op.Groups["nature"].Value.Trim(),
                };
                dernier.DateValeur = dernier.Date;
                mouvements.Add(dernier);
                // Positions line up with lignes by index; a shorter list leaves the later
                // movements without a page position.
                if (positions is not null && i < positions.Count)
                {
                    dernier.RelevePage = positions[i].Page;
                    dernier.ReleveHaut = (decimal)Math.Round(positions[i].Haut, 2);
                }
                // Balances are chained line to line, so a movement line the pattern misses makes
                // the next check fail.
                anterieur = nouveauSolde;
                continue;
            }
            // Lines before the first movement, or after a block ends, are not attached to any
            // movement.
            if (dernier is null)
            {
                continue;
            }

            var valeur = ReValeur().Match(ligne);
            if (valeur.Success)
            {
                dernier.DateValeur = Date(valeur.Groups["date"].Value);
                if (valeur.Groups["ref"].Success)
                {
                    // A later value-date line for the same movement replaces the earlier
                    // reference.
                    valeurs[dernier] = valeur.Groups["ref"].Value.Trim();
                }
            }
            else if (ligne.StartsWith("Más datos:"))
            {
                // Only the last "Más datos:" line of a movement is kept.
                donnees[dernier] = ligne["Más datos:".Length..].Trim();
            }
            else if (ligne.StartsWith('>') || ligne.StartsWith("Aviso"))
            {
                // Fin du bloc déplié en sous-lignes ou encart publicitaire.
                dernier = null;
            }
        }

        // The balance carried through every movement must land on the closing balance from the
        // header, or the whole statement is rejected.
        if (Math.Abs(anterieur - solde) >= 0.005m)
        {
            throw new FormatException(
                Langues.F(T.Ban_PdfSoldeFinal, Impression.Euro(anterieur), Impression.Euro(solde)));
        }
        foreach (var mouvement in mouvements)
        {
            var reference = valeurs.GetValueOrDefault(mouvement);
            var informations = donnees.GetValueOrDefault(mouvement);
            // La date d'opération, quand la banque la donne, passe en tête.
            var parties = informations?.StartsWith("Fecha de operaci") == true
                ? new[] { informations, reference ?? "" }
                : new[] { reference ?? "", informations ?? "" };
            mouvement.Libelle = string.Join(" ", parties.Where(t => t != ""));
        }
        Norma43.Terminer(mouvements, new Dictionary<string, int>());
        // Sans renseignement, le libellé reprend la nature de l'opération.
        foreach (var mouvement in mouvements.Where(m => m.Libelle == ""))
        {
            mouvement.Libelle = mouvement.Reference;
        }
        return new Norma43.Releve(compte, du, au, solde, mouvements);
    }

    /// <summary>
    /// "15.168,50" becomes 15168.50: dots are removed and the comma becomes the decimal point.
    /// </summary>
    private static decimal Montant(string texte) => decimal.Parse(
        texte.Replace(".", "").Replace(',', '.'),
        NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign,
        CultureInfo.InvariantCulture);

    /// <summary>
    /// Any text not in dd.MM.yyyy form gives null instead of throwing.
    /// </summary>
    private static DateTime? Date(string texte) => DateTime.TryParseExact(
        texte, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var jour)
            ? jour : null;

    [GeneratedRegex("^(?<iban>ES\\d\\d(?: \\d{4}){5}) (?<du>\\d\\d\\.\\d\\d\\.\\d{4}) - (?<au>\\d\\d\\.\\d\\d\\.\\d{4}) (?<solde>-?\\d{1,3}(?:\\.\\d{3})*,\\d\\d)$")]
    private static partial Regex ReEntete();

    [GeneratedRegex("^SALDO ANTERIOR (-?\\d{1,3}(?:\\.\\d{3})*,\\d\\d)$")]
    private static partial Regex ReAnterieur();

    [GeneratedRegex("^(?<date>\\d\\d\\.\\d\\d\\.\\d{4}) (?<nature>.+?) (?<montant>-?\\d{1,3}(?:\\.\\d{3})*,\\d\\d) (?<solde>-?\\d{1,3}(?:\\.\\d{3})*,\\d\\d)$")]
    private static partial Regex ReMouvement();

    [GeneratedRegex("^(?<date>\\d\\d\\.\\d\\d\\.\\d{4})(?: Oficina \\d+)?(?: Ref\\.: (?<ref>.*))?$")]
    private static partial Regex ReValeur();
}
