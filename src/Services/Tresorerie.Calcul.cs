using System;
using System.Collections.Generic;
using System.Linq;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// Prévision de trésorerie : projection des encaissements et décaissements
/// attendus sur horizon glissant.
/// </summary>
public static partial class Tresorerie
{
    #region Charges salariales (salaires nets + cotisations patronales)

    /// <summary>
    /// Salaires nets de l'horizon. D'abord le reste à verser des bulletins
    /// déjà saisis. Ensuite, pour chaque mois et chaque salarié présent :
    /// le dernier bulletin mensuel antérieur est reconduit si le mois n'en a
    /// pas encore. En juin, en décembre et au mois du départ, un paga extra
    /// non saisi est prévu. On reprend celui de l'an passé s'il reste à 100 €
    /// près de l'estimation au prorata de présence, sinon l'estimation. Au
    /// départ, le paga extra tombe le jour de la sortie.
    /// </summary>
    private static List<MouvementPrevu> Salaires(
        Sources s, DateTime depart, DateTime fin, out List<BulletinSalaire> prevus)
    {
        var mouvements = new List<MouvementPrevu>();
        // Only payslips from the starting month on. Earlier ones are assumed settled outside the
        // horizon.
        foreach (var b in s.Bulletins.Where(b => b.Periode is { } p
            && p.Date >= FacturesSociales.Mois(depart)))
        {
            var verse = s.Reglements.Where(r => r.BulletinId == b.Id)
                .Sum(r => r.MontantSalaire);
            var reste = b.NetAPayer - verse;
            // A difference under one cent counts as paid, so rounding leftovers create no
            // movement.
            if (reste > 0.01m)
            {
                mouvements.Add(new MouvementPrevu(
                    FacturesSociales.FinSs(b.Periode!.Value), Rubrique.Salaires,
                    Joindre([T.Tre_Salaire, b.LibellePeriode]),
                    s.Salaries.FirstOrDefault(x => x.Id == b.SalarieId)?.ToString() ?? "",
                    -reste, "", b, null, null,
                    s.Reglements.Where(r => r.BulletinId == b.Id)
                        .Sum(r => r.MontantSalaire)));
            }
        }
        prevus = [];
        for (var m = FacturesSociales.Mois(depart); m <= fin; m = m.AddMonths(1))
        {
            // Presence test: joined on or before month end and left on or after the first of the
            // month. Missing dates count as always present.
            foreach (var sal in s.Salaries.Where(x => (x.DateEntree ?? DateTime.MinValue) <= FacturesSociales.FinSs(m)
                && (x.DateSortie ?? DateTime.MaxValue) >= m))
            {
                var reelsDuMois = new List<BulletinSalaire>();
                // Repeats the last earlier monthly payslip only when the month has none yet.
                // Otherwise the month would be counted twice.
                if (!s.Bulletins.Any(b => EstBulletin(b, sal.Id, m, false)))
                {
                    var dernier = s.Bulletins
                        .Where(b => b.SalarieId == sal.Id && !b.PagaExtra
                            && b.Periode < m)
                        .MaxBy(b => b.Periode);
                    if (dernier != null) reelsDuMois.Add(dernier);
                }
                var sorti = sal.DateSortie is { } d && FacturesSociales.Mois(d) == m;
                if ((m.Month is 6 or 12 || sorti)
                    && !s.Bulletins.Any(b => EstBulletin(b, sal.Id, m, true)))
                {
                    var semestre = ExtraEstime(sal, new DateTime(m.Year, m.Month <= 6 ? 6 : 12, 1), s.Bulletins);
                    // A leaver's extra is always the prorated estimate, never last year's amount,
                    // since presence is partial.
                    var ancien = sorti ? null
                        : s.Bulletins.FirstOrDefault(b => EstBulletin(b, sal.Id, m.AddYears(-1), true));
                    // Last year's extra wins only while it stays within 100 of the prorated
                    // estimate, or when there is no estimate. Example: 1,480 against an estimate
                    // of 1,550 keeps 1,480. 1,300 would switch to 1,550.
                    var extra = ancien != null && (semestre is null
                        || Math.Abs(ancien.NetAPayer - semestre.NetAPayer) <= EcartExtraMax)
                        ? ancien : semestre;
                    if (extra != null) reelsDuMois.Add(extra);
                }
                foreach (var r in reelsDuMois)
                {
                    prevus.Add(new BulletinSalaire
                    {
                        SalarieId = sal.Id, Periode = m, PagaExtra = r.PagaExtra,
                        NetAPayer = r.NetAPayer, CotisationsSalariales = r.CotisationsSalariales,
                        CotisationsPatronales = r.CotisationsPatronales, RetenueIrpf = r.RetenueIrpf
                    });
                    mouvements.Add(new MouvementPrevu(
                        r.PagaExtra && sorti ? sal.DateSortie!.Value.Date : FacturesSociales.FinSs(m), Rubrique.Salaires,
                        Joindre([T.Tre_Salaire, prevus[^1].LibellePeriode]), sal.ToString(),
                        -r.NetAPayer, T.Tre_Prevue, sal));
                }
            }
        }
        return mouvements;
    }

