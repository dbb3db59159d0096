/*
 * Shows article categories filtered by the search text and sorted by name, and rebuilds the list
 * whenever the search changes; the selected category is what deletion acts on, and printing
 * renders the current filtered list as a dated table.
 */
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>Catégories des articles</summary>
public partial class CategoriesViewModel : ViewModelBase {
    [ObservableProperty] private List<Categorie> categories = [];
    [ObservableProperty] private Categorie? selection;
    [ObservableProperty] private string recherche = "";

    protected override object? ASupprimer => Selection;
    public override string Titre => T.Tit_Categories;

    public override void Rafraichir() {
        // A new list is assigned each time, so the generated setter sees a different reference and
        // notifies the view.
        Categories = Donnees.Categories
            .Where(c => ListesViewModel.Correspond(Recherche, c.Nom))
            .OrderBy(c => c.Nom)
            .ToList();
        base.Rafraichir();
    }

    /// <summary>
    /// Each change of the search text filters the list again.
    /// </summary>
    partial void OnRechercheChanged(string value) => Rafraichir();

    [RelayCommand]
    private void Nouveau() => Fenetres.Ouvrir(Donnees.NouvelleCategorie());

    /// <summary>
    /// Prints the list as last filtered, so the page matches the screen.
    /// </summary>
    protected override string HtmlImpression()
        => $"""
            <h1>{T.Tit_Categories}</h1><p class=discret>{Impression.Date(System.DateTime.Today)}</p>{Impression.Tableau(new[] { T.Commun_Nom }, Categories.Select(c => new[] { Impression.E(c.Nom) }))}
            """;
}
