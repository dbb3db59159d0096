/*
 * Shows units filtered by the search text and sorted by name, rebuilding the list whenever the
 * search changes; the selection is what gets deleted, and printing renders the same filtered list
 * as a one-column table.
 */
using System.Collections.Generic;
using System.Linq;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels;

public partial class UnitesViewModel : ViewModelBase
{
    [ObservableProperty] private List<Unite> unites = [];
    [ObservableProperty] private Unite? selection;
    [ObservableProperty] private string recherche = "";

    protected override object? ASupprimer => Selection;
    public override string Titre => T.Tit_Unites;

    public override void Rafraichir()
    {
        // A fresh list each time gives the generated setter a new reference, so views bound to
        // Unites are notified.
        Unites = Donnees.Unites
            .Where(x => ListesViewModel.Correspond(Recherche, x.Nom))
            .OrderBy(x => x.Nom)
            .ToList();
        base.Rafraichir();
    }

    partial void OnRechercheChanged(string value) => Rafraichir();

    [RelayCommand]
    private void Nouveau() => Services.Fenetres.Ouvrir(Donnees.NouvelleUnite());

    protected override string HtmlImpression() =>
        $"<h1>{T.Tit_Unites}</h1><p class=discret>{Impression.Date(System.DateTime.Today)}</p>"
        + Impression.Tableau([T.Commun_Nom], Unites.Select(x => new[] { Impression.E(x.Nom) }));
}
