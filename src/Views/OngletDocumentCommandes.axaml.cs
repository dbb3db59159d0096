using Avalonia.Controls;
using Avalonia.Input;

namespace DalsaLix.Views;

/// <summary>
/// Onglet Documents — grille "Commandes facturées".
/// Le double-clic sur une ligne passe par le handler OuvrirLigne.
/// </summary>
public partial class OngletDocumentCommandes : OngletFiche
{
    public OngletDocumentCommandes()
    {
        // Loads the XAML; its DoubleTapped handler OuvrirLigne must come from OngletFiche, since
        // it's not declared here.
        InitializeComponent();
    }
}
