using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// Proposition de rapprochement par détection d'homonymes (
/// <see cref="PropositionRapprochementViewModel"/>) : fiche antérieure et fiche en cours, côte à côte.
/// Clic droit : menu contextuel standard, hôte = cette vue.
/// </summary>
public partial class PropositionRapprochementVue : FeuilleVue, IHoteFiche
{
    /// <summary>
    /// Both records are shown side by side; Enter and tap do nothing, so only the buttons or the
    /// menu act.
    /// </summary>
    public PropositionRapprochementVue()
    {
        InitializeComponent();
        // Passes this view twice, as the control receiving the right-click menu and as its
        // IHoteFiche host, so menu actions on a row reach OuvrirLigneChoisie here.
        MenuContextuel.Brancher(this, this);
    }

    /// <summary>Refus : termine la feuille avec le résultat false.</summary>
    private void Non(object? sender, RoutedEventArgs e) => Terminer(false);

    /// <summary>Pas d'Enter dans la fenêtre de comparaison.</summary>
    public void ValiderSaisie()
    { }

    /// <summary>Aucune action au tap.</summary>
    public void OuvrirLigne(object? sender, TappedEventArgs e)
    { }

    /// <summary>N'importe quelle ligne s'ouvre dans sa propre fiche.</summary>
    public void OuvrirLigneChoisie(DataGrid grille, object ligne)
        => Fenetres.Ouvrir(ligne is LigneFiche lf ? lf.Fiche : ligne, null, false);
}
