/*
 * Lists contact origins filtered by a search text, and provides the record view for one origin.
 * Every change to Recherche calls Rafraichir. Rafraichir rebuilds the list from the stored
 * origins, sorted by name, and the current selection is what a delete acts on. The record view
 * trims the name before each save.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using static DalsaLix.Services.Donnees;
using static DalsaLix.Services.Fenetres;

namespace DalsaLix.ViewModels;

/// <summary>Liste des origines de contact. Une origine peut être supprimée.</summary>
public partial class OriginesViewModel : ViewModelBase {
  [ObservableProperty] List<OrigineContact> origines = [];

  [ObservableProperty]
  OrigineContact? selection;

  [ObservableProperty]
  string recherche = "";

  /// <summary>
  /// Refilters on every change of the search text.
  /// </summary>
  partial void OnRechercheChanged(string value) => Rafraichir();

  /// <summary>
  /// Null when nothing is selected.
  /// </summary>
  protected override object? ASupprimer => Selection;
  public override string Titre => T.Tit_Origines;

  [RelayCommand]
  void Nouveau() => Ouvrir(NouvelleOrigine());

  public override void Rafraichir() {
    // A new list is built each time, so the property change is always raised.
    Origines = Donnees.Origines.Where(x => ListesViewModel.Correspond(Recherche, x.Nom))
      .OrderBy(x => x.Nom).ToList();
    base.Rafraichir();
  }

  protected override string HtmlImpression() =>
    $"<h1>{T.Tit_Origines}</h1><p class=discret>{Impression.Date(System.DateTime.Today)}</p>{
      Impression.Tableau([T.Commun_Nom], Origines.Select(x => new[] { Impression.E(x.Nom) }))}";
}

/// <summary>Fiche d'une origine de contact.</summary>
public class OrigineViewModel(OrigineContact origine) : ViewModelBase {
  public OrigineContact Origine { get; } = origine;
  public override object Element => Origine;
  protected override object NouvelleFiche() => NouvelleOrigine();

  protected override Task<bool> PeutEnregistrer() {
    // Assumes Nom is not null, and the trimmed value is what gets saved.
    Origine.Nom = Origine.Nom.Trim();
    // Re-announced so that bindings show the trimmed name.
    OnPropertyChanged(nameof(Origine));
    return Task.FromResult(true);
  }

  public override string Titre => Langues.F(T.Tit_Origine, Origine);

  protected override string HtmlImpression() =>
    $"<h1>{Impression.E(Origine.ToString())}</h1><p class=discret>{Langues.F(T.Imp_FicheOrigine, Impression.Date(System.DateTime.Today))}</p>";
}
