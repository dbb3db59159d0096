using Avalonia.Controls;

namespace DalsaLix.Views;

/// <summary>
/// Vue des chantiers au format Avalonia, selon le gabarit de liste-detail-actions.
/// La fiche s'ouvre dans le volet detail (fiche complete vue maitre-detail).
/// </summary>
public partial class ChantiersVue : FicheVue
{
    /// <summary>
    /// Loads the markup; its bindings are compiled against ChantiersViewModel, so renamed
    /// properties fail the build.
    /// </summary>
    public ChantiersVue() => InitializeComponent();
}
