/*
 * Avalonia view deriving from OngletFiche whose code-behind only loads its XAML layout.
 */
using DalsaLix.Models; using DalsaLix.ViewModels; using DalsaLix.Services; using Avalonia.Controls; using Avalonia.Input;
namespace DalsaLix.Views;
public partial class OngletTiersDevis : OngletFiche
{
    /// <summary>
    /// Named controls from the XAML stay unset until InitializeComponent has run.
    /// </summary>
    public OngletTiersDevis() { InitializeComponent(); }
}
