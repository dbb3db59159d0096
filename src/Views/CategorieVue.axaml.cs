using Avalonia.Controls;

namespace DalsaLix.Views;

/// <summary>
/// Fiche d'une catégorie : nom et indicateur main-d'œuvre, dépenses par année et documents liés.
/// </summary>
public partial class CategorieVue : FicheVue
{
    public CategorieVue()
    {
        // Loads the markup; grids and their double-tap handlers exist only after this.
        InitializeComponent();
    }
}
