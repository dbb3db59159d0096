/*
 * Avalonia view code-behind, a FicheVue subclass that only loads its markup.
 */
using Avalonia.Interactivity;

namespace DalsaLix.Views;

public partial class FacturesFournisseursVue : FicheVue
{
    public FacturesFournisseursVue()
    {
        // Builds the controls declared in the paired AXAML file.
        InitializeComponent();
    }
}
