namespace DalsaLix.Views;

/// <summary>
/// Onglet Règlements de la fiche Tiers. Liste les règlements du compte,
/// avec une ligne dépliable affichant le détail du règlement.
/// </summary>
public partial class OngletTiersReglements : OngletFiche
{
    public OngletTiersReglements()
    {
        // Loads the XAML layout, which binds the grid to TiersViewModel and hooks DoubleTapped to
        // OuvrirLigne.
        InitializeComponent();
    }
}
