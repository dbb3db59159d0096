/*
 * Keeps the expenses grid's column visibility in step with its ChantierViewModel. Each DataContext
 * change moves the PropertyChanged handler from the old view model to the new one, then recomputes
 * which columns tagged "ht" or "budget" are visible.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using DalsaLix.Models;
using static DalsaLix.Services.Depenses;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class OngletChantierDepenses : OngletFiche
{
    private ChantierViewModel? suivi;

    public OngletChantierDepenses()
    {
        InitializeComponent();
        DataContextChanged += (_, _) =>
        {
            if (suivi is not null)
            {
                // Unsubscribing the replaced view model stops it from still triggering Colonnes.
                suivi.PropertyChanged -= Change;
            }

            suivi = DataContext as ChantierViewModel;

            if (suivi is not null)
            {
                suivi.PropertyChanged += Change;
            }

            Colonnes();
        };
    }

    private void Change(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only SansTva triggers a refresh, so a later change to EstInterne leaves budget columns
        // unchanged until the DataContext changes.
        if (e.PropertyName == nameof(ChantierViewModel.SansTva))
        {
            Colonnes();
        }
    }

    /// <summary>
    /// Masque les colonnes HT quand Sans TVA est coché, et n'affiche les
    /// colonnes "budget" que pour les chantiers internes.
    /// </summary>
    private void Colonnes()
    {
        foreach (var col in Grille.Columns.Where(c => c.Tag is "ht"))
        {
            // With no view model, the null falls back to false, so HT columns show and budget
            // columns hide.
            col.IsVisible = !(suivi?.SansTva ?? false);
        }

        foreach (var col in Grille.Columns.Where(c => c.Tag is "budget"))
        {
            col.IsVisible = suivi?.EstInterne ?? false;
        }
    }
}
