/*
 * Avalonia view derived from FicheVue that only loads its markup.
 */
using Avalonia;
using DalsaLix.ViewModels;

using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;


namespace DalsaLix.Views;

public partial class DevisClientsVue : FicheVue
{
    /// <summary>
    /// InitializeComponent builds the controls declared in the paired XAML file.
    /// </summary>
    public DevisClientsVue() => InitializeComponent();
}
