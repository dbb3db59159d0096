using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace DalsaLix.Views
{
    public partial class OngletAffaireIdentite : OngletFiche
    {
        public OngletAffaireIdentite()
        {
            InitializeComponent(true);
        }
    }
}
