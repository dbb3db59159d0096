/*
 * Immutable records describing a planning grid: sections with a chantier and its totals, each
 * holding rows of bars, absence column ranges, overload columns and appointments placed by column
 * and level.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;
using DalsaLix.Models;
using DalsaLix.Services;
using static DalsaLix.Services.CalculsPlanning;
using System.Collections.Generic;

namespace DalsaLix.ViewModels;

/// <summary>Plage de colonnes couvertes par une absence.</summary>
public record PlageAbsence(int Colonne, int Etendue);

/// <summary>
/// An appointment attached to a note, with its label and a colour stored as an int.
/// </summary>
public record RendezVousPlanning(
    NoteSuivi Note, int Colonne, int Niveau, string Libelle, int Couleur);

/// <summary>
/// Salarie and Responsable are both optional, so a row may carry only its title.
/// </summary>
public record LignePlanning(
    Salarie? Salarie,
    string Titre,
    IReadOnlyList<BarrePlanning> Barres,
    IReadOnlyList<PlageAbsence> Absences,
    IReadOnlySet<int> ColonnesSurcharge,
    int Niveaux,
    IReadOnlyList<RendezVousPlanning> RendezVous,
    Responsable? Responsable = null);

public record SectionPlanning(
    Chantier? Chantier,
    TotauxChantier Totaux,
    IReadOnlyList<LignePlanning> Lignes,
    string? Titre = null);
