using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// Une liste : filtres, tri, DataGrid à lignes d'aspect détaillé (double-clic
/// pour ouvrir la fiche), volet latéral de fiche détaillée.
/// </summary>
public partial class ListesVue : FicheVue
{
    /// <summary>
    /// Builds the view; the responsables column is hidden from code because its visibility depends
    /// on the list type, which is only known once a ListesViewModel arrives as DataContext.
    /// </summary>
    public ListesVue()
    {
        InitializeComponent();
        DataContextChanged += (_, _) =>
        {
            // Any other DataContext, including null, leaves column visibility unchanged.
            if (DataContext is not ListesViewModel vm) return;
            // Côté fournisseurs : la colonne des responsables se masque.
            foreach (var colonne in this.GetLogicalDescendants().OfType<DataGrid>()
                         .SelectMany(g => g.Columns)
                         .Where(c => c.Tag as string == "responsables"))
            {
                // Re-run on every DataContext change, so switching between supplier and client
                // lists flips the column back.
                colonne.IsVisible = !vm.EstFournisseur;
            }
        };
    }
}
