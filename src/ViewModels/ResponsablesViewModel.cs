using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.Views;

namespace DalsaLix.ViewModels;

public partial class ResponsablesViewModel : ViewModelBase
{
    /// <summary>Les responsables scolaires, triés par nom — filtrés par la recherche.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(EstVide))]
    private List<Responsable> _responsables = new();

    public bool EstVide => Responsables.Count == 0;

    /// <summary>
    /// Le responsable sélectionné dans la liste — le lien qui le transforme en fiche.
    /// Même règle que les élèves : objet et non id entier, pour que la
    /// sélection revienne seule quand on ferme le volet.
    /// </summary>
    [ObservableProperty]
    private object? _selection;

    /// <summary>
    /// Le responsable ouvert en fiche, s'il y en a un. Posé par la sélection
    /// de la liste ou par le lien depuis la fiche d'un élève.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(EstVoletOuvert), nameof(Titre))]
    private Responsable? _responsableFiltre;

    partial void OnSelectionChanged(object? value)
    {
        // A null or non-guardian selection leaves the open guardian alone; only closing the panel
        // clears the filter.
        if (value is Responsable r) ResponsableFiltre = r;
    }

    /// <summary>
    /// Il y a une fiche à montrer — sinon la grille reprend toute la largeur.
    /// </summary>
    public bool EstVoletOuvert => ResponsableFiltre != null;

    protected override ViewModelBase? FicheIntegree => Fiche;

    /// <summary>
    /// Les responsables passent par le volet intégré de la fenêtre.
    /// </summary>
    public override bool AvecFicheIntegree => true;

    /// <summary>
    /// La fiche du responsable ouvert, créée à sa sélection (voir
    /// <see cref="OnResponsableFiltreChanged"/>) — même modèle que les fiches de
    /// la grille (voir <see cref="EleveViewModel"/>) : le volet intégré prend en
    /// charge chargement, enregistrement, suppression et changement d'onglet.
    /// </summary>
    [ObservableProperty]
    private ResponsableViewModel? _fiche;

    /// <summary>
    /// Ce que la commande Supprimer (F8) supprime — le responsable sélectionné
    /// dans la liste, pas celui du volet.
    /// </summary>
    protected override object? ASupprimer => Selection;

    /// <summary>La croix du volet : on le ferme avec le responsable.</summary>
    [RelayCommand]
    private async Task FermerVolet()
    {
        if (!await FicheQuittable()) return;
        // Clearing the filter passes through OnResponsableFiltreChanged, which would ask again
        // about the changes already confirmed here.
        SansQuestionDeLigne(() => ResponsableFiltre = null);
    }

    /// <summary>
    /// Le bouton « Ouvrir la fiche » : le responsable passe dans une fenêtre
    /// à part.
    /// </summary>
    [RelayCommand]
    private async Task FicheComplete()
    {
        // The unsaved changes check comes second so closing nothing never asks; a refused prompt
        // leaves the side panel as it was.
        if (ResponsableFiltre is not { } r || !await FicheQuittable()) return;
        Fenetres.Ouvrir(r);
    }

    /// <summary>
    /// Vrai si la fiche ouverte peut quitter (proposition d'enregistrer
    /// si des modifications y attendent). Les mêmes vérifications sont repassées
    /// dans <see cref="OnResponsableFiltreChanged"/>, au lien vers un autre
    /// responsable — voir <see cref="ViewModelBase.QuitterFicheIntegree"/>.
    /// </summary>
    private async Task<bool> FicheQuittable()
    {
        if (Fiche == null) return true;
        // Modifie may lag behind the bound fields until it is recomputed here, so it is refreshed
        // before being read.
        Fiche.VerifierModifie();
        return !Fiche.Modifie || await Fiche.PeutFermer();
    }

    [ObservableProperty]
    private string _recherche = "";

    partial void OnRechercheChanged(string value) => Rafraichir();

    public override string Titre => T.Tit_Responsables + (ResponsableFiltre != null ? $" — {ResponsableFiltre}" : "");

    public override void Rafraichir()
    {
        // Le responsable ouvert en fiche, s'il a été supprimé dans une autre
        // fenêtre : plus de filtre ni de volet.
        if (ResponsableFiltre is { } r && !Donnees.Responsables.Contains(r)) ResponsableFiltre = null;
        Responsables = Donnees.Responsables
                                .Where(x => ListesViewModel.Correspond(Recherche, x.Nom, x.Email))
                                .OrderBy(x => x.Nom)
                                .ToList();
        // Comme les élèves (voir ElevesViewModel.Rafraichir) : la sélection
        // peut revenir sur du vide quand la grille est remontée. On la
        // reconduit un tour plus tard, sur la grille à jour.
            Dispatcher.UIThread.Post(() =>
            {
                // The check runs a dispatcher turn later, so the guardian may have been closed or
                // filtered out meanwhile; reassigning only when the reference differs avoids a
                // needless selection change event.
                if (ResponsableFiltre is { } r && Responsables.Contains(r) && !ReferenceEquals(Selection, r))
                    Selection = r;
            });
        Fiche?.Rafraichir();
        // Raised even when Fiche is unchanged so bindings on the side panel re-read its refreshed
        // contents.
        OnPropertyChanged(nameof(Fiche));
        base.Rafraichir();
    }

    /// <summary>Crée un responsable en mémoire et l'ouvre tout de suite en fiche.</summary>
    [RelayCommand]
    private void Nouveau() => Fenetres.Ouvrir(Donnees.NouveauResponsable());

    protected override string HtmlImpression()
        => $"<h1>{Impression.E(Titre)}</h1><p class=discret>{Impression.Date(DateTime.Today)}</p>"
         + Impression.Tableau(new[] { T.Commun_Nom, T.Commun_Email },
                              Responsables.Select(x => new[] { Impression.E(x.Nom), Impression.E(x.Email) }));

    /// <summary>
    /// QuitterFicheIntegree returning false means the change was refused; the callback restores the
    /// old guardian in both the filter and the selection so the list and the side panel stay in
    /// step.
    /// </summary>
    partial void OnResponsableFiltreChanged(Responsable? oldValue, Responsable? newValue)
    {
        // On quitte la fiche du responsable (après confirmation s'il a des
        // modifications à lui). Si l'on revient en arrière, l'ancien filtre
        // réécrit dans les DEUX champs.
        if (!QuitterFicheIntegree(oldValue, newValue, r =>
        {
            ResponsableFiltre = r;
            Selection = r;
        })) return;

        // Le ResponsableViewModel du volet naît, est changé ou tombe — voir Integrer.
        var ancienne = Fiche;
        Fiche = Integrer(Fiche, newValue, () => new ResponsableViewModel(newValue!));
        // Le volet se fermant, on arrête son planning.
        if (!ReferenceEquals(ancienne, Fiche)) ancienne?.Planning.Detacher();
        Fiche?.Rafraichir();
        // Clearing the selection when the panel closes keeps the grid from showing a highlighted
        // guardian that has no panel.
        if (newValue == null) Selection = null;
    }
}
