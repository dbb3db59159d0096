/*
 * Avalonia code-behind that only loads its markup onto OngletFiche.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace DalsaLix.Views;

public partial class OngletSalarieIdentite : OngletFiche
{
    /// <summary>
    /// InitializeComponent builds the controls from the paired axaml markup.
    /// </summary>
    public OngletSalarieIdentite() => InitializeComponent();
}
