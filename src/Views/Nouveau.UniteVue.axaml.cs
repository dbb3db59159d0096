namespace DalsaLix.Views;
using Avalonia.Controls;
using Avalonia.Input;

public partial class UniteVue : FicheVue
{
	/// <summary>
	/// Code-behind for the unit edit form; all editing goes through bindings to Unite.Nom.
	/// </summary>
	public UniteVue() => InitializeComponent();
}
