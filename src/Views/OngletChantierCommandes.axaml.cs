/*
 * Avalonia view code-behind whose constructor only loads its paired markup file.
 */
namespace DalsaLix.Views;

public partial class OngletChantierCommandes : OngletFiche
{
    public OngletChantierCommandes() { InitializeComponent(); }
}
