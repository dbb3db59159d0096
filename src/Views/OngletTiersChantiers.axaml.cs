/*
 * Avalonia code-behind for a view derived from OngletFiche; its constructor only builds the paired
 * AXAML layout.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Input;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class OngletTiersChantiers : OngletFiche
{
    public OngletTiersChantiers()
    {
        InitializeComponent();
    }
}
