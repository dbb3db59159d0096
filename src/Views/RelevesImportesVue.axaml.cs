using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.ViewModels;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.Views;

/// <summary>
/// Consultation des relevés bancaires importés. Grille des relevés ; le détail
/// déplie, pour chaque relevé, les mouvements bancaires inscrits.
/// Un double-clic ouvre le PDF source du relevé.
/// </summary>
public partial class RelevesImportesVue : FicheVue
{
    public RelevesImportesVue()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Called with the row chosen in the statement grid.
    /// </summary>
    public override void OuvrirLigneChoisie(DataGrid grille, object ligne)
    {
        // Only statement rows open their source PDF, looked up by the statement's Id; any other
        // row type passed in is ignored.
        if (ligne is ReleveImporte r) Fenetres.OuvrirRelevePdf(r.Id);
    }
}
