/*
 * Avalonia code-behind for a FicheVue subclass that builds its XAML-declared controls when
 * constructed.
 */
using Avalonia.Controls;

namespace DalsaLix.Views;

public partial class ReportPlanningVue : FicheVue
{
    public ReportPlanningVue()
    {
        // Loads the paired .axaml markup; named controls are unavailable before this call.
        InitializeComponent();
    }
}
