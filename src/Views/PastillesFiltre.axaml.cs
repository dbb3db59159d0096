using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using System;

namespace DalsaLix.Views
{
	/// <summary>
	/// Filter by pills (e.g. statuses with counts): a listbox whose
	/// items wrap onto several rows, without any scrollbar.
	/// </summary>
	public class PastillesFiltre : ListBox
	{
		/// <summary>
		/// Reusing the ListBox style key keeps the standard ListBox template, which the "pastilles"
		/// class then restyles.
		/// </summary>
		protected override Type StyleKeyOverride => typeof(ListBox);

		public PastillesFiltre()
		{
			Classes.Add("pastilles");
			SelectionMode = SelectionMode.Single;
			// A pill always stays selected: when the selection gets cleared,
			// the previously selected item is selected again.
			SelectionChanged += (_, e) =>
			{
				// Only a cleared selection is undone, and only while the removed item is still in
				// the list, so a removed item is never reselected.
				if (SelectedItem is null
					&& e.RemovedItems is { Count: >= 1 } removed
					&& ItemsView.Contains(removed[0]))
					SelectedItem = removed[0];
			};
			// SelectedValue exposes each item's Valeur, while Nom and Nombre below feed the pill
			// text, so items are expected to carry all three.
			SelectedValueBinding = new Binding("Valeur");
			ItemsPanel = new FuncTemplate<Panel>(() =>
				new WrapPanel { Orientation = Orientation.Horizontal });
			ItemTemplate = new FuncDataTemplate<object>((_, _) =>
			{
				var nom = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
				nom.Bind(TextBlock.TextProperty, new Binding("Nom"));
				var nombre = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
				nombre.Classes.Add("aide");
				nombre.Bind(TextBlock.TextProperty, new Binding("Nombre"));
				return new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6, Children = { nom, nombre } };
			});
			// Wrap the pills onto several rows rather than scrolling.
			ScrollViewer.SetHorizontalScrollBarVisibility(this, ScrollBarVisibility.Disabled);
			// With both scrollbars disabled the WrapPanel gets a bounded width and wraps pills
			// onto new rows instead of growing sideways.
			ScrollViewer.SetVerticalScrollBarVisibility(this, ScrollBarVisibility.Disabled);
		}
	}
}
