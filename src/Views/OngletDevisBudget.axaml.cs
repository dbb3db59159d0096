using Avalonia.Controls;

namespace DalsaLix.Views;

/// <summary>Budget de l'ouvrage : grille des lignes de budget — catégorie, budget HT, marge main-d'œuvre.
/// Lecture seule.</summary>
public partial class OngletDevisBudget : OngletFiche
{
    public OngletDevisBudget()
    {
        // Loads the axaml grid, whose compiled bindings expect a DocumentViewModel DataContext.
        InitializeComponent();
    }
}
