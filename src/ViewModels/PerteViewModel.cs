using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.ViewModels;

/// <summary>
/// Le motif de perte d'une affaire. Un motif vide est refusé.
/// </summary>
public partial class PerteViewModel(Affaire affaire) : ObservableObject {
  public Affaire Affaire { get; } = affaire;

  public string Titre =>
    Langues.F(T.Aff_PerteTitre, Affaire.Libelle);

  [ObservableProperty] string motif = "";
  /// <summary>
  /// Message shown to the user, separate from Refus, which is computed.
  /// </summary>
  [ObservableProperty] string? erreur;

  /// <summary>Pourquoi ce motif ne serait pas bon — null s'il l'est.</summary>
  public string? Refus =>
    string.IsNullOrWhiteSpace(Motif) ? T.Aff_PerteMotifObligatoire : null;
}
