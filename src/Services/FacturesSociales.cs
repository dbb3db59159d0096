using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// Dettes récurrentes fiscales et sociales (Sécurité sociale et IRPF) : une charge calculée à partir
/// des bulletins de salaire, posée sur sa période (le mois pour la Sécurité sociale, le trimestre pour l'IRPF).
/// Pur : aucun accès base.
/// </summary>
public static class FacturesSociales
{
    /// <summary>
    /// The result is the first of the month at midnight, so periods compare equal whatever the day
    /// or time of the input.
    /// </summary>
    public static DateTime Mois(DateTime d) => new(d.Year, d.Month, 1);

    /// <summary>
    /// Le début du trimestre civil.
    /// </summary>
    public static DateTime Trimestre(DateTime d) => new(d.Year, (d.Month - 1) / 3 * 3 + 1, 1);

    public static string PeriodeSs(DateTime mois) => $"SS {mois:yyyy-MM}";
    /// <summary>
    /// The quarter is (month - 1) / 3 + 1, so November 2026 gives "IRPF 2026-T4".
    /// </summary>
    public static string PeriodeIrpf(DateTime mois) => $"IRPF {mois.Year}-T{(mois.Month - 1) / 3 + 1}";

    /// <summary>Le mois de début de la période inscrite dans le libellé d'un impôt, ou null si le libellé n'en porte pas.</summary>
    public static DateTime? MoisDe(string periode)
    {
        // The pattern is anchored and accepts only the SS or IRPF form. Quarters outside 1 to 4 do
        // not match and give null.
        var m = Regex.Match(periode, @"^(?:SS (\d{4})-(\d{2})|IRPF (\d{4})-T([1-4]))$");
        if (!m.Success) return null;
        return m.Groups[1].Success
            ? new DateTime(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), 1)
            : new DateTime(int.Parse(m.Groups[3].Value), (int.Parse(m.Groups[4].Value) - 1) * 3 + 1, 1);
    }

    /// <summary>Formats de période des impôts (MM/AAAA pour la Sécurité sociale, nT AAAA pour l'IRPF).</summary>
    public static string PeriodeImpotSs(DateTime mois) => $"{Mois(mois):MM/yyyy}";
    /// <summary>
    /// The same quarter arithmetic applies here: November 2026 gives "4T 2026".
    /// </summary>
    public static string PeriodeImpotIrpf(DateTime mois) => $"{(mois.Month - 1) / 3 + 1}T {mois.Year}";

    /// <summary>
    /// Fin de la période de Sécurité sociale : le dernier jour du mois.
    /// </summary>
    public static DateTime FinSs(DateTime mois)
    {
        // Going to the first of the next month and stepping back one day handles 28-, 29-, 30- and
        // 31-day months alike.
        return Mois(mois).AddMonths(1).AddDays(-1);
    }

    /// <summary>
    /// Fin de la période d'IRPF : le dernier jour du trimestre.
    /// </summary>
    public static DateTime FinIrpf(DateTime mois)
    {
        // For the fourth quarter, 1 October plus 3 months is 1 January of the next year. Stepping
        // back one day gives 31 December.
        return Trimestre(mois).AddMonths(3).AddDays(-1);
    }

    /// <summary>L'échéance légale de la SS d'un mois : la fin du mois suivant.</summary>
    public static DateTime EcheanceSs(DateTime mois) => Mois(mois).AddMonths(2).AddDays(-1);

    /// <summary>L'échéance légale de l'IRPF d'un trimestre : le 20 du mois qui suit le trimestre.</summary>
    public static DateTime EcheanceIrpf(DateTime mois) => Trimestre(mois).AddMonths(3).AddDays(19);

    /// <summary>Le total des cotisations du mois — parts salariale et patronale, primes comprises.</summary>
    public static decimal MontantSs(IEnumerable<BulletinSalaire> bulletins, DateTime mois)
        => bulletins.Where(b => b.Periode is { } p && Mois(p) == Mois(mois))
            .Sum(b => b.CotisationsSalariales + b.CotisationsPatronales);

    /// <summary>L'IRPF retenu sur les bulletins du trimestre, primes comprises.</summary>
    public static decimal MontantIrpf(IEnumerable<BulletinSalaire> bulletins, DateTime mois)
        => bulletins.Where(b => b.Periode is { } p && Trimestre(p) == Trimestre(mois)).Sum(b => b.RetenueIrpf);

    /// <summary>
    /// Ajuste l'impôt — ou le crée s'il n'y en avait pas — au montant calculé, inscrit en négatif (du passif).
    /// Un impôt déjà réglé ou saisi à la main n'est pas modifié : une note d'avertissement lui est ajoutée, une seule fois.
    /// </summary>
    /// <returns>L'impôt à sauver, ou null si aucun changement n'est nécessaire.</returns>
    public static Impot Ajuster(Impot existant, decimal montant, Func<Impot> creer)
    {
        if (existant is null)
        {
            // A zero charge with no existing entry creates nothing.
            if (montant == 0m) return null;
            existant = creer();
            existant.Calcule = true;
        }
        else
        {
            // Amounts are stored negated, so a matching calculation means the entry is already
            // current and nothing needs saving.
            if (-existant.Montant == montant) return null;
            // A paid or hand-entered entry keeps its amount. The new figure only goes into a
            // warning note.
            if (existant.Regle > 0m || !existant.Calcule)
            {
                var note = "⚠ " + Langues.F(T.Tre_FactureSocialeReglee, Impression.EuroFr(montant));
                // Skips the note when the note, or the amount text alone, is already present. This
                // keeps one note per amount across repeated runs.
                if (existant.Notes.Contains(note) || existant.Notes.Contains(Impression.EuroFr(montant))) return null;
                // The trims keep an empty Notes from gaining a leading blank line.
                existant.Notes = (existant.Notes.TrimEnd() + "\n" + note).Trim();
                return existant;
            }
        }
        // The charge is a liability, so 500 is stored as -500.
        existant.Montant = -montant;
        return existant;
    }

    public static void AutoTest()
    {
        static BulletinSalaire B(int mois, bool extra, decimal sal, decimal pat, decimal irpf) => new()
        {
            Periode = new DateTime(2026, mois, 1),
            PagaExtra = extra,
            CotisationsSalariales = sal,
            CotisationsPatronales = pat,
            RetenueIrpf = irpf
        };

        List<BulletinSalaire> bulletins =
        [
            B(10, false, 100m, 300m, 80m),
            B(10, true, 50m, 150m, 20m),
            B(11, false, 100m, 300m, 80m),
            B(9, false, 999m, 999m, 999m),
        ];
    }
}
