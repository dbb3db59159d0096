using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// Fiche affaire. La barre porte les actions du cycle de l'affaire : signer,
/// déclarer perdue, rouvrir, clôturer, ainsi que la création d'un devis ou d'une
/// facture. Les onglets présentent l'affaire, son prévisionnel, ses acteurs et ses
/// notes, puis les devis, factures et suivis qui lui sont liés.
/// </summary>
public partial class AffaireVue : FicheVue
{
    /// <summary>Point d'entrée pour le designer.</summary>
    public AffaireVue()
    {
        // Loads the markup that builds the action bar and tabs and sets the window widths; without
        // this call the view stays empty and unbound.
        InitializeComponent();
    }
}
