using System.Collections.Generic;
using System;
using System.Linq;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// Calculs de coût horaire, d'agrégation d'heures et de facturation pour les
/// pointages chantier. Logique métier pure (sans accès base ni interface)
/// pour rester testable et réutilisable depuis l'onglet Heures chantier.
/// </summary>
public static class CalculsHeures
{
    /// <summary>Heures par jour de travail retenu pour la conversion heures → jours.</summary>
    public const decimal HeuresParJour = 8m;

    /// <summary>
    /// Heures payées par salarié et par an, retenues pour le coût de revient horaire.
    /// </summary>
    public const decimal HeuresPayeesParAn = 1800m;

    /// <summary>
    /// Total agrégé d'une sélection de lignes d'heures : heures brutes, coût
    /// interne (heures × taux horaire) et montant facturable (heures × facturation).
    /// </summary>
    public record Totaux(decimal Heures, decimal Cout, decimal Facturable)
    {
        /// <summary>
        /// Example: 20 hours gives 2.5 days at 8 hours per day.
        /// </summary>
        public decimal Jours => Heures / HeuresParJour;
    }

    public static Totaux Total(IEnumerable<HeuresChantier> lignes)
    {
        // Materialised once because the source is enumerated three times; an empty selection gives
        // zero totals.
        var l = lignes.ToList();
        return new Totaux(
            l.Sum(h => h.Heures),
            l.Sum(h => h.Cout),
            l.Sum(h => h.CoutFacturable));
    }

    // ------------------------------------------------------------------
    // Contrôle du pointage face aux bulletins (salaire réel)
    // ------------------------------------------------------------------
    // Compare, par mois, le coût interne des heures saisies
    // (∑ heures × taux horaire du jour) au total des bulletins de paie
    // (brut + charges patronales, extras exclus). Permet de détecter
    // coups de pouce, dérives du variable et oublis de saisie.
    // Purement métier pour rester testable hors interface.

    /// <summary>
    /// Résultat du contrôle d'un mois : heures saisies, coût estimé, coût des
    /// bulletins, écart et écart en pourcentage des bulletins.
    /// </summary>
    public record ControleMois(
        DateTime Mois,
        decimal Heures,
        decimal CoutEstime,
        decimal CoutBulletin,
        decimal Ecart,
        decimal? EcartPourcent);

    /// <summary>
    /// Truncates to the first day of the month so any two dates in the same calendar month compare
    /// equal; the time of day is dropped too.
    /// </summary>
    private static DateTime Mois(DateTime d) => new(d.Year, d.Month, 1);

    /// <summary>
    /// Rapproche, pour un salarié et un mois donnés, les heures saisies
    /// et les bulletins de paie (hors extras). Écart positif = les
    /// bulletins dépassent l'estimé (coup de pouce, dérive du variable,
    /// heures non saisies) ; négatif = l'inverse (oubli de saisie).
    /// </summary>
    public static ControleMois Controle(int salarieId, DateTime mois,
        IEnumerable<HeuresChantier> heures, IEnumerable<BulletinSalaire> bulletins)
    {
        // Normalised first so that the result's Mois is the first of the month, whichever day of
        // that month the caller passed.
        mois = Mois(mois);
        var hs = heures.Where(h => h.SalarieId == salarieId
            && h.Date is { } d && Mois(d) == mois).ToList();
        var totalBulletins = bulletins
            .Where(b => b.SalarieId == salarieId && !b.PagaExtra
                && b.Periode is { } p && Mois(p) == mois)
            .Sum(b => b.CoutTotal);
        var coutHeures = hs.Sum(h => h.Cout);
        var ecart = totalBulletins - coutHeures;
        return new ControleMois(
            mois,
            hs.Sum(h => h.Heures),
            coutHeures,
            totalBulletins,
            ecart,
            totalBulletins == 0 ? null : Math.Round(ecart / totalBulletins * 100m, 1));
    }

    /// <summary>Tous les mois d'un salarié (saisie ou paie), récents d'abord.</summary>
    public static List<ControleMois> ControlesParMois(int salarieId,
        IEnumerable<HeuresChantier> heures, IEnumerable<BulletinSalaire> bulletins)
    {
        var hs = heures.ToList();
        var bs = bulletins.ToList();
        // Months come from both sources, so a month with hours but no payslip, or a payslip but no
        // hours, still gets a row. Null dates and periods are dropped by OfType.
        var mois = hs.Where(h => h.SalarieId == salarieId).Select(h => h.Date)
            .Concat(bs.Where(b => b.SalarieId == salarieId && !b.PagaExtra).Select(b => b.Periode))
            .OfType<DateTime>()
            .Select(Mois)
            .Distinct()
            .OrderByDescending(m => m);
        // The lists are materialised once above because Controle enumerates both sources again for
        // every month.
        return mois.Select(m => Controle(salarieId, m, hs, bs)).ToList();
    }

    /// <summary>
    /// Coût de revient horaire d'un salarié, dérivé de ses bulletins :
    /// (12 × coût du dernier bulletin mensuel + 2 × coût du dernier bulletin
    /// extra) / heures payées par an. Brut + charges patronales.
    /// </summary>
    public record CoutRevient(decimal Horaire, BulletinSalaire Bulletin, BulletinSalaire? Extra)
    {
        /// <summary>
        /// Uses a literal 8 rather than HeuresParJour, so changing that constant does not change
        /// this value.
        /// </summary>
        public decimal Journalier => Horaire * 8m;
    }

