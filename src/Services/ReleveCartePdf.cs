using System.Globalization;
using System.Text.RegularExpressions;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// Lecture des relevés mensuels de carte « Tarjeta de empresa » au format
/// PDF, rangée par rangée. Chaque opération donne sa date, son libellé, une
/// éventuelle devise et son montant, suivi de « - » pour un crédit.
///
///     18.09.2021 LIBELLÉ DE L'ACHAT 45,99-
///     pago personalizado del día 30.10.2021
///     Cargo en cuenta: 30.10.2021
///
/// Le cumul de chaque carte (« Total Tarjeta ») et le cumul général
/// (« Total ») servent de contrôle.
/// </summary>
public static partial class ReleveCartePdf
{
    public static bool Reconnait(IReadOnlyList<string> lignes)
        => lignes.Any(l => l.StartsWith("Tarjeta de empresa"))
            && lignes.Any(l => ReCarte().IsMatch(l));

    public static ReleveCarte.Lecture Lire(
        List<LecturePdfLocale.Rangee> rangees)
    {
        // The closing summary row has three cells: two amounts and then a date. That date is the
        // default value date for every operation.
        var fin = rangees
            .Select(r => r.Cellules)
            .FirstOrDefault(c => c.Count == 3
                && ReMontant().IsMatch(c[0].Texte)
                && ReMontant().IsMatch(c[1].Texte)
                && Date(c[2].Texte) is not null);
        var dateValeurDefaut = fin is null ? (DateTime?)null : Date(fin[2].Texte);
        List<MouvementBancaire> mouvements = [];
        int avances = 0;
        decimal totalMois = 0, total = 0;
        string? carte = null;
        MouvementBancaire? dernier = null;
        decimal rendu = 0;
        // Deux achats identiques le même jour gardent des clés distinctes.
        Dictionary<string, int> compteurs = [];

        foreach (var rangee in rangees)
        {
            var cellules = rangee.Cellules;
            // Rows that are folded into sub-lines start with '>' and must match like ordinary
            // rows.
            var ligne = rangee.Texte.TrimStart('>', ' ');
            var en_tete = ReCarte().Match(ligne);
            if (en_tete.Success)
            {
                // Une carte peut figurer en plusieurs pages : ne recompter
                // pas son total quand le relevé se poursuit sur la suivante.
                if (en_tete.Groups[1].Value != carte)
                {
                    dernier = null;
                    totalMois = 0;
                    carte = en_tete.Groups[1].Value;
                }
                continue;
            }
            if (carte is null)
            {
                continue;
            }

            var somme = ReTotal().Match(ligne);
            if (somme.Success)
            {
                var montant = Montant(somme.Groups[2].Value);
                // Totals are compared exactly, because every amount has two decimals and so
                // rounding never enters.
                if (somme.Groups[1].Value == "Total Tarjeta" && montant != totalMois)
                {
                    throw new FormatException(Langues.F(T.Ban_PdfTotalCarte,
                        carte, Impression.Euro(totalMois), Impression.Euro(montant)));
                }
                // The overall total is never reset between cards, so it must equal the sum over
                // all cards.
                if (somme.Groups[1].Value == "Total" && montant != total)
                {
                    throw new FormatException(Langues.F(T.Ban_PdfTotalCarte,
                        "", Impression.Euro(total), Impression.Euro(montant)));
                }
                dernier = null;
                continue;
            }

            // « pago personalizado del día » : date de valeur de l'opération
            // qui précède.
            var avance = ReValeur().Match(ligne);
            // Without a preceding operation the line is not consumed and goes on to be tested as
            // an operation.
            if (avance.Success && dernier is not null)
            {
                dernier.DateValeur = Date(avance.Groups[1].Value);
                continue;
            }
            var cargo = ReCargo().Match(ligne);
            if (cargo.Success && dernier is not null)
            {
                dernier.DateValeur = Date(cargo.Groups[1].Value);
                // Débitée en compte, l'opération qui précède ne compte plus
                // dans les totaux du relevé.
                totalMois -= rendu;
                total -= rendu;
                dernier = null;
                continue;
            }

            // Une opération : date en première cellule, libellé en deuxième,
            // devise éventuelle ensuite et montant en dernière.
            if (cellules.Count < 2)
            {
                continue;
            }
            var dateOperation = Date(cellules[0].Texte);
            if (dateOperation is null || !ReMontant().IsMatch(cellules[^1].Texte))
            {
                continue;
            }
            decimal montantOp = Montant(cellules[^1].Texte);
            totalMois += montantOp;
            total += montantOp;
            // A row with only a date and an amount has no label and is taken as a purchase refund.
            string libelle = cellules.Count >= 3 ? Nettoyer(cellules[1].Texte) : "Devolución compra";
            if (libelle.StartsWith("AVANCE DE PAGO", StringComparison.OrdinalIgnoreCase))
            {
                // Une avance de paiement compte dans les totaux mais n'est
                // pas reprise comme opération.
                avances++;
                dernier = null;
                continue;
            }
            // Cells between the label and the amount, such as a foreign currency, go in
            // parentheses in the label.
            string devise = string.Join(" ", cellules.Skip(2).SkipLast(1).Select(x => Nettoyer(x.Texte)));
            // A debit on the card becomes a negative movement. "45,99-" is a credit and gives
            // +45.99.
            decimal montantSigne = -montantOp;
            // For example "CB|1234|20210918|-45.99"; the counter then appends "|1", "|2" and so on
            // for identical purchases.
            string cle = $"CB|{carte}|{dateOperation.Value:yyyyMMdd}|{montantSigne.ToString(CultureInfo.InvariantCulture)}";
            compteurs[cle] = compteurs.GetValueOrDefault(cle) + 1;
            dernier = new MouvementBancaire
            {
                Compte = "Carte bancaire",
                Date = dateOperation,
                DateValeur = dateValeurDefaut,
                Montant = montantSigne,
                Libelle = libelle + (devise == "" ? "" : $" ({devise})") + $" ••{carte}",
                Reference = "",
                Cle = $"{cle}|{compteurs[cle]}",
            };
            rendu = montantOp;
            mouvements.Add(dernier);
            // Page 0 means the row carries no position.
            if (rangee.Page > 0)
            {
                dernier.RelevePage = rangee.Page;
                dernier.ReleveHaut = (decimal)Math.Round(rangee.Haut, 2);
            }
        }
        // Rien d'exploitable est une anomalie, sauf si toutes les
        // opérations du relevé étaient des avances de paiement.
        if (mouvements.Count == 0 && avances == 0)
        {
            throw new FormatException(T.Ban_AucunCompte);
        }
        return new ReleveCarte.Lecture(mouvements, avances);
    }

