/*
 * Code-behind for an OngletFiche-derived view that builds its controls from markup.
 */
using Avalonia.Controls;
using Avalonia.Input;

namespace DalsaLix.Views;

public partial class OngletTiersCommandes : OngletFiche
{
    public OngletTiersCommandes()
    {
        // Loads the matching AXAML; named controls exist only after this call.
        InitializeComponent();
    }
}
