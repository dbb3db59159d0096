/*
 * Code-behind for another OngletFiche tab; the constructor only loads its XAML layout.
 */
using Avalonia.Controls;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class OngletScenarioGeneral : OngletFiche
{
    public OngletScenarioGeneral()
    {
        InitializeComponent();
    }
}
