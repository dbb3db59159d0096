/*
 * Avalonia code-behind for a FicheVue-derived view that only loads its XAML.
 */
using Avalonia.Controls;
using DalsaLix.Models;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class DemandesPrixVue : FicheVue
{
    public DemandesPrixVue()
    {
        // Builds the controls from XAML; they are absent before this call.
        InitializeComponent();
    }
}
