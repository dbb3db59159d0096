/*
 * Avalonia code-behind view deriving from FicheVue, with no logic of its own.
 */
namespace DalsaLix.Views;

public partial class SalariesVue : FicheVue
{
    public SalariesVue()
    {
        // Loads the paired markup, so controls exist only after this call.
        InitializeComponent();
    }
}
