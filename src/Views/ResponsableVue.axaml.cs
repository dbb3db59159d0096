/*
 * Avalonia view deriving from FicheVue, loaded from its XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
namespace DalsaLix.Views;

public partial class ResponsableVue : FicheVue
{
    public ResponsableVue()
    {
        // Named controls from the markup exist only after this call.
        InitializeComponent();
    }
}
