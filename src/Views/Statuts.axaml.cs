using Avalonia;
using Avalonia.Controls;
using System;

namespace DalsaLix.Views
{
	/// <summary>
	/// Coloured status pill: shows Texte (hidden when empty) and takes
	/// the style class named by Code when that code is one of Codes;
	/// the class style tints background, border and text.
	/// </summary>
	public class PastilleStatut : Border
	{
		public static readonly StyledProperty<string?> TexteProperty =
			AvaloniaProperty.Register<PastilleStatut, string?>(nameof(Texte));

		public static readonly StyledProperty<string?> CodeProperty =
			AvaloniaProperty.Register<PastilleStatut, string?>(nameof(Code));

		// One style class per known code; an unknown code gets no class.
		private static readonly string[] Codes =
			{ "client", "prospect", "perdu", "ouverte",
			  "signee", "cloturee", "attente", "alerte" };

		public string? Texte
		{
			get => GetValue(TexteProperty);
			set => SetValue(TexteProperty, value);
		}

		public string? Code
		{
			get => GetValue(CodeProperty);
			set => SetValue(CodeProperty, value);
		}

		/// <summary>
		/// The Border style key keeps the plain border template, while the "pastille" class and
		/// code classes carry the look.
		/// </summary>
		protected override Type StyleKeyOverride => typeof(Border);

		private readonly TextBlock libelle = new TextBlock();

		public PastilleStatut()
		{
			Classes.Add("pastille");
			Child = libelle;
			IsVisible = false;
		}

		protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
		{
			base.OnPropertyChanged(change);
			if (change.Property == TexteProperty)
			{
				libelle.Text = Texte;
				// A null or empty Texte hides the pill, matching the hidden state it starts in.
				IsVisible = !string.IsNullOrEmpty(Texte);
			}
			else if (change.Property == CodeProperty)
				foreach (var c in Codes)
					Classes.Set(c, c == Code);
		}
	}
}
