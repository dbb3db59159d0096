using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using DalsaLix.Models;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// Sous-onglet Réclamations — paiements présents en banque sans facture,
/// et commandes dont le montant facturé s'écarte du montant commandé.
/// </summary>
public partial class OngletTiersReclamations : OngletFiche
{
    public OngletTiersReclamations()
    {
        // Loads the markup at construction so both grids exist before the tab is shown.
        InitializeComponent();
    }
}
