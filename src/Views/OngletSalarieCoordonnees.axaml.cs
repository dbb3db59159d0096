namespace DalsaLix.Views;

/// <summary>Les coordonnées d'un salarié : adresse, code postal, ville et courriel.</summary>
public partial class OngletSalarieCoordonnees : OngletFiche
{
    public OngletSalarieCoordonnees() => InitializeComponent();
}
