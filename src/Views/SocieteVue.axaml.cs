/*
 * Avalonia view deriving from FicheVue, whose constructor only loads its paired markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class SocieteVue : FicheVue
{
    public SocieteVue()
    {
        // Builds the controls declared in the paired AXAML file.
        InitializeComponent();
    }
}
