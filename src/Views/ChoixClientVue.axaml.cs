/*
 * Code-behind for the client selection sheet; its constructor only loads the sheet's markup
 * through InitializeComponent.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// Sélection du client.
/// </summary>
public partial class ChoixClientVue : FeuilleVue
{
    public ChoixClientVue()
    {
        InitializeComponent();
    }
}
