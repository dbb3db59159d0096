using System;
using System.Collections.Generic;
using System.Linq;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>
/// Récapitulatif du temps passé par un salarié pendant un mois (tous ses chantiers).
/// </summary>
public record HeuresDuMois(DateTime Mois, decimal Heures, decimal Cout)
{
    /// <summary>
    /// Filled by DuSalarie with the month's entries sorted by date, then site name; entries without
    /// a date never appear here, so Heures and Cout always equal the sums of these lines.
    /// </summary>
    public List<HeuresChantier> Lignes { get; init; } = new();

    /// <summary>Liste (Mois, Heures, Coût) du salarié, plus récent en premier.</summary>
    public static List<HeuresDuMois> DuSalarie(int? salarieId) =>
        Donnees.Heures
            .Where(h => h.Date.HasValue && h.SalarieId == salarieId)
            .GroupBy(h => new DateTime(h.Date!.Value.Year, h.Date!.Value.Month, 1))
            .OrderByDescending(g => g.Key)
            .Select(g => new HeuresDuMois(g.Key, g.Sum(h => h.Heures), g.Sum(h => h.Cout))
            {
                Lignes = g.OrderBy(h => h.Date).ThenBy(h => h.NomChantier).ToList()
            }).ToList();
}
