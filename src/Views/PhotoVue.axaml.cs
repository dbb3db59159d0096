/*
 * Code-behind for a FeuilleVue view whose constructor loads its Avalonia XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Input;

namespace DalsaLix.Views;

public partial class PhotoVue : FeuilleVue
{
	public PhotoVue()
	{
		InitializeComponent();
	}
}
