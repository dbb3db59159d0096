/*
 * Avalonia tab view deriving from OngletFiche; its constructor only loads the paired markup.
 */
namespace DalsaLix.Views;

public partial class OngletAffaireSuivi : OngletFiche
{
    public OngletAffaireSuivi()
    {
        // Loads the paired .axaml layout; without it the view has no controls.
        InitializeComponent();
    }
}
