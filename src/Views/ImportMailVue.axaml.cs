using Avalonia.Input;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// Envoi de fichiers à importer par e-mail : liste des fichiers,
/// double-clic pour les ouvrir.
/// </summary>
public partial class ImportMailVue : FicheVue
{
    public ImportMailVue()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Called on a grid double-click; rows that are not ImportMailViewModel.Fichier are ignored, so
    /// an empty click opens nothing.
    /// </summary>
    public override void OuvrirLigneChoisie(Avalonia.Controls.DataGrid grille, object? ligne)
    {
        if (ligne is ImportMailViewModel.Fichier fichier)
        {
            Plateforme.OuvrirFichier(fichier.Chemin);
        }
    }
}
