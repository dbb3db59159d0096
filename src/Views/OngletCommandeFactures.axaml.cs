/*
 * Code-behind for a tab deriving from OngletFiche that only builds its markup-defined layout.
 */
using Avalonia.Controls;

namespace DalsaLix.Views;

public partial class OngletCommandeFactures : OngletFiche
{
    /// <summary>
    /// InitializeComponent loads the paired AXAML content; skipping it leaves the tab empty.
    /// </summary>
    public OngletCommandeFactures() => InitializeComponent();
}
