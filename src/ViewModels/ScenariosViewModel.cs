using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels;

/// <summary>
/// Barre latérale des scénarios – chacun est un jeu d'hypothèses pour la simulation.
/// </summary>
public partial class ScenariosViewModel : ViewModelBase
{
    public ScenariosViewModel()
    {
    }

    protected override ViewModelBase? FicheIntegree => Fiche;
    public override bool AvecFicheIntegree => true;

    public override string Titre
        => T.Tit_Scenarios + (ScenarioFiltre is { } s ? " — " + s.Nom : "");

    /// <summary>La ligne sélectionnée.</summary>
    protected override object? ASupprimer => Selection;

    [ObservableProperty]
    public partial object? Selection { get; set; }

    partial void OnSelectionChanged(object? value)
    {
        // Only a Scenario opens the panel; any other selected object leaves ScenarioFiltre as it
        // is.
        if (value is Scenario scenario) ScenarioFiltre = scenario;
    }

    /// <summary>Le scénario ouvert dans le volet, avec sa fiche intégrée.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(EstVoletOuvert), nameof(Titre))]
    public partial Scenario? ScenarioFiltre { get; set; }

    public bool EstVoletOuvert => ScenarioFiltre != null;

    [ObservableProperty]
    public partial ScenarioViewModel? Fiche { get; set; }

    partial void OnScenarioFiltreChanged(Scenario? oldValue, Scenario? newValue)
    {
        // When the embedded sheet refuses to let go (unsaved changes kept), the callback puts
        // ScenarioFiltre and Selection back on the old scenario, and the steps below are skipped.
        if (!QuitterFicheIntegree(oldValue, newValue, x => { ScenarioFiltre = x; Selection = x; })) return;
        Fiche = Integrer(Fiche, newValue, () => new ScenarioViewModel(newValue!));
        Fiche?.Rafraichir();
        // Retour à la liste : aucune ligne ne reste en surbrillance.
        if (newValue == null) Selection = null;
    }

    [RelayCommand]
    private async Task FermerVolet()
    {
        if (!await FicheQuittable()) return;
        // The sheet has already been checked by FicheQuittable, so the panel closes without a
        // second question.
        SansQuestionDeLigne(() => ScenarioFiltre = null);
    }

    /// <summary>Ouvre la fiche du scénario en cours dans une fenêtre propre.</summary>
    [RelayCommand]
    private async Task FicheComplete()
    {
        // Without an open scenario there is nothing to show in a window; a refused exit keeps the
        // sheet embedded.
        if (ScenarioFiltre is not { } scenario || !await FicheQuittable()) return;
        Fenetres.Ouvrir(scenario, null, false);
    }

    /// <summary>Palier commun aux autres sorties de la fiche intégrée.</summary>
    private async Task<bool> FicheQuittable()
    {
        var vm = Fiche;
        if (vm == null) return true;
        vm.VerifierModifie();
        // An unchanged sheet quits without asking; VerifierModifie runs first so Modifie reflects
        // the latest edits.
        return !vm.Modifie || await vm.PeutFermer();
    }

    [ObservableProperty]
    public partial string Recherche { get; set; } = "";
    partial void OnRechercheChanged(string value) => Rafraichir();

    [ObservableProperty, NotifyPropertyChangedFor(nameof(EstVide))]
    public partial List<Scenario> Scenarios { get; set; } = new();

    public bool EstVide => Scenarios.Count == 0;

    /// <summary>
    /// Réinitialise le volet si le scénario a été supprimé, resynchronise la sélection
    /// de la liste, puis met à jour la fiche intégrée.
    /// </summary>
    public override void Rafraichir()
    {
        // A scenario deleted elsewhere closes the panel first, so the filtered list below is never
        // rebuilt around a scenario that no longer exists.
        if (ScenarioFiltre is { } filtre && !Donnees.Scenarios.Contains(filtre))
            ScenarioFiltre = null;
        Scenarios = Donnees.Scenarios.Where(x => ListesViewModel.Correspond(Recherche, new[] { x.Nom, x.Notes })).OrderBy(x => x.Nom).ToList();
        // Posted to the UI thread so the list control has taken the new Scenarios list before the
        // selection is set again; setting it at once could target rows the list no longer shows.
        Dispatcher.UIThread.Post(() =>
        {
            if (ScenarioFiltre is { } courant && Scenarios.Contains(courant) && Selection != courant)
                Selection = courant;
        });
        Fiche?.Rafraichir();
        // Raised even when Fiche is the same instance, so bindings on the embedded sheet read it
        // again.
        OnPropertyChanged(nameof(Fiche));
        base.Rafraichir();
    }

    [RelayCommand]
    private void Nouveau() => Fenetres.Ouvrir(Donnees.NouveauScenario(), null, false);

    protected override string HtmlImpression() =>
        $"<h1>{Impression.E(Titre)}</h1><p class=discret>{Impression.Date(DateTime.Today)}</p>"
        + Impression.Tableau([T.Commun_Nom, T.Sim_Hypotheses, T.Commun_Notes],
            Scenarios.Select(x => new[] { Impression.E(x.Nom), x.Hypotheses.Count.ToString(), Impression.E(x.Notes) }));
}

/// <summary>
/// Une fiche de scénario : un jeu d'hypothèses nommé. S'affiche à part entière en section
/// (depuis la barre latérale), ou dans sa propre fenêtre.
/// </summary>
public class ScenarioViewModel : ViewModelBase
{
    public ScenarioViewModel(Scenario scenario)
    {
        Scenario = scenario;
    }

    public Scenario Scenario { get; }

    public override object Element => Scenario;
    protected override object? NouvelleFiche() => Donnees.NouveauScenario();

    HypotheseEdition? edition;
    /// <summary>
    /// Built on first use and then kept, so every access edits the same Hypotheses collection.
    /// </summary>
    public HypotheseEdition Edition => edition ??= new(Scenario.Hypotheses);

    public override string Titre => Langues.F(T.Tit_Scenario, Scenario.Nom);

    protected override Task<bool> PeutEnregistrer()
    {
        // Names are saved without leading or trailing spaces; the notification refreshes bindings
        // to the trimmed name.
        Scenario.Nom = Scenario.Nom.Trim();
        OnPropertyChanged(nameof(Scenario));
        return Task.FromResult(true);
    }

    /// <summary>Marque les hypothèses restées sans effet sur les mouvements prévus.</summary>
    public override void Rafraichir()
    {
        // Movements are forecast from today with the current sources; a hypothesis is flagged when
        // it changes none of them.
        var sources = TresorerieViewModel.Sources(false);
        var mouvements = Tresorerie.Calculer(sources, DateTime.Today, null, false).Mouvements;
        foreach (var h in Scenario.Hypotheses)
            h.SansEffet = Simulation.SansEffet(h, mouvements, sources);
        base.Rafraichir();
    }

    protected override string HtmlImpression() =>
        $"<h1>{Impression.E(Titre)}</h1><p class=discret>{Impression.Date(DateTime.Today)}</p><p>{Impression.E(Scenario.Notes)}</p>"
        + Impression.Tableau([T.Commun_Type, T.Sim_Libelle, T.Sim_Resume],
            Scenario.Hypotheses.Select(h => new[] { Impression.E(Simulation.NomType(h.Type)), Impression.E(h.Libelle), Impression.E(Simulation.Resume(h)) }));
}
