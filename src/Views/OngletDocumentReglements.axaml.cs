using Avalonia.Controls;

namespace DalsaLix.Views;

/// <summary>
/// Onglet des règlements d'un document.
/// Le contexte porte le DocumentViewModel directement.
/// </summary>
public partial class OngletDocumentReglements : OngletFiche
{
    public OngletDocumentReglements()
    {
        // Loads the markup, which wires the grid's double-tap to the inherited OuvrirLigne relay.
        InitializeComponent();
    }
}
