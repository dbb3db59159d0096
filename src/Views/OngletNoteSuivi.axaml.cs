using Avalonia.Controls;

namespace DalsaLix.Views;

// Onglet « Notes / suivi » : note de suivi + rendez-vous, sur le modèle des autres onglets OngletFiche.
public partial class OngletNoteSuivi : OngletFiche
{
    /// <summary>
    /// Loads the XAML; its compiled bindings expect a NoteSuiviViewModel DataContext.
    /// </summary>
    public OngletNoteSuivi() => InitializeComponent();
}
