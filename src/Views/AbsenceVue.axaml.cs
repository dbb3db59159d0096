/*
 * Avalonia view code-behind deriving from FicheVue, whose constructor loads its paired XAML
 * layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DalsaLix.ViewModels;

namespace DalsaLix.Views
{
    public partial class AbsenceVue : FicheVue
    {
        public AbsenceVue()
        {
            InitializeComponent();
        }
    }
}
