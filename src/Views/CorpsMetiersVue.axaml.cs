/*
 * Code-behind for an Avalonia view derived from FicheVue; its constructor only builds the
 * markup-defined controls.
 */
using Avalonia.Controls;
using Avalonia.Input;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class CorpsMetiersVue : FicheVue
{
    public CorpsMetiersVue()
    {
        InitializeComponent();
    }
}
