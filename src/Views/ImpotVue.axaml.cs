/*
 * Code-behind for an Avalonia view, derived from FicheVue, that loads its XAML layout when
 * constructed.
 */
using CommunityToolkit.Mvvm.Input;
using Avalonia.Controls;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class ImpotVue : FicheVue
{
    public ImpotVue()
    {
        InitializeComponent();
    }
}
