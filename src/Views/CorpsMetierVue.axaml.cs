/*
 * Code-behind for an Avalonia view derived from FicheVue, loading its markup-defined controls.
 */
namespace DalsaLix.Views;

public partial class CorpsMetierVue : FicheVue
{
    public CorpsMetierVue()
    {
        InitializeComponent();
    }
}
