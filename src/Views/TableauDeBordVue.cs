using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Styling;
using DalsaLix.ViewModels;
using static DalsaLix.Services.TableauDeBord;

namespace DalsaLix.Views;

/// <summary>
/// Tableau de bord : des tuiles de synthèse (les valeurs en retard sont signalées), la marge par chantier
/// (prévu, facturé, dépensé, heures, marges prévue, finale et réelle) et, pour la tuile choisie, la liste
/// de ses lignes. Un double-clic sur une ligne l'ouvre.
/// </summary>
public partial class TableauDeBordVue : FicheVue
{
    public TableauDeBordVue()
    {
        // Loads the paired XAML. Without it the view stays empty, and the grids' DoubleTapped
        // handler and the tile bindings never attach, so lines can't open on double-click.
        InitializeComponent();
    }
}
