namespace DalsaLix.Views;

/// <summary>Onglet « Suivis » d'un chantier.</summary>
public partial class OngletChantierSuivi : OngletFiche
{
    /// <summary>
    /// Row handling comes from the OuvrirLigne handler on the DataGrid's DoubleTapped event.
    /// </summary>
    public OngletChantierSuivi()
    {
        // Loads the XAML, which binds the grid to the ChantierViewModel's Suivis.
        InitializeComponent();
    }
}