    /// <summary>
    /// The minus sign is trailing: "1.234,56-" gives -1234.56.
    /// </summary>
    private static decimal Montant(string texte)
    {
        var t = texte.Trim();
        bool negatif = t.EndsWith('-');
        var abs = decimal.Parse(t.TrimEnd('-').Replace(".", "").Replace(',', '.'),
            NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
        return negatif ? -abs : abs;
    }

    private static DateTime? Date(string texte)
        => DateTime.TryParseExact(texte.Trim(), "dd.MM.yyyy",
            CultureInfo.InvariantCulture, DateTimeStyles.None, out var jour) ? jour : null;

    // L'extraction du PDF rend la barre oblique par « Ñ ».
    internal static string Nettoyer(string t) => t.Trim().Replace('Ñ', '/');

    [GeneratedRegex(@"OPERACIONES DE LA TARJETA N[ÚU]MERO \d{4} \d\d\*\* \*{4} (\d{4})")]
    private static partial Regex ReCarte();

    [GeneratedRegex(@"^(Total Tarjeta|Total) (-?\d{1,3}(?:\.\d{3})*,\d\d-?)$")]
    private static partial Regex ReTotal();

    [GeneratedRegex(@"pago personalizado del d[íi]a (\d\d\.\d\d\.\d{4})")]
    private static partial Regex ReValeur();

    [GeneratedRegex(@"^Cargo en cuenta: (\d\d\.\d\d\.\d{4})")]
    private static partial Regex ReCargo();

    [GeneratedRegex(@"^\d{1,3}(?:\.\d{3})*,\d\d-?$")]
    private static partial Regex ReMontant();
}
