/*
 * Avalonia view derived from OngletFiche whose construction only loads its paired markup.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using DalsaLix;
 
namespace DalsaLix.Views;
 
public partial class OngletCommandePdf : OngletFiche
{
    public OngletCommandePdf()
    {
        // Builds the controls declared in the matching .axaml file.
        InitializeComponent();
    }
}
