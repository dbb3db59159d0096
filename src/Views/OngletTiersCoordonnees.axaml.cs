/*
 * Code-behind that only loads its paired AXAML layout.
 */
using Avalonia.Controls;

namespace DalsaLix.Views;

public partial class OngletTiersCoordonnees : OngletFiche
{
    public OngletTiersCoordonnees()
    {
        // Without this call, the markup's controls are never created.
        InitializeComponent();
    }
}
