/*
 * Lets the current-account view open a picked grid row by passing the row's wrapped element to the
 * base form handling.
 */
namespace DalsaLix.Views;

using Avalonia.Controls;

public partial class CompteCourantVue : FicheVue
{
    public CompteCourantVue()
    {
        InitializeComponent();
    }

    public override void OuvrirLigneChoisie(DataGrid grille, object ligne)
    {
        // Rows that are not of this line type are ignored, so nothing opens.
        if (ligne is global::DalsaLix.Services.CompteCourant.Ligne choisie)
            base.OuvrirLigneChoisie(grille, choisie.Element);
    }
}
