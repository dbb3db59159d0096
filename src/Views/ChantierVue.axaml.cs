using Avalonia.Controls;
using Avalonia.Input;
using DalsaLix.ViewModels;
using System.Diagnostics.CodeAnalysis;

namespace DalsaLix.Views;

/// <summary>Code-behind de la vue chantier : finalise la saisie des heures.</summary>
public partial class ChantierVue : FicheVue
{
    public ChantierVue() => InitializeComponent();

    /// <summary>Propage la fin d'édition d'une ligne d'heures au contrôleur.</summary>
    private void LigneHeuresQuittee(object sender, DataGridRowEditEndedEventArgs e)
    {
        // A cancelled row edit is not forwarded, so the hours controller only finalises rows the
        // user committed; a missing view model is skipped.
        if (e.EditAction != DataGridEditAction.Cancel)
            (DataContext as ChantierViewModel)?.Heures.LigneQuittee();
    }
}
