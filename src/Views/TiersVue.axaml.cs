/*
 * Avalonia code-behind for a FicheVue-based view whose constructor loads its markup.
 */
using Avalonia.Controls;

namespace DalsaLix.Views;

public partial class TiersVue : FicheVue
{
    public TiersVue()
    {
        InitializeComponent(true);
    }
}
