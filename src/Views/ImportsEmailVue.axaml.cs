/*
 * Opening a chosen row shows its linked record in a window; the OK handler marks the imports as
 * seen, then closes the view.
 */
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class ImportsEmailVue : FicheVue
{
    public ImportsEmailVue() { InitializeComponent(); }

    public override void OuvrirLigneChoisie(Avalonia.Controls.DataGrid grille, object ligne)
    {
        // Rows of another type or without a linked record are ignored.
        if (ligne is ImportsEmailViewModel.Ligne l && l.Fiche is { } f)
            Fenetres.Ouvrir(f);
    }

    private void Ok(object sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        (DataContext as ImportsEmailViewModel)?.MarquerVus();
        // Closing happens even when the data context is not the expected view model.
        Fermer();
    }
}
