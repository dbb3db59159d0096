/*
 * Avalonia view code-behind extending FicheVue; its constructor only loads the paired XAML markup.
 */
using Avalonia.Controls;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class ScenarioVue : FicheVue
{
    public ScenarioVue()
    {
        InitializeComponent();
    }
}
