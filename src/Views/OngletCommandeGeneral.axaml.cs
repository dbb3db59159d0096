/*
 * Tab view extending OngletFiche; its constructor builds the controls declared in its markup.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace DalsaLix.Views;

public partial class OngletCommandeGeneral : OngletFiche
{
    /// <summary>
    /// Without InitializeComponent, the controls declared in markup would never be created.
    /// </summary>
    public OngletCommandeGeneral() => InitializeComponent();
}
