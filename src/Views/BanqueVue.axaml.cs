using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.ViewModels;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;

namespace DalsaLix.Views;

/// <summary>Imbrication des grilles avec double-clic pour plier/déplier.
/// Relevés : parent = mouvement, enfants = ses affectations.</summary>
public partial class BanqueVue : FicheVue
{
    public BanqueVue()
    {
        InitializeComponent();
        Grille.SelectionChanged += (_, _) =>
        {
            // Null selection is skipped, so clearing the selection leaves the grid state
            // untouched.
            if (Grille.SelectedItem is { } sel) EtatGrilles.Montrer(Grille, sel);
        };
    }

    /// <summary>Le parent d'un lot : un seul enfant, on saute la petite grille
    /// et l'on va droit au document. Plusieurs, on plie.</summary>
    public override void OuvrirLigneChoisie(DataGrid grille, object? ligne)
    {
        // The "detail" class marks the nested expense grid; only rows of the main grid get the
        // one-document shortcut or fold, so detail rows fall through to the base behaviour.
        if (!grille.Classes.Contains("detail") && ligne is MouvementBancaire m)
        {
            var l = DepenseReleve.De(m);
            if (l is { Count: 1 }) Fenetres.Ouvrir(l[0].Fiche); // le document : fichier ou saisie
            else if (l is { Count: > 1 }
                     && grille.GetVisualDescendants().OfType<DataGridRow>()
                         .FirstOrDefault(r => ReferenceEquals(r.DataContext, m)) is { } rangee)
                rangee.AreDetailsVisible ^= true;
            // Returns even when no expense is linked, so a bare movement opens nothing.
            return;
        }
        base.OuvrirLigneChoisie(grille, ligne);
    }
}
