namespace DalsaLix.Views;

/// <summary>La fiche d'une ligne du compte courant : sens, montant, pièces et rapprochements.</summary>
public partial class LigneCompteCourantVue : FicheVue
{
    public LigneCompteCourantVue()
    {
        // Loads the markup; its bindings are compiled against LigneCompteCourantViewModel.
        InitializeComponent();
    }
}
