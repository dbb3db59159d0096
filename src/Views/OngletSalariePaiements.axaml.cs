/*
 * Code-behind for an OngletFiche tab; the constructor only loads its XAML layout.
 */
using Avalonia.Controls;

namespace DalsaLix.Views;

public partial class OngletSalariePaiements : OngletFiche
{
    public OngletSalariePaiements()
    {
        InitializeComponent();
    }
}
