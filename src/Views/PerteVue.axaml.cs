/*
 * Accepting this FeuilleVue either copies the PerteViewModel's Refus text into Erreur instead of
 * finishing, or calls Terminer(true) when no refusal is set.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class PerteVue : FeuilleVue
{
	public PerteVue()
	{
		InitializeComponent();
	}

	protected override void Accepter(object? sender, RoutedEventArgs e)
	{
		Focus(NavigationMethod.Unspecified, KeyModifiers.None);
		// A null Refus, or a DataContext that is not a PerteViewModel, goes straight to
		// Terminer(true).
		if (DataContext is PerteViewModel vm
			&& vm.Refus is { } msg)
			vm.Erreur = msg;
		else
			Terminer(true);
	}
}
