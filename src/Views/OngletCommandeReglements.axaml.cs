/*
 * Avalonia code-behind whose only work is loading the matching markup layout.
 */
namespace DalsaLix.Views;

public partial class OngletCommandeReglements : OngletFiche
{
    /// <summary>
    /// Without InitializeComponent the view's controls are never created.
    /// </summary>
    public OngletCommandeReglements() => InitializeComponent();
}
