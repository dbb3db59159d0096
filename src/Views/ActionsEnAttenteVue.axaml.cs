/*
 * Avalonia code-behind for a FicheVue view that only loads its markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class ActionsEnAttenteVue : FicheVue
{
    /// <summary>
    /// InitializeComponent builds the controls declared in the matching markup.
    /// </summary>
    public ActionsEnAttenteVue() => InitializeComponent();
}
