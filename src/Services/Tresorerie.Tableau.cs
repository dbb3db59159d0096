/*
 * Tableau is an init-only record: Periodes and Lignes must be set at creation, Mouvements may be
 * left out, and the starting balance and low-point figures are kept beside them.
 */
using System.Text.Json;
using DalsaLix.Models;

namespace DalsaLix.Services;

public static partial class Tresorerie
{
    public record Tableau
    {
        public required List<Periode> Periodes { get; init; }
        public required List<LigneTresorerie> Lignes { get; init; }
        /// <summary>
        /// Starts as an empty list when not set, so readers need no null check.
        /// </summary>
        public List<MouvementPrevu> Mouvements { get; init; } = new();

        public decimal SoldeDepart { get; init; }
        /// <summary>
        /// Null when no date is set.
        /// </summary>
        public DateTime? DateSolde { get; init; }
        /// <summary>
        /// Le point bas du prévisionnel, et la période où il tombe.
        /// </summary>
        public decimal PointBas { get; init; }
        public Periode PeriodePointBas { get; init; }
        public decimal[] SoldeFinReel { get; init; }
        public decimal PointBasReel { get; init; }
        public Periode PeriodePointBasReel { get; init; }
    }
}
