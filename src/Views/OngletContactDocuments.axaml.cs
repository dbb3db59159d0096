/*
 * Code-behind whose only work is loading its paired Avalonia markup when constructed.
 */
namespace DalsaLix.Views;

public partial class OngletContactDocuments : OngletFiche
{
    public OngletContactDocuments()
    {
        InitializeComponent();
    }
}
