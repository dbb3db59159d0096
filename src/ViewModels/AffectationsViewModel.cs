/*
 * Drives a screen of bulk assignment actions. Each of the three commands calls one Affectations
 * operation and writes a localized summary into Resultat when that operation returns a result. It
 * then raises a change notification for its matching count text so the view reads it again. The
 * count texts are recomputed on every read, and the constructor preselects both chantier pickers.
 * Commands depend on the shared write permission, and two of them also need a selected chantier;
 * changing a selection re-evaluates its command through the generated attributes.
 */
using System.Collections.Generic;
using System.Linq;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels;

/// <summary>
/// Les affectations en masse : heures sans chantier vers un chantier ouvert, categories
/// manquantes, commandes et factures sans chantier vers le chantier choisi.
/// </summary>
public partial class AffectationsViewModel : ObservableObject
{
    /// <summary>Chantiers internes ouverts d'abord, puis les ouverts, puis par nom.</summary>
    public List<Chantier> Chantiers { get; } = Donnees.Chantiers
        .OrderByDescending(c => c.EstInterne && c.Ouvert)
        .ThenByDescending(c => c.Ouvert)
        .ThenBy(c => c.NomAvecClient)
        .ToList();

    /// <summary>
    /// Builds a new filtered list on every read, so it keeps the Chantiers ordering.
    /// </summary>
    public List<Chantier> ChantiersOuverts => Chantiers.Where(c => c.Ouvert).ToList();

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(AffecterChantierCommand))]
    private Chantier _chantierChoisi;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(AffecterHeuresCommand))]
    private Chantier _chantierHeures;

    [ObservableProperty]
    private string _resultat = "";

    public AffectationsViewModel()
    {
        // Falls back to the first chantier in sort order when none is internal; it stays null only
        // with an empty list, which disables the command.
        ChantierChoisi = Chantiers.FirstOrDefault(c => c.EstInterne) ?? Chantiers.FirstOrDefault();
        // Hours may only go to an open chantier; because of the sort order, the first internal
        // open chantier wins when one exists.
        ChantierHeures = ChantiersOuverts.FirstOrDefault(c => c.EstInterne) ?? ChantiersOuverts.FirstOrDefault();
    }

    public string TexteCategories => Langues.F(T.Aff_Categories, Affectations.SansCategorie().Count);

    public string TexteChantier => Langues.F(T.Aff_SansChantier,
        Affectations.CommandesSansChantier().Count, Affectations.FacturesSansChantier().Count);

    public string TexteHeures
    {
        get
        {
            // The lines are fetched once and counted twice, once for checked lines and once for
            // locked lines.
            List<CalculsPlanning.LigneReport> lignes = Affectations.LignesHeures();
            return Langues.F(T.Aff_Heures,
                Impression.Date(Affectations.DebutHeures),
                Affectations.JoursAPlanifier(),
                lignes.Count(l => l.Cochee),
                lignes.Count(l => l.Verrouillee),
                Affectations.HeuresSansBarre());
        }
    }

    private static bool PeutEcrire => ViewModelBase.PeutEcrire;

    private bool PeutAffecterChantier => PeutEcrire && ChantierChoisi != null;

    private bool PeutAffecterHeures => PeutEcrire && ChantierHeures != null;

    [RelayCommand(CanExecute = nameof(PeutAffecterHeures))]
    private void AffecterHeures()
    {
        Chantier chantier = ChantierHeures;
        // Rechecked here even though CanExecute already requires a chantier, so a direct call with
        // no selection does nothing.
        if (chantier != null)
        {
            Affectations.BilanHeures bilan = Affectations.AffecterHeures(chantier.Id);
            // A null bilan leaves the previous Resultat text unchanged.
            if (bilan != null)
            {
                // The hours use the "0.##" format, so 8 shows as "8" and 7.5 as "7.5", with the
                // current culture's separator.
                Resultat = Langues.F(T.Aff_FaitHeures, bilan.Barres, bilan.JoursPlanifies, chantier.NomAvecClient,
                    bilan.JoursPasses, bilan.Heures.ToString("0.##"), bilan.NonPasses, bilan.BarresSaisies);
            }
        }
        // Raised even when nothing was done, so the displayed counts are refreshed after every
        // attempt.
        OnPropertyChanged(nameof(TexteHeures));
    }

    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private void AffecterCategories()
    {
        // A null count means no result to report, and Resultat keeps its previous text.
        int? n = Affectations.AffecterCategories();
        if (n.HasValue)
            Resultat = Langues.F(T.Aff_FaitCategories, n.Value);
        OnPropertyChanged(nameof(TexteCategories));
    }

    [RelayCommand(CanExecute = nameof(PeutAffecterChantier))]
    private void AffecterChantier()
    {
        Chantier chantier = ChantierChoisi;
        if (chantier != null)
        {
            (int, int)? bilan = Affectations.AffecterChantier(chantier.Id);
            if (bilan.HasValue)
            {
                (int commandes, int factures) = bilan.Value;
                Resultat = Langues.F(T.Aff_FaitChantier, commandes, factures, chantier.NomAvecClient);
            }
        }
        // Refreshes the counts of commands and invoices without a chantier, which the assignment
        // may have reduced.
        OnPropertyChanged(nameof(TexteChantier));
    }
}
