namespace DalsaLix.Views;

/// <summary>Onglet "Identité" de la fiche chantier. Les champs sont liés à <see cref="DalsaLix.ViewModels.ChantierViewModel"/> ; ce code-behind se contente de charger la mise en page.</summary>
public partial class OngletChantierIdentite : OngletFiche
{
    /// <summary>Instancie l'onglet (XAML charge par défaut via InitializeComponent généré).</summary>
    public OngletChantierIdentite() => InitializeComponent();
}
