/*
 * Code-behind for a FeuilleVue-based view whose layout is declared in markup.
 */
namespace DalsaLix.Views;

public partial class PourquoiReleveVue : FeuilleVue
{
    public PourquoiReleveVue()
    {
        // Builds the controls declared in markup, so they exist before use.
        InitializeComponent();
    }
}
