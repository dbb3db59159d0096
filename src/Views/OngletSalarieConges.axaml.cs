/*
 * Tapping a grid row opens the selected Absence through the tab's SalarieViewModel.
 */
using Avalonia.Controls;
using Avalonia.Input;

namespace DalsaLix.Views;

public partial class OngletSalarieConges : OngletFiche
{
    public OngletSalarieConges()
    {
        InitializeComponent();
    }

    private void OuvrirLigne(object? sender, TappedEventArgs e)
    {
        // Ignored unless an Absence is selected and a SalarieViewModel is bound; the returned task
        // is discarded, not awaited.
        if (sender is DataGrid dg && dg.SelectedItem is Models.Absence a
            && DataContext is ViewModels.SalarieViewModel vm)
            _ = vm.OuvrirFicheAbsence(a);
    }
}
