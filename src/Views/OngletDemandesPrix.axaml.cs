/*
 * Avalonia code-behind for an OngletFiche view that loads its markup when constructed.
 */
namespace DalsaLix.Views;

public partial class OngletDemandesPrix : OngletFiche
{
    public OngletDemandesPrix()
    {
        // Builds the controls from the paired XAML; they exist only after this call.
        InitializeComponent();
    }
}
