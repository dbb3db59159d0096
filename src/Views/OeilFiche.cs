using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using DalsaLix.Services;
using System;
using Avalonia.Controls.Primitives;

namespace DalsaLix.Views
{
	/// Attached property listed-record controls can use for their eye preview.
	public abstract class OeilFiche
	{
		/// The record opened by the eye button, or null when the control is empty.
		public static readonly AttachedProperty<object> FicheProperty =
			AvaloniaProperty.RegisterAttached<TextBox, object>("Fiche", typeof(OeilFiche));

		/// <summary>
		/// Registering the change handler in the static constructor means every TextBox that gets a
		/// Fiche value has its eye button placed or refreshed, including when the value goes back
		/// to null.
		/// </summary>
		static OeilFiche()
		{
			FicheProperty.Changed.AddClassHandler<TextBox>((t, _) => Poser(t));
		}

		public static object GetFiche(TextBox t) => t.GetValue(FicheProperty);

		public static void SetFiche(TextBox t, object valeur) => t.SetValue(FicheProperty, valeur);

		/// Small eye button creating a fresh view for the provided record.
		public static Button Bouton(Func<object?> fiche)
		{
			var b = new Button
			{
				Focusable = false,      // on ne vole pas le focus à la liste
				Classes = { "oeilListe" },
				Content = new PathIcon { Data = Application.Current?.FindResource("IconeVoir") as Geometry },
				[ToolTip.TipProperty] = T.Commun_Ouvrir,
				[Avalonia.Automation.AutomationProperties.NameProperty] = T.Commun_Ouvrir
			};
			// The record is read through the delegate at click time, so the button opens whatever
			// record is current rather than the one present when it was built.
			b.Click += (_, _) => Fenetres.VoirCommand.Execute(fiche());
			return b;
		}

		/// The default eye button on the right is changed to the record's button (hiding itself if read access is missing).
		private static void Poser(TextBox t)
		{
			// An existing eye button is reused, so repeated record changes update its visibility
			// instead of stacking new buttons; any other right-side content is replaced.
			if (t.InnerRightContent is not Button b || !b.Classes.Contains("oeilListe"))
				t.InnerRightContent = b = Bouton(() => GetFiche(t));
			// The button is hidden when the current record cannot be viewed, so an empty or
			// unreadable record shows no eye.
			b.IsVisible = Fenetres.PeutVoir(GetFiche(t));
		}
	}
}
