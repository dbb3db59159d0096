using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// Onglet « Affaires » d'un chantier : liste des affaires avec leur CA (signé,
/// facturé, encaissé). Le CA est porté par le modèle <see cref="Models.Affaire"/>
/// lui-même ; cet onglet ne fait qu'afficher les lignes via un DataGrid.
/// </summary>
public partial class OngletChantierAffaires : OngletFiche
{
    public OngletChantierAffaires() => InitializeComponent();

    /// <summary>Double-clic sur une ligne : ouvre l'affaire dans un nouvel onglet.</summary>
    private void OuvrirLigne(object? sender, TappedEventArgs e)
    {
        // The handler opens the grid's selected item, not the row under the pointer. It does
        // nothing if no Affaire is selected, the DataContext is not a ChantierViewModel, or
        // AffaireAction is null.
        if (sender is DataGrid { SelectedItem: DalsaLix.Models.Affaire aff }
            && DataContext is ChantierViewModel vm)
            vm.AffaireAction?.Invoke(aff);
    }
}
