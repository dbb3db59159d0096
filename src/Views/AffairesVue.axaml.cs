using Avalonia.Controls;
using Avalonia.Input;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// Vue de la liste des affaires. Onglet principal Gestion commerciale.
///
/// Spécificités :
/// - FenetreLargeur 1280 par défaut (hauteur 760, largeur minimale 960), 7 colonnes de liste.
/// - BarreActions : Nouveau, Signer, Perdue, Rouvrir et Clôturer (ces quatre derniers
///   visibles seulement quand une affaire est ouverte).
/// - Volet : sections Identité, Prévisionnel, Acteurs, Notes, Devis, Factures et Suivi.
/// - Double-clic sur ligne = ouvrir l'affaire (gestionnaire OuvrirLigne).
/// </summary>
public partial class AffairesVue : FicheVue
{
    /// <summary>
    /// Builds the view from AffairesVue.axaml; sizes, action bar, detail panel and the OuvrirLigne
    /// double-click handler all come from that markup via FicheVue.
    /// </summary>
    public AffairesVue()
    {
        InitializeComponent();
    }
}
