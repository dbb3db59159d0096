/*
 * Code-behind for a view derived from OngletFiche that loads its XAML layout when constructed.
 */
using Avalonia.Controls;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class OngletAffaireActeurs : OngletFiche
{
    public OngletAffaireActeurs()
    {
        this.InitializeComponent(loadXaml: true);
    }
}
