/*
 * Avalonia host contract that exposes DataContext, validates input, and opens grid rows by tap or
 * by choice.
 */
using Avalonia.Controls;
using Avalonia.Input;

namespace DalsaLix.Views;

public interface IHoteFiche
{
    object DataContext { get; }
    void ValiderSaisie();
    void OuvrirLigne(object sender, TappedEventArgs e);
    void OuvrirLigneChoisie(DataGrid grille, object ligne);
}
