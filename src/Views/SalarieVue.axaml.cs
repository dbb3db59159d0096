/*
 * Code-behind for an Avalonia view extending FicheVue with its XAML.
 */
using Avalonia.Controls;

namespace DalsaLix.Views;

public partial class SalarieVue : FicheVue
{
    public SalarieVue()
    {
        // Builds the controls declared in the paired markup.
        InitializeComponent();
    }
}
