/*
 * Code-behind for the units form; its constructor only loads the markup.
 */
namespace DalsaLix.Views;
using Avalonia.Controls;

public partial class UnitesVue : FicheVue
{
	public UnitesVue() => InitializeComponent();
}
