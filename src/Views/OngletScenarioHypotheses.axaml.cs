using Avalonia.Controls;

namespace DalsaLix.Views;

/// <summary>
/// Onglet "Hypotheses" de l'ecran de simulation. Herite d'OngletFiche ; le contenu
/// (boutons d'ajout et de retrait, formulaire d'edition de l'hypothese courante dont
/// les champs dependent du type, grille lecture seule des hypotheses declarees) est
/// dans OngletScenarioHypotheses.axaml, lie a ScenarioViewModel.Hypotheses.
/// </summary>
public partial class OngletScenarioHypotheses : OngletFiche
{
    /// <summary>
    /// InitializeComponent loads OngletScenarioHypotheses.axaml, whose DockPanel rebinds its
    /// DataContext to ScenarioViewModel.Hypotheses before any field binds.
    /// </summary>
    public OngletScenarioHypotheses() => InitializeComponent();
}
