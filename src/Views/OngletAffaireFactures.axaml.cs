/*
 * Avalonia view class extending OngletFiche whose constructor only loads its markup-defined
 * controls.
 */
using System.Text.Json;
using Avalonia.Controls;
using Avalonia.Input;
using DalsaLix.Models;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class OngletAffaireFactures : OngletFiche
{
    public OngletAffaireFactures()
    {
        // Builds the controls declared in the paired AXAML markup before they are used.
        InitializeComponent();
    }
}
