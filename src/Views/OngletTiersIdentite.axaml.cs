/*
 * Avalonia view code-behind whose constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace DalsaLix.Views
{
    public partial class OngletTiersIdentite : OngletFiche
    {
        public OngletTiersIdentite()
        {
            InitializeComponent();
        }
    }
}
