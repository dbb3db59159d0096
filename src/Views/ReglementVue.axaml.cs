/*
 * Code-behind for a FicheVue-derived view whose constructor loads its Avalonia markup.
 */
using Avalonia.Controls;
using Avalonia.Input;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class ReglementVue : FicheVue
{
    public ReglementVue()
    {
        // Without this call, the controls declared in the markup are never created.
        InitializeComponent();
    }
}