    public static CoutRevient? CoutDeRevient(int salarieId, IEnumerable<BulletinSalaire> bulletins)
    {
        var ordres = bulletins.Where(b => b.SalarieId == salarieId)
            .OrderByDescending(b => b.Periode).ToList();
        // Periods are sorted newest first, so this is the latest monthly payslip; without one no
        // cost can be derived and null is returned.
        var mensuel = ordres.FirstOrDefault(b => !b.PagaExtra);
        if (mensuel == null) return null;
        // The most recent extra payslip, of any month, counts twice a year; with none the extra
        // term is zero.
        var extra = ordres.FirstOrDefault(b => b.PagaExtra);
        return new CoutRevient(
            Math.Round((mensuel.CoutTotal * 12 + (extra?.CoutTotal ?? 0) * 2) / HeuresPayeesParAn, 2,
                MidpointRounding.AwayFromZero),
            mensuel, extra);
    }

    // ------------------------------------------------------------------
    // Vue du jour (qui travaille aujourd'hui, heures saisies)
    // ------------------------------------------------------------------

    /// <summary>
    /// Heures saisies pour un salarié à une date donnée. 0 si aucune ligne.
    /// La date est comparée au jour (sans composante d'heure) pour être robuste
    /// aux valeurs lues depuis la base (Npgsql renvoie des DateTime Kind=Unspecified).
    /// </summary>
    public static decimal HeuresDuJour(int salarieId, DateTime jour, IEnumerable<HeuresChantier> heures)
        => heures.Where(h => h.SalarieId == salarieId
                && h.Date?.Date == jour.Date)
            .Sum(h => h.Heures);

    /// <summary>
    /// Salariés en poste à une date donnée, triés par nom : qui figure sur le
    /// planning du jour.
    /// </summary>
    public static List<Salarie> SalariesDuJour(IEnumerable<Salarie> salaries, DateTime jour)
        => salaries
            .Where(s => (!s.DateEntree.HasValue || s.DateEntree.Value.Date <= jour.Date)
                && (!s.DateSortie.HasValue || s.DateSortie.Value.Date >= jour.Date))
            .OrderBy(s => s.Nom)
            .ToList();

    /// <summary>
    /// Exerce les calculs ci-dessus sur un jeu de données fixe.
    /// </summary>
    public static void AutoTest()
    {
        HeuresChantier L(int salarie, DateTime jour, decimal heures, decimal taux = 28m, decimal marge = 30m)
            => new() { SalarieId = salarie, Date = jour, Heures = heures, TauxHoraire = taux, Marge = marge };

        BulletinSalaire B(int mois, decimal brut, bool extra = false)
            => new()
            {
                SalarieId = 3, Periode = new DateTime(2026, 1, 1).AddMonths(mois), Brut = brut,
                CotisationsPatronales = 500m, PagaExtra = extra
            };

        var lignes = new List<HeuresChantier>
        {
            L(1, new DateTime(2026, 11, 3), 8),
            L(1, new DateTime(2026, 11, 4), 8),
            L(2, new DateTime(2026, 11, 4), 8),
        };

        // Contrôle pointage/bulletins : estimé au taux horaire du jour.
        var bulletins = new List<BulletinSalaire>
        {
            new() { SalarieId = 1, Periode = new DateTime(2026, 11, 1), Brut = 400m, CotisationsPatronales = 120m },
            new() { SalarieId = 1, Periode = new DateTime(2026, 11, 1), PagaExtra = true, Brut = 1000m },
        };
        // A date mid-month selects the same month as the first day.
        Controle(1, new DateTime(2026, 11, 20), lignes, bulletins);
        // Employee 2 has hours but no payslip, so the percentage is null.
        Controle(2, new DateTime(2026, 11, 1), lignes, bulletins);
        // The October line adds a month that has hours but no payslip; the listing holds November
        // then October.
        ControlesParMois(1, lignes.Append(L(1, new DateTime(2026, 10, 30), 2)), bulletins);
        // The cost uses the latest monthly payslip (offset 9) and the latest extra one (offset 5);
        // the older extra one at offset -7 is ignored.
        CoutDeRevient(3, new[]
        {
            B(-7, 900m, true),
            B(9, 2000m),
            B(6, 1500m),
            B(5, 1300m, true),
        });

        // Vue du jour : le dernier jour reste compté (sortie inclusive).
        var jour = new DateTime(2026, 11, 12);
        // Entry and exit dates are inclusive, so "D dernier jour" is listed while "A sorti" and "B
        // futur" are not; with no dates at all, an employee is always in post.
        var salaries = new[]
        {
            new Salarie { Nom = "A sorti", DateSortie = jour.AddDays(-1) },
            new Salarie { Nom = "B futur", DateEntree = jour.AddDays(1) },
            new Salarie { Nom = "C présent" },
            new Salarie { Nom = "D dernier jour", DateEntree = jour.AddDays(-30), DateSortie = jour },
        };
        SalariesDuJour(salaries, jour);

        var t = Total(new []
        {
            L(1, new DateTime(2026, 11, 12), 7.5m),
        });
    }
}
