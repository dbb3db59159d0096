using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// The tab is built in code by the constructor of OngletDocumentGeneral.Construction.cs; this piece holds
/// its handlers.
/// </summary>
public partial class OngletDocumentGeneral : OngletFiche
{
    /// <summary>
    /// Runs when the total field loses focus; it only refills an empty or whitespace-only field and
    /// leaves any typed value untouched.
    /// </summary>
    private void TtcQuitte(object? sender, RoutedEventArgs e)
    {
        if (sender is not TextBox champ) return;
        if (!string.IsNullOrWhiteSpace(champ.Text)) return;
        if (DataContext is not DocumentViewModel vm) return;

        // Posted to the UI thread so the refill runs after the focus change finishes.
        Dispatcher.UIThread.Post(() => champ.Text = vm.TtcDocument);
    }
}
