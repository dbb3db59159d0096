/*
 * Code-behind for a FicheVue view; its constructor loads the paired XAML layout.
 */
using DalsaLix.ViewModels;

namespace DalsaLix.Views
{
    public partial class BulletinsErreursVue : FicheVue
    {
        public BulletinsErreursVue()
        {
            InitializeComponent();
        }
    }
}
