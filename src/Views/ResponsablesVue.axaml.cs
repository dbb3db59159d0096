/*
 * View deriving from FicheVue whose constructor only builds its XAML-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class ResponsablesVue : FicheVue
{
    public ResponsablesVue()
    {
        InitializeComponent();
    }
}
