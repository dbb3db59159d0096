/*
 * Avalonia code-behind whose constructor only loads the paired AXAML layout.
 */
namespace DalsaLix.Views;

public partial class OngletChantierBudget : OngletFiche
{
    public OngletChantierBudget()
    {
        InitializeComponent();
    }
}
