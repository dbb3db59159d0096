/*
 * Turns a cash forecast table into printable sheet content in a chosen language. It adds a summary
 * of edition date, opening balance and lowest point. An optional line lists the printed scenarios.
 * One table section carries a label column plus one column per period, with total rows flagged.
 */
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>Fiche PDF du tableau de prévision de trésorerie.</summary>
public static class TresoreriePdf
{
    public static ContenuFiche De(Tresorerie.Tableau t, IReadOnlyList<string> scenarios, string? langue = null)
    {
        // Falls back to the current language when none is given.
        langue ??= Langues.Courante;
        static string TexteLangue(string nom, string l) => Langues.Texte(nom, l);
        var es = Langues.SansEspaceFine(Langues.Culture(langue));
        // Summary amounts use two decimals, while table cells use none.
        string Montant(decimal m) => m.ToString("N2", es) + " €";
        string[] totaux = ["Tre_SoldeDebut", "Tre_TotalRecettes", "Tre_TotalDepenses", "Tre_SoldeFin", "Tre_SoldeFinSansSimulation"];
        string Periode(Tresorerie.Periode p) => p.Du.ToString("MMM yyyy", es);
        var societe = Donnees.Societe;
        // Column 0 holds the label, so numeric columns are numbered 1 to the period count.
        var colonnesChiffrees = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Range(1, t.Periodes.Count));
        // Positions of total rows, passed to the table section.
        var lignesTotaux = t.Lignes.Select((l, i) => (l, i)).Where(x => x.l.EstTotal).Select(x => x.i).ToList();
        var resume = new List<string>
        {
            TexteLangue("Con_EditeLe", langue) + " " + Impression.Date(DateTime.Today),
            t.DateSolde is { } dateSolde
                ? Langues.F(TexteLangue("Tre_SoldeAu", langue), Impression.Date(dateSolde), Montant(t.SoldeDepart))
                : TexteLangue("Tre_AucunReleve", langue),
            Langues.F(TexteLangue("Tre_PointBas", langue), Montant(t.PointBas), Periode(t.PeriodePointBas))
        };
        var sections = new List<SectionPdf>();
        // The scenario line is added only when at least one scenario is printed.
        if (scenarios.Count > 0)
            sections.Add(new SectionPdf("", [], [], [], [], [],
                [Langues.F(TexteLangue("Tre_ScenariosImprimes", langue), string.Join(", ", scenarios))]));
        // Scenario rows get the simulation label. Category rows use the key "Tre_R" plus the
        // category name. Total rows are recognised by comparing their name to each total key's
        // resource text in the current UI culture, then translated into the requested language.
        string Libelle(Tresorerie.LigneTresorerie l, string lg)
            => l.Scenario is not { } s ? TexteLangue(l.Rubrique is { } r ? "Tre_R" + r
                : totaux.First(k => T.ResourceManager.GetString(k) == l.Nom), lg)
                : Langues.F(TexteLangue("Tre_Simulation", lg), s);
        string[] Ligne(Tresorerie.LigneTresorerie l)
            => [Libelle(l, langue), .. l.Montants.Select(m => m == 0 && !l.EstTotal ? "" : m.ToString("N0", es))];
        // The label column is 3.2 times as wide as each period column.
        sections.Add(new SectionPdf("", ["€", .. t.Periodes.Select(Periode)], [3.2f, ..colonnesChiffrees.Select(_ => 1f)], colonnesChiffrees,
            t.Lignes.Select(Ligne).ToArray(), [], [], null, lignesTotaux));
        return new ContenuFiche(TexteLangue("Tre_TitrePdf", langue), resume, societe.Nom,
            Impression.LignesCoordonnees(societe, langue), "", "", [], sections, societe.Logo,
            TexteLangue("Imp_Page", langue), "—", Paysage: true);
    }
}
