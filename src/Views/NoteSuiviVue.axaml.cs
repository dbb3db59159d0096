namespace DalsaLix.Views;

/// <summary>La fiche d'une note de suivi : l'onglet de la note, seul dans sa fiche.</summary>
public partial class NoteSuiviVue : FicheVue
{
	public NoteSuiviVue()
	{
		InitializeComponent();
	}
}
