/*
 * Loads the planning tab's markup, hands its Gantt control to Fenetres.BrancherPlanning, and opens
 * a ReportPlanningViewModel window when ReporterClique fires.
 */
using Avalonia.Controls;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class OngletPlanning : OngletFiche
{
    public OngletPlanning()
    {
        InitializeComponent();
        // Must follow InitializeComponent, which assigns Gantt from the markup.
        Fenetres.BrancherPlanning(Gantt);
    }

    /// <summary>
    /// Passes a null ChantierFiltre when DataContext is not a PlanningViewModel.
    /// </summary>
    private void ReporterClique(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
        => Fenetres.Afficher(new ReportPlanningViewModel(
               (DataContext as PlanningViewModel)?.ChantierFiltre, null));
}