    /// <summary>
    /// Fraction d'un semestre réellement passée dans l'entreprise : présence
    /// bornée par l'intervalle des six mois, jours inclus des deux côtés. Vaut
    /// 1 pour un salarié en place, moins pour une embauche ou un départ en
    /// cours de semestre.
    /// </summary>
    private static decimal PartDuSemestre(Salarie sal, DateTime mois)
    {
        static DateTime Max(DateTime x, DateTime y) => x > y ? x : y;
        static DateTime Min(DateTime x, DateTime y) => x < y ? x : y;
        var fin = FacturesSociales.FinSs(mois);
        var debut = FacturesSociales.Mois(mois).AddMonths(-5);
        var entree = Max(debut, sal.DateEntree?.Date ?? debut);
        var sortie = Min(fin, sal.DateSortie?.Date ?? fin);
        // Fraction over inclusive day counts. Example: joined on the 1st of the last month of a
        // 30-day-month semester, 30 days of 183, about 0.164. A leaver gone before the window
        // gives sortie < entree and so 0.
        return sortie < entree ? 0m
            : (decimal)((sortie - entree).TotalDays + 1) / (decimal)((fin - debut).TotalDays + 1);
    }

    /// <summary>
    /// Paga extra estimé pour un semestre. Le modèle est le dernier paga extra
    /// de l'historique, ou à défaut le dernier bulletin mensuel. Il est mis à
    /// l'échelle de la présence effective dans le semestre.
    /// </summary>
    private static BulletinSalaire? ExtraEstime(Salarie sal, DateTime mois, List<BulletinSalaire> bulletins)
    {
        var part = PartDuSemestre(sal, mois);
        var historique = bulletins.Where(b =>
            b.SalarieId == sal.Id
            && b.Periode is { } p && p >= mois.AddYears(-1)).ToList();
        // The model extra is rescaled by its own presence share. An extra paid for a half semester
        // is doubled before applying the current share. A model share of 0 would divide by zero,
        // so that case falls back to the last monthly payslip with share 1.
        var (modele, partModele) = historique.Where(b => b.PagaExtra).MaxBy(b => b.Periode)
                     is { } dernier && PartDuSemestre(sal, dernier.Periode!.Value) is var pp and > 0
            ? (dernier, pp)
            : (historique.Where(b => !b.PagaExtra).MaxBy(b => b.Periode), 1m);
        // No model or no presence in the semester yields no estimate. The caller then keeps last
        // year's extra, if any.
        if (modele is null || part <= 0) return null;
        decimal Scale(decimal m) => Math.Round(m * part / partModele, 2);
        return new BulletinSalaire
        {
            SalarieId = sal.Id, Periode = mois, PagaExtra = true,
            NetAPayer = Scale(modele.NetAPayer), CotisationsSalariales = Scale(modele.CotisationsSalariales),
            CotisationsPatronales = Scale(modele.CotisationsPatronales), RetenueIrpf = Scale(modele.RetenueIrpf)
        };
    }
    #endregion

    /// <summary>Nom complet d'une rubrique, dans la langue courante.</summary>
    public static string Nom(Rubrique r) => r switch
    {
        Rubrique.FacturesClients => T.Tre_RFacturesClients,
        Rubrique.DevisAcceptes => T.Tre_RDevisAcceptes,
        Rubrique.DevisEnCours => T.Tre_RDevisEnCours,
        Rubrique.FacturesFournisseurs => T.Tre_RFacturesFournisseurs,
        Rubrique.CommandesEnCours => T.Tre_RCommandesEnCours,
        Rubrique.AchatsChantiers => T.Tre_RAchatsChantiers,
        Rubrique.ChargesRecurrentes => T.Tre_RChargesRecurrentes,
        Rubrique.Salaires => T.Tre_RSalaires,
        Rubrique.SecuriteSociale => T.Tre_RSecuriteSociale,
        Rubrique.Impots => T.Tre_RImpots,
        Rubrique.Hypotheses => T.Tre_RHypotheses,
        _ => T.Tre_RIrpf
    };

