using Avalonia.Controls;

namespace DalsaLix.Views;

// La grille des factures fournisseurs rattachées à un chantier, en lecture seule.
public partial class OngletChantierFacturesFournisseurs : OngletFiche
{
    /// <summary>
    /// Loads the XAML grid; without it the tab stays empty.
    /// </summary>
    public OngletChantierFacturesFournisseurs() => InitializeComponent();
}
