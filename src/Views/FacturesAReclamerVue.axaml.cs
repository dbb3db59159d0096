using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// Vue des paiements sans facture et commandes fournisseur à facturer. Hérite de FicheVue.
/// </summary>
public partial class FacturesAReclamerVue : FicheVue
{
    /// <summary>
    /// InitializeComponent loads the XAML, which wires the commandes grid's DoubleTapped event to
    /// OuvrirLigne.
    /// </summary>
    public FacturesAReclamerVue() => InitializeComponent();

    /// <summary>Double-clic sur une commande à facturer : ouvre le document associé.</summary>
    private void OuvrirLigne(object? sender, TappedEventArgs e)
    {
        // Acts only on a commande row when the view model is present; payment rows and empty
        // selections are ignored.
        if (sender is DataGrid g && g.SelectedItem is Models.CommandeAVoir cde
            && DataContext is FacturesAReclamerViewModel vm)
            vm.OuvrirCommande(cde);
    }
}
