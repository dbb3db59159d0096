using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Avalonia.Threading;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>
/// Commandes aux fournisseurs, filtrées par état. Un volet latéral montre la fiche de la
/// commande sélectionnée, sans quitter la liste. "Ouvrir la commande" passe à sa fiche complète.
/// </summary>
public partial class CommandesFournisseursViewModel : ViewModelBase
{
    public const string Toutes = "Toutes";

    public string[] Etats { get; } = [Toutes, .. Donnees.EtatsCommande];

    public override IEnumerable<string> Filtres => new[] { "Etat" };
    public IReadOnlyList<ChoixEtatFactures> Listes
        => field ??= [.. Etats.Select(e => new ChoixEtatFactures(e, Langues.Affichage(e)))];

    /// <summary>Etat affiché.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Titre))]
    public partial string Etat { get; set; } = Toutes;

    /// <summary>Texte de recherche.</summary>
    [ObservableProperty]
    public partial string Recherche { get; set; } = "";

    /// <summary>Commandes affichées.</summary>
    [ObservableProperty]
    public partial List<Commande> Commandes { get; set; } = [];

    /// <summary>Résumé affiché sous le titre.</summary>
    [ObservableProperty]
    public partial string Resume { get; set; } = "";

    /// <summary>Ligne sélectionnée. Son changement ouvre le volet latéral.</summary>
    [ObservableProperty]
    public partial Commande? Selection { get; set; }

    protected override object? ASupprimer => Selection;

    /// <summary>
    /// Limits the window opened from here to orders still in the filtered list.
    /// </summary>
    public override System.Func<object, bool>? Portee
        => (o) => o is Commande c && Commandes.Contains(c);

    /// <summary>
    /// Commande affichée dans le volet latéral, null quand fermé.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EstVoletOuvert), nameof(Titre))]
    public partial Commande? CommandeFiltre { get; set; }

    public bool EstVoletOuvert => CommandeFiltre is not null;

    protected override ViewModelBase? FicheIntegree => Fiche;

    public override bool AvecFicheIntegree => true;

    /// <summary>Fiche complète de la commande sélectionnée, intégrée dans la maquette.</summary>
    [ObservableProperty]
    public partial CommandeViewModel? Fiche { get; set; }

    [RelayCommand]
    private async Task FermerVolet()
    {
        if (!await FicheQuittable()) return;
        SansQuestionDeLigne(() => CommandeFiltre = null);
    }

    [RelayCommand]
    private async Task FicheComplete()
    {
        var c = CommandeFiltre;
        // Nothing opens without a panel order, or when the user keeps the current form.
        if (c is null || !await FicheQuittable()) return;
        Fenetres.Ouvrir(c, Portee);
    }

    private async Task<bool> FicheQuittable()
    {
        var fiche = Fiche;
        if (fiche is null) return true;
        fiche.VerifierModifie();
        // An unchanged form can always be left; a changed one asks through PeutFermer.
        return !fiche.Modifie || await fiche.PeutFermer();
    }

    /// <summary>Titre : l'état filtré, la société et, volet ouvert, le fournisseur et le numéro.</summary>
    public override string Titre
        => Langues.F(T.Tit_CommandesFournisseurs, Etat == Toutes ? "" : " — " + Langues.Affichage(Etat).ToLowerInvariant(),
            Donnees.Societe.Nom)
           + (CommandeFiltre is { } c ? " — " + c.NomTiers + " " + c.Numero : "");

    public override void Rafraichir()
    {
        // The state of each order is read once here, so the counts and the filter below use the
        // same values.
        var etats = Donnees.Commandes.ToDictionary(c => c, c => c.Etat);
        foreach (var choix in Listes)
            choix.Nombre = choix.Valeur == Toutes ? etats.Count : etats.Values.Count(e => e == choix.Valeur);
        Commandes = Donnees.Commandes
            .Where(c => (Etat == Toutes || etats[c] == Etat)
                        && ListesViewModel.Correspond(Recherche, c.Numero, c.NomTiers, c.Designation, c.NomChantier,
                            c.NomCategorie, c.NumerosFactures, Langues.Affichage(etats[c])))
            .OrderBy(c => c.NomTiers).ThenByDescending(c => c.Date)
            .ToList();
        // Orders with a negative amount still to pay count as zero in the remaining total, so
        // overpayments do not lower it.
        Resume = Langues.F(T.Res_Commandes, Commandes.Count, Impression.Euro(Commandes.Sum(c => c.MontantHT)),
            Impression.Euro(Commandes.Sum(c => c.TotalTTC)),
            Impression.Euro(Commandes.Sum(c => System.Math.Max(0, c.ResteAPayer))));
        // A filter or search that hides the order shown in the side panel closes the panel, so it
        // never shows an order absent from the list.
        if (CommandeFiltre is { } filtree && !Commandes.Contains(filtree))
            CommandeFiltre = null;
        // Replace la sélection sur la commande du volet, une fois la liste mise à jour.
        Dispatcher.UIThread.Post(() =>
        {
            // Posted so the grid has taken the new list before the selection is restored; setting
            // it at once could be lost while the list is replaced.
            if (CommandeFiltre is { } filtre && Commandes.Contains(filtre) && Selection != filtre)
                Selection = filtre;
        });
        Fiche?.Rafraichir();
        // Raised even when Fiche is the same object, so the embedded form's bindings update after
        // its refresh.
        OnPropertyChanged(nameof(Fiche));
        base.Rafraichir();
    }

    protected override string HtmlImpression()
        => $"<h1>{Impression.E(Titre)}</h1><p class=discret>{Impression.Date(System.DateTime.Today)} — {Impression.E(Resume)}</p>"
           + Impression.Tableau([T.Commun_Fournisseur, T.Commun_Numero, T.Commun_Date, T.Commun_Designation, T.Commun_Chantier, T.Commun_MontantHT, T.Commun_TotalTTC,
                   T.Chantier_Regle, T.Chantier_ResteAPayer, T.Commun_Factures, T.Commun_Etat],
              Commandes.Select(c => new[]
              {
                  Impression.E(c.NomTiers), Impression.E(c.Numero), Impression.Date(c.Date),
                  Impression.E(c.Designation), Impression.E(c.NomChantier),
                  Impression.Euro(c.MontantHT), Impression.Euro(c.TotalTTC),
                  Impression.Euro(c.DejaPaye), Impression.Euro(c.ResteAPayer),
                  Impression.E(c.NumerosFactures), Impression.E(Langues.Affichage(c.Etat)),
              }));
    partial void OnEtatChanged(string value)
    {
        Rafraichir();
    }

    partial void OnRechercheChanged(string value)
    {
        Rafraichir();
    }

    partial void OnSelectionChanged(Commande? value)
    {
        // A null selection, as when the list is replaced, leaves the panel open; only an explicit
        // close empties it.
        if (value is not null) CommandeFiltre = value;
    }

    /// <summary>Ouvre dans le volet latéral la fiche de la commande choisie, si la fiche en cours peut être quittée.</summary>
    partial void OnCommandeFiltreChanged(Commande? oldValue, Commande? newValue)
    {
        // If the open form cannot be left, the callback puts the previous order back in both the
        // panel and the selection, and nothing else changes.
        if (!QuitterFicheIntegree(oldValue, newValue, c => { CommandeFiltre = c; Selection = c; })) return;
        Fiche = Integrer(Fiche, newValue, () => new(newValue!));
        Fiche?.Rafraichir();
        // Closing the panel also clears the row selection, so choosing the same row again reopens
        // it.
        if (newValue is null) Selection = null;
    }
}
