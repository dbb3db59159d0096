using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DalsaLix;

namespace DalsaLix.Views;

/// <summary>
/// La bande « Version de développement ».
/// </summary>
public partial class BandeauDev : Border
{
    /// <summary>
    /// The label text is set after InitializeComponent, since Etiquette only exists once the markup
    /// has loaded.
    /// </summary>
    public BandeauDev()
    {
        InitializeComponent();
        Etiquette.Text = T.Dev_Bandeau;
    }
}
