using Avalonia.Controls;

namespace DalsaLix.Views;

/// <summary>
/// Vue de la fiche d'edition d'une barre de planning : choix des salaries, chantier,
/// dates, heures par jour, gestion du week-end et decoupage de la barre.
/// </summary>
public partial class PlanningBarreVue : FicheVue
{
    /// <summary>
    /// Content and bindings come from the XAML; the view model is assigned as DataContext
    /// elsewhere.
    /// </summary>
    public PlanningBarreVue()
    {
        InitializeComponent();
    }
}
