/*
 * Circular initials badge built as a Border around a single TextBlock. Setting Initiales copies
 * the text into that child through OnPropertyChanged, and Grande adds or removes the "grand" style
 * class.
 */
using Avalonia;
using Avalonia.Controls;

namespace DalsaLix.Views
{
	/// <summary>
	/// Circular avatar displaying initials; the "grand" class
	/// (see <see cref="Grande"/>) selects the larger style.
	/// </summary>
	public class Avatar : Border
	{
		public static readonly StyledProperty<string?> InitialesProperty =
			AvaloniaProperty.Register<Avatar, string?>(nameof(Initiales));

		public string? Initiales
		{
			get => GetValue(InitialesProperty);
			set => SetValue(InitialesProperty, value);
		}

		public bool Grande
		{
			get => Classes.Contains("grand");
			set => Classes.Set("grand", value);
		}

		/// <summary>
		/// Returning Border makes Border styles apply, so the look comes from the "avatar" and
		/// "grand" classes.
		/// </summary>
		protected override System.Type StyleKeyOverride => typeof(Border);

		private readonly TextBlock texte = new TextBlock();

		public Avatar()
		{
			Classes.Add("avatar");
			Child = texte;
		}

		protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
		{
			base.OnPropertyChanged(change);
			if (change.Property == InitialesProperty)
				texte.Text = Initiales;
		}
	}
}
