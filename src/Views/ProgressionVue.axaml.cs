using Avalonia.Controls;

namespace DalsaLix.Views;

/// <summary>
/// Vue de progression longue : libellé, barre de progression, détail et bouton Annuler.
/// </summary>
public partial class ProgressionVue : FeuilleVue
{
    /// <summary>
    /// Cancel is disabled once AnnulationDemandee is set, so cancellation is requested only once.
    /// </summary>
    public ProgressionVue()
        => InitializeComponent();
}
