namespace DalsaLix.Views;

/// <summary>Les coordonnées d'un chantier : adresse, code postal et ville.</summary>
public partial class OngletChantierCoordonnees : OngletFiche
{
    public OngletChantierCoordonnees() => InitializeComponent();
}
