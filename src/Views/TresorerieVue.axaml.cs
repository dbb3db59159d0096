using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using static DalsaLix.Services.Tresorerie;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>Projection de trésorerie. La grille fige le libellé et fait défiler
/// les périodes ; les colonnes sont bâties à partir du tableau produit côté service.</summary>
public partial class TresorerieVue : FicheVue
{
    /// <summary>
    /// Periods the period columns were last built for; the list comparison lets an unchanged period
    /// set keep the existing columns.
    /// </summary>
    private List<Periode> affichees = [];

    public TresorerieVue()
    {
        InitializeComponent();
        DataContextChanged += (_, _) =>
        {
            if (DataContext is not TresorerieViewModel vm) return;
            vm.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(TresorerieViewModel.Tableau)) Colonnes(vm.Tableau);
            };
            Colonnes(vm.Tableau);
        };
    }

    private void Colonnes(Tableau? t)
    {
        // Rebuilding only when the periods differ keeps column widths and scroll position when
        // amounts change but periods do not.
        if (t is null || t.Periodes.SequenceEqual(affichees)) return;
        affichees = t.Periodes;
        // Le libellé est épinglé : il reste visible quand on a glissé les colonnes
        // vers la droite pour atteindre une période. On repart du libellé
        // (colonne 0 : elle épingle, on ne la retire pas en reconstruisant).
        while (Grille.Columns.Count > 1) Grille.Columns.RemoveAt(1);
        foreach (var (periode, i) in t.Periodes.Select((p, i) => (p, i)))
        {
            Grille.Columns.Add(new DataGridTemplateColumn
            {
                Header = periode.Titre,
                Tag = i,
                Width = new DataGridLength(92),
                CellTemplate = new Avalonia.Controls.Templates.FuncDataTemplate<LigneTresorerie>(
                    (l, _) =>
                    {
                        // A row shorter than the period list shows empty cells instead of
                        // throwing; zero also displays as empty.
                        decimal v = l is not null && i < l.Montants.Length ? l.Montants[i] : 0;
                        var texte = new TextBlock
                        {
                            Text = v == 0 ? "" : v.ToString("N0"),
                            TextAlignment = TextAlignment.Right,
                            VerticalAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(0, 0, 8, 0),
                        };
                        // The "negatif" class is toggled per cell so negative amounts pick up the
                        // shared negative style.
                        texte.Classes.Set("negatif", v < 0);
                        return texte;
                    })
            });
        }
    }

    // -- Choix d'une case ---------------------------------------

    private void CaseChoisie(object? sender, DataGridCellPointerPressedEventArgs e)
    {
        if (DataContext is not TresorerieViewModel vm) return;
        if (e.Row.DataContext is not LigneTresorerie l) return;
        vm.Choisir(l, e.Column.Tag as int?);
    }
}
