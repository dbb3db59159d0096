/*
 * Development-mode pill whose label mirrors Texte, which defaults to T.Dev_Bandeau. The
 * constructor copies the initial value once the markup is loaded, and later changes arrive through
 * OnPropertyChanged.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace DalsaLix.Views
{
	/// Pill announcing the development mode.
	public partial class PastilleDev : Border
	{
		public static readonly StyledProperty<string> TexteProperty =
			AvaloniaProperty.Register<PastilleDev, string>(nameof(Texte), T.Dev_Bandeau);

		public string Texte
		{
			get => GetValue(TexteProperty);
			set => SetValue(TexteProperty, value);
		}

		public PastilleDev()
		{
			InitializeComponent();
			Etiquette.Text = Texte;
		}

		protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			// The null check skips changes raised before Etiquette has been assigned.
			if (e.Property == TexteProperty && Etiquette is not null)
				Etiquette.Text = Texte;
		}
	}
}
