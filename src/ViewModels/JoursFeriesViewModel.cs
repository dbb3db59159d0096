using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Avalonia.Controls;
using DalsaLix.Services;
using static DalsaLix.Services.Feries;

namespace DalsaLix.ViewModels;

/// <summary>
/// Les jours fériés. Ceux de la LOI sont imposés par le code ; ceux ajoutés
/// ici sont le patron (magasin, ponts…) et on peut en proposer d'autres.
/// C'est ce qui donne LIBERTE aux paies : un jour férié chômé et payé.
/// </summary>
public partial class JoursFeriesViewModel : ObservableObject
{
    /// <summary>
    /// Every holiday of every year, read from the company's JoursFeries code; Texte writes the same
    /// list back, so changes here reach it.
    /// </summary>
    private readonly List<Ferie> tous =
        Feries.Lire(Donnees.Societe.JoursFeries);

    public List<int> Annees { get; }

    [ObservableProperty] private int annee = DateTime.Today.Year;
    [ObservableProperty] private List<Ferie> jours = new();
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SupprimerCommand))]
    private Ferie? selection;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(AjouterCommand))]
    private DateTime? nouvelleDate;
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(AjouterCommand))]
    private string nouveauNom = "";
    [ObservableProperty] private string message = "";

    /// <summary>Code exact des jours fériés déclarés (JoursFeries).</summary>
    public string Texte => Feries.Ecrire(tous);

    public JoursFeriesViewModel()
    {
        // Years already declared plus last year, this year and next year, deduplicated and sorted;
        // a year added later by Ajouter is not inserted here.
        Annees = tous.Select(f => f.Date.Year)
                     .Concat(Enumerable.Range(DateTime.Today.Year - 1, 3))
                     .Distinct().Order().ToList();
        Rafraichir();
    }

    private void Rafraichir()
        => Jours = tous.Where(f => f.Date.Year == Annee).OrderBy(f => f.Date).ToList();

    partial void OnAnneeChanged(int value) => Rafraichir();

    private bool PeutAjouter => NouvelleDate != null && !string.IsNullOrWhiteSpace(NouveauNom);

    [RelayCommand(CanExecute = nameof(PeutAjouter))]
    private void Ajouter()
    {
        var jour = NouvelleDate!.Value.Date;
        // At most one holiday per date: adding on an existing date replaces its name instead of
        // duplicating it.
        tous.RemoveAll(f => f.Date == jour);
        tous.Add(new Ferie(jour, NouveauNom.Trim()));
        // Year is captured before the fields are cleared, then shown so the new day is visible.
        int a = jour.Year;
        NouvelleDate = null;
        NouveauNom = "";
        Annee = a;
        // Called even if Annee did not change, since OnAnneeChanged only fires on a change.
        Rafraichir();
    }

    private bool PeutSupprimer => Selection != null;

    [RelayCommand(CanExecute = nameof(PeutSupprimer))]
    private void Supprimer()
    {
        tous.Remove(Selection!);
        Rafraichir();
    }

    /// <summary>
    /// Jours fériés de l'année d'après Internet. N'ajoute que ceux qui
    /// manquent : on ne change pas, sans le dire, un jour déjà déclaré.
    /// </summary>
    [RelayCommand]
    private async Task Proposer()
    {
        try
        {
            // Proposals whose date is already declared are dropped, so existing names are never
            // overwritten.
            var propositions = (await Feries.Proposer(Annee))
                .Where(p => tous.All(f => f.Date != p.Date)).ToList();
            tous.AddRange(propositions);
            Message = Langues.F(T.Fer_Proposes, propositions.Count, Annee);
        }
        catch (Exception ex) when (ex is System.Net.Http.HttpRequestException
                                     or TaskCanceledException
                                     or System.Text.Json.JsonException)
        {
            // Only network, timeout and JSON failures become a message; any other exception
            // propagates.
            Message = Langues.F(T.Fer_SansInternet, ex.Message);
        }
        // Runs on both paths so the list matches tous after a partial or failed fetch.
        Rafraichir();
    }
}
