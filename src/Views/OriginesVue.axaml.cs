/*
 * Code-behind that builds this FicheVue view by loading its Avalonia XAML markup.
 */
using Avalonia.Controls;

namespace DalsaLix.Views;

public partial class OriginesVue : FicheVue
{
	public OriginesVue()
	{
		InitializeComponent();
	}
}