    /// <summary>
    /// Colonnes de l'horizon : treize semaines calées sur le lundi
    /// (lundi-dimanche) puis les mois suivants.
    /// </summary>
    public static List<Periode> Periodes(DateTime depart, bool mensuel = false)
    {
        // Steps back to the Monday of the starting week. The +6 mod 7 maps Sunday to 6 days back
        // instead of forward.
        var lundi = depart.Date.AddDays(-(((int)depart.DayOfWeek + 6) % 7));
        var periodes = mensuel ? []
            : Enumerable.Range(0, 13).Select(i =>
                new Periode(lundi.AddDays(7 * i), lundi.AddDays(7 * i + 6),
                    $"{T.Tre_Semaine}{i + 1} {lundi.AddDays(7 * i):dd/MM}")).ToList();
        // The horizon always runs up to the month twelve months after the start, whatever the
        // weekly part covers.
        var fin = FacturesSociales.Mois(depart.AddMonths(12));
        // Monthly columns begin the day after week 13 ends, which may be mid-month. So the first
        // month column can be partial. The loop then snaps to the first of each month.
        for (var m = mensuel ? FacturesSociales.Mois(depart) : periodes[^1].Au.AddDays(1); m <= fin;
             m = FacturesSociales.Mois(m).AddMonths(1))
            periodes.Add(new Periode(m, FacturesSociales.FinSs(m),
                m.ToString("MMM yyyy", System.Globalization.CultureInfo.CurrentUICulture)));
        return periodes;
    }

