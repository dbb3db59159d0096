/*
 * Constructs this tab view by loading its controls from the paired Avalonia markup.
 */
namespace DalsaLix.Views;

public partial class OngletAffaireDevis : OngletFiche
{
    public OngletAffaireDevis()
    {
        InitializeComponent();
    }
}
