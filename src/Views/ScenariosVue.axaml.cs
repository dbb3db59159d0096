/*
 * Avalonia view code-behind; its constructor builds the controls declared in its XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Input;
using DalsaLix.Models;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class ScenariosVue : FicheVue
{
    public ScenariosVue()
    {
        InitializeComponent();
    }
}
