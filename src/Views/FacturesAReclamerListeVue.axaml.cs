/*
 * Avalonia view deriving from FicheVue; its constructor loads the paired XAML layout.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class FacturesAReclamerListeVue : FicheVue
{
    public FacturesAReclamerListeVue()
    {
        // Named controls from the XAML exist only after this call.
        InitializeComponent();
    }
}