    /// <summary>
    /// Calcule le tableau de trésorerie.
    /// <paramref name="scenarios"/> optionnels : sans scénario, la situation
    /// brute ; avec, les mouvements passent par <see cref="Simulation"/> et
    /// le solde final sans simulation est ajouté en dernière ligne.
    /// </summary>
    public static Tableau Calculer(Sources s, DateTime aujourdhui,
        IReadOnlyList<Scenario>? scenarios = null, bool mensuel = false)
    {
        // Départ : le jour du dernier solde saisi (la veille s'il est ouvert),
        // à défaut aujourd'hui.
        var (solde, dateSolde, ouvert) = Depart(s.Soldes);
        // An open balance is taken as the position of the previous evening, so the start moves
        // back one day.
        var depart = dateSolde is { } dsol
            ? (ouvert ? dsol.AddDays(-1) : dsol)
            : aujourdhui.Date;
        var periodes = Periodes(depart, mensuel);
        var fin = periodes[^1].Au;
        var mouvements = Recettes(s, depart, fin).Concat(DepensesPrevues(s, depart, fin))
            .OrderBy(m => m.Date).ToList();

        var simule = (scenarios?.Count ?? 0) > 0;
        // Scenarios change only the displayed lines. The raw movements are kept to compute the
        // unsimulated closing balance.
        var lignes = simule ? Simulation.Appliquer(mouvements, scenarios!, s, depart, fin)
            : mouvements;
        var recettes = Somme(lignes, EstRecette);
        var depenses = Somme(lignes, m => !EstRecette(m));
        var (soldesDebut, soldesFin) = SoldeParJour(recettes, depenses);
        var soldeSansSimulation = simule
            ? SoldeParJour(Somme(mouvements, EstRecette), Somme(mouvements, m => !EstRecette(m))).Fin
            : soldesFin;

        // Index of the first column holding the lowest closing balance, with and without
        // simulation.
        var (indexPointBas, indexPointBasReel) = (Array.IndexOf(soldesFin, soldesFin.Min()),
            Array.IndexOf(soldeSansSimulation, soldeSansSimulation.Min()));

        var lignesTrésorerie = new List<LigneTresorerie>
        {
            new(T.Tre_SoldeDebut, null, soldesDebut, true),
        };
        lignesTrésorerie.AddRange(Rubriques(RubriquesRecettes));
        lignesTrésorerie.AddRange(Hypotheses(true));
        lignesTrésorerie.Add(new(T.Tre_TotalRecettes, null, recettes, true, EstRecette));
        // Expense rubrics are every rubric that is neither revenue nor hypothesis. A new enum
        // member therefore shows up as an expense by default.
        lignesTrésorerie.AddRange(Rubriques(Enum.GetValues<Rubrique>()
            .Except([.. RubriquesRecettes, Rubrique.Hypotheses])));
        lignesTrésorerie.AddRange(Hypotheses(false));
        lignesTrésorerie.Add(new(T.Tre_TotalDepenses, null, depenses, true, m => !EstRecette(m)));
        lignesTrésorerie.Add(new(T.Tre_SoldeFin, null, soldesFin, true));
        if (simule)
            lignesTrésorerie.Add(new(T.Tre_SoldeFinSansSimulation, null, soldeSansSimulation,
                true));

        return new(periodes, lignesTrésorerie, lignes, solde, dateSolde,
            soldesFin[indexPointBas], periodes[indexPointBas], soldeSansSimulation, soldeSansSimulation[indexPointBasReel], periodes[indexPointBasReel]);

        // Montants par colonne : un mouvement compte dans la première colonne
        // dont la fin n'est pas dépassée.
        decimal[] Somme(List<MouvementPrevu> liste, Func<MouvementPrevu, bool> filtre) =>
            periodes.Select((periode, k) => liste.Where(x => filtre(x)
                    && (k == 0 || x.Date.Date > periodes[k - 1].Au) && x.Date.Date <= periode.Au)
                .Sum(x => x.Montant)).ToArray();

        (decimal[] Debut, decimal[] Fin) SoldeParJour(decimal[] entrees, decimal[] sorties)
        {
            var debuts = new decimal[periodes.Count];
            var fins = new decimal[periodes.Count];
            var courant = solde;
            for (var k = 0; k < periodes.Count; k++)
            {
                debuts[k] = courant;
                // Expenses are already negative, so both arrays are added.
                courant += entrees[k] + sorties[k];
                fins[k] = courant;
            }
            return (debuts, fins);
        }

        IEnumerable<LigneTresorerie> Rubriques(IEnumerable<Rubrique> rubriques) =>
            rubriques.Select(r => new LigneTresorerie(Nom(r), r, Somme(lignes, x => x.Rubrique == r), false,
                x => x.Rubrique == r));

        IEnumerable<LigneTresorerie> Hypotheses(bool entrees)
        {
            bool Filtre(MouvementPrevu x) => x.Rubrique == Rubrique.Hypotheses && EstRecette(x) == entrees;
            // The hypotheses row appears only when at least one movement of that sign exists.
            if (lignes.Any(Filtre))
                yield return new(Nom(Rubrique.Hypotheses), Rubrique.Hypotheses, Somme(lignes, Filtre), false, Filtre);
        }
    }

    /// <summary>
    /// Fin des travaux d'une affaire : le dernier jour planifié, sinon la fin
    /// prévue, sinon la fin déduite de la durée en semaines, sinon le début
    /// prévu.
    /// </summary>
    public static DateTime? FinTravaux(Affaire a, Sources s)
    {
        var pose = a.ChantierId is { } c ? s.Plannings.Where(p => p.ChantierId == c).Select(p => (DateTime?)p.Au).Max() : null;
        // Duration in weeks counts the start day. Example: starts Monday and lasts 2 weeks, so it
        // ends on the Sunday 13 days later.
        return pose ?? a.DateFinPrevue ?? (a.DureeSemaines is > 0 && a.DateDebutPrevue is { } d
            ? d.AddDays(7 * a.DureeSemaines.Value - 1) : a.DateDebutPrevue);
    }

    /// <summary>
    /// Montant TTC d'une ligne d'achat : total HT (ou quantité × détail),
    /// plus la TVA arrondie.
    /// </summary>
    private static decimal AchatsTtc(Ligne l)
    {
        var ht = l.AvecDetail
            ? Calculs.Arrondi(l.Quantite * l.Detail.Sum(x => x.Total))
            : l.TotalHT;
        // VAT is rounded separately and added to the rounded pre-tax amount.
        return ht + Calculs.Arrondi(ht * l.TauxTva / 100m);
    }

    /// <summary>
    /// Début des travaux d'une affaire : le premier jour planifié, sinon le
    /// début prévu.
    /// </summary>
    public static DateTime? DebutTravaux(Affaire a, Sources s) =>
        (a.ChantierId is { } c ? s.Plannings.Where(p => p.ChantierId == c).Select(p => (DateTime?)p.Du).Min() : null)
            ?? a.DateDebutPrevue;
}
