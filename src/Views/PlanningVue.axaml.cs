/*
 * Loads the planning view's markup, then hands its Gantt control onward.
 */
using Avalonia.Controls;

namespace DalsaLix.Views
{
    public partial class PlanningVue : FicheVue
    {
        public PlanningVue()
        {
            InitializeComponent();
            // Gantt is only assigned once InitializeComponent has run.
            Services.Fenetres.BrancherPlanning(Gantt);
        }
    }
}
