/*
 * Avalonia code-behind for a view deriving from OngletFiche, whose constructor only loads its XAML
 * markup.
 */
using Avalonia.Controls;
using DalsaLix;

namespace DalsaLix.Views;

public partial class OngletAffairePrevisionnel : OngletFiche
{
    public OngletAffairePrevisionnel()
    {
        InitializeComponent();
    }
}
