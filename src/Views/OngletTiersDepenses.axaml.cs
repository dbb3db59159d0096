using Avalonia.Controls;

namespace DalsaLix.Views;

/// <summary>
/// Detail d'un tiers « depenses » : le recapitulatif par annee, affiche dans une grille en lecture seule.
/// La vue est chargee par InitializeComponent depuis son AXAML compile.
/// </summary>
public partial class OngletTiersDepenses : OngletFiche
{
    public OngletTiersDepenses()
    {
        // The grid and its compiled bindings exist only after this call; keep it first.
        InitializeComponent();
    }
}
