/*
 * Builds the PDF content for one employee, in the employee's own language. It picks that
 * employee's payslips and payments from the shared data, newest first. Amounts are formatted with
 * the language's culture. It assembles four sections in a fixed order: leave, payslips, payments
 * and notes. These go to CongesPdf.Contenu along with a title and a header frame, and the Section
 * helper turns plain rows into SectionPdf values.
 */
using DalsaLix.Models;

namespace DalsaLix.Services;

public static class SalariePdf
{
    /// <summary>
    /// A null aujourdhui is passed through unchanged to the leave section.
    /// </summary>
    public static ContenuFiche De(Salarie s, int anneeConges, DateTime? aujourdhui = null)
    {
        var langue = s.Langue;
        var culture = Langues.SansEspaceFine(Langues.Culture(langue));
        // "N2" always gives two decimals with group separators, so 1234.5 prints as 1234.50 with
        // that culture's separators, followed by " €".
        string Argent(decimal m) => m.ToString("N2", culture) + " €";

        // Sorting by descending period puts the most recent payslip on the first table row.
        var bulletins = Donnees.Bulletins.Where(b => b.SalarieId == s.Id)
            .OrderByDescending(b => b.Periode).ToList();
        var paiements = Donnees.Reglements.Where(r => r.SalarieId == s.Id)
            .OrderByDescending(r => r.Date).ToList();

        // In the payslip table, the eight widths match the eight headers, and columns 1 to 7 are
        // marked as numeric, which is every column but the period label. Its remaining-to-pay
        // total sums Reste and is left out when there are no payslips. In the payments table only
        // column 4, the amount, is numeric. Blank notes are replaced by a "no notes" text.
        var sections = new[]
        {
            CongesPdf.Section(s, anneeConges, langue, Langues.F(Langues.Texte("Con_Section", langue), anneeConges), aujourdhui),
            // Un salarié payé à la fiche (chantier) n'a pas de bulletin de paie : tableau sans ligne ni total.
            Section(Langues.Texte("Imp_BulletinsSalaire", langue),
                [Langues.Texte("Rapp_Periode", langue), Langues.Texte("Bul_Brut", langue),
                 Langues.Texte("Tab_Cotisations", langue), Langues.Texte("Tab_Irpf", langue),
                 Langues.Texte("Rapp_NetAPayer", langue), Langues.Texte("Tab_Charges", langue),
                 Langues.Texte("Code_BulPaye", langue), Langues.Texte("Bul_Reste", langue)],
                [1.1f, 1.1f, 1.3f, 0.8f, 1f, 1.1f, 1.1f, 1.1f], [1, 2, 3, 4, 5, 6, 7],
                bulletins.Select(b => new[]
                {
                    b.LibellePeriode, Argent(b.Brut), Argent(b.CotisationsSalariales),
                    Argent(b.RetenueIrpf), Argent(b.NetAPayer), Argent(b.CotisationsPatronales),
                    Argent(b.Regle), Argent(b.Reste)
                }),
                bulletins.Count == 0 ? [] :
                [
                    (Langues.Texte("Chantier_ResteAPayer", langue), Argent(bulletins.Sum(b => b.Reste)), true)
                ]),
            Section(Langues.Texte("PaiePerso_Paiements", langue),
                [Langues.Texte("Commun_Date", langue), Langues.Texte("Bul_Onglet", langue),
                 Langues.Texte("Commun_Mode", langue), Langues.Texte("Commun_Reference", langue),
                 Langues.Texte("Commun_Montant", langue)],
                [1f, 1.4f, 1.2f, 2f, 1f], [4],
                paiements.Select(r => new[]
                {
                    Impression.Date(r.Date), r.NumeroFacture, Langues.Affichage(r.Mode, langue),
                    r.Reference, Argent(r.Montant)
                })),
            new SectionPdf(Langues.Texte("Commun_Notes", langue), [], [], [], [], [],
                !string.IsNullOrWhiteSpace(s.Notes) ? [s.Notes.Trim()] : [Langues.Texte("Pdf_SansNotes", langue)])
        };

        return CongesPdf.Contenu(s, Langues.Texte("Sal_TitrePdf", langue),
            CongesPdf.Cadre(s, langue, true), sections, langue);
    }

    /// <summary>
    /// Rows are copied into an array, a null totals list becomes empty, and the last SectionPdf
    /// argument is always empty here.
    /// </summary>
    internal static SectionPdf Section(string titre, string[] entetes, float[] largeurs,
        int[] nombres, IEnumerable<string[]> lignes,
        IReadOnlyList<(string, string, bool)>? totaux = null) =>
        new(titre, entetes, largeurs, nombres, [..lignes], totaux ?? [], []);
}
