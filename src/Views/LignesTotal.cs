using System.Linq;
using System.Runtime.CompilerServices;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.VisualTree;
using DalsaLix.Services;

namespace DalsaLix.Views;

/// <summary>
/// Gras sur les lignes de total (<see cref="ILigneTotal.EstTotal"/>).
/// </summary>
public static class LignesTotal
{
    private static readonly ConditionalWeakTable<DataGrid, object> suivies = new();

    /// <summary>
    /// À appeler 1 fois au démarrage.
    /// </summary>
    public static void Activer()
    {
        DataGrid.LoadedEvent.AddClassHandler<DataGrid>((g, _) =>
        {
            // TryAdd fails when the grid was already seen, so reloading a grid never attaches
            // LoadingRow twice.
            if (!suivies.TryAdd(g, true))
                return;

            // Lignes déjà instanciées ==> style, puis celles à venir.
            foreach (var row in g.GetVisualDescendants().OfType<DataGridRow>())
                Appliquer(row);

            g.LoadingRow += (_, e) => Appliquer(e.Row);
        }, RoutingStrategies.Direct | RoutingStrategies.Bubble);
    }

    private static void Appliquer(DataGridRow r)
    {
        // Rows whose data is not ILigneTotal are reset to normal weight, because recycled rows may
        // still be bold.
        var dc = r.DataContext as ILigneTotal;
        r.FontWeight = (dc is { EstTotal: true })
            ? FontWeight.Bold
            : FontWeight.Normal;
    }
}
