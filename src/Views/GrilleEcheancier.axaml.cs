/*
 * Avalonia view that, on each data context change, shows exactly one of grid columns 2 and 3
 * according to AvecDates.
 */
using Avalonia.Controls;

namespace DalsaLix.Views;

public partial class GrilleEcheancier : UserControl
{
    public GrilleEcheancier()
    {
        InitializeComponent();
        DataContextChanged += (_, _) =>
        {
            // A null or non-EcheancierEdition data context counts as false and shows column 2.
            bool avecDates = DataContext is ViewModels.EcheancierEdition vm && vm.AvecDates;
            Grille.Columns[3].IsVisible = avecDates;
            Grille.Columns[2].IsVisible = !avecDates;
        };
    }
}
