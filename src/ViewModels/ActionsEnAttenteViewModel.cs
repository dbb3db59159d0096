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
/// Les actions en attente, en deux variantes selon l'entrée de menu : « mes actions »
/// (celles de l'identité déclarée) ; « toutes les actions », filtrable par responsable.
/// </summary>
public partial class ActionsEnAttenteViewModel : ViewModelBase
{
    /// <summary>« mes actions » quand vrai, « toutes les actions » sinon.</summary>
    public bool Miennes { get; }

    /// <summary>Vrai pour « toutes les actions ».</summary>
    public bool Toutes => !Miennes;

    [ObservableProperty]
    private List<NoteSuivi> lignes = new();

    [ObservableProperty]
    private NoteSuivi? selection;

    /// <summary>La note dont la fiche est en volet, null s'il n'y en a pas.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EstVoletOuvert))]
    private NoteSuivi? noteFiltre;

    public bool EstVoletOuvert => NoteFiltre != null;
    protected override ViewModelBase? FicheIntegree => Fiche;
    public override bool AvecFicheIntegree => true;

    [ObservableProperty]
    private NoteSuiviViewModel? fiche;

    /// <summary>Les responsables déclarés, triés par nom.</summary>
    [ObservableProperty]
    private List<Responsable> responsables = new();

    /// <summary>Le responsable dont on veut voir les actions ; null = toutes. Sans effet dans « mes actions ».</summary>
    [ObservableProperty]
    private Responsable? filtreResponsable;

    public ActionsEnAttenteViewModel(bool miennes)
    {
        Miennes = miennes;
    }

    protected override object? ASupprimer => Selection;

    /// <summary>« Mes actions » sans identité déclarée : rien à lister, un bandeau renvoie au réglage.</summary>
    public bool SansIdentite => Miennes && ReglagesCrm.MoiId == null;

    /// <summary>« Toutes les actions » garde un titre sans marque de filtre : le filtre vit dans le commutateur.</summary>
    public override string Titre => Miennes
        ? Langues.F(T.Tit_MesActions, Donnees.Responsable(ReglagesCrm.MoiId ?? 0) is { } moi ? $" — {moi}" : "")
        : T.Menu_ToutesActions;

    /// <summary>Le niveau de l'action à la date donnée.</summary>
    public static string NiveauAction(NoteSuivi n, DateTime aujourdhui) => n.NiveauLe(aujourdhui);

    /// <summary>
    /// Rebuilds the owner list and the pending actions, keeping the side pane consistent with what
    /// is listed.
    /// </summary>
    public override void Rafraichir()
    {
        var tous = Donnees.Responsables.OrderBy(r => r.Nom).ToList();
        // The owner list is replaced only on a real change, so the picker's current choice is not
        // reset on every refresh.
        if (!tous.SequenceEqual(Responsables))
            Responsables = tous;

        // In "my actions" the declared identity wins; otherwise a null filter lists every owner.
        var pour = Miennes ? ReglagesCrm.MoiId : FiltreResponsable?.Id;
        // Vue personnelle sans identité : rien à lister, le bandeau renvoie au réglage.
        Lignes = SansIdentite
            ? new List<NoteSuivi>()
            : Donnees.Notes
                .Where(n => n.EnAttente && (pour == null || n.ResponsableIds.Contains(pour.Value)))
                .OrderBy(n => n.DateAction)
                .ThenBy(n => n.NomRattachement)
                .ToList();
        // A note no longer pending drops out of the list, so its pane is closed.
        if (NoteFiltre is { } ouverte && !Lignes.Contains(ouverte))
            NoteFiltre = null;
        // Posted so the selection is restored after the list control has taken the new rows.
        Dispatcher.UIThread.Post(() =>
        {
            // La note ouverte reste sélectionnée dans la liste.
            if (NoteFiltre is { } ouverte && Lignes.Contains(ouverte) && !ReferenceEquals(Selection, ouverte))
                Selection = ouverte;
        });
        Fiche?.Rafraichir();
        OnPropertyChanged(nameof(Fiche));
        OnPropertyChanged(nameof(SansIdentite));
        base.Rafraichir();
    }

    [RelayCommand]
    private void ToutVoir() => FiltreResponsable = null;

    /// <summary>
    /// Referme le volet, si la fiche peut être quittée.
    /// </summary>
    [RelayCommand]
    private async Task FermerVolet()
    {
        if (!await FicheQuittable())
            return;
        // Closing the pane must not ask about leaving the current row again; that check just
        // happened.
        SansQuestionDeLigne(() => NoteFiltre = null);
    }

    /// <summary>Ouvre la fiche complète de la note du volet.</summary>
    [RelayCommand]
    private async Task FicheComplete()
    {
        if (NoteFiltre is not { } note || !await FicheQuittable())
            return;
        Fenetres.Ouvrir(note);
    }

    /// <summary>Vrai quand on peut s'éloigner de la note intégrée.</summary>
    private async Task<bool> FicheQuittable()
    {
        if (Fiche is not { } fiche)
            return true;
        fiche.VerifierModifie();
        // Unsaved edits need confirmation before the embedded form is left.
        return !fiche.Modifie || await fiche.PeutFermer();
    }

    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    internal async Task Cloturer(NoteSuivi? note)
    {
        var cible = note ?? Selection;
        if (cible == null)
            return;
        // Clôturer la note ouverte dans le volet la referme.
        if (ReferenceEquals(cible, NoteFiltre))
        {
            // If the user keeps editing, the note is not closed at all.
            if (!await FicheQuittable())
                return;
            SansQuestionDeLigne(() => NoteFiltre = null);
        }
        await RendezVousEnvoi.Cloturer(cible);
        Rafraichir();
    }

    protected override string HtmlImpression()
        => $"<h1>{Impression.E(Titre)}</h1><p class=discret>{Impression.Date(DateTime.Today)}</p>"
           + Impression.Tableau(new[] { T.Attente_DateAction, T.Commun_Rattachement, T.Tab_Note, T.Responsable_Pluriel, T.Attente_AvertiLe },
               Lignes.Select(n => new[] { Impression.Date(n.DateAction), Impression.E(n.NomRattachement), Impression.E(n.Resume), Impression.E(n.NomsResponsables), Impression.Date(n.AvertiLe) }));

    /// <summary>
    /// Selecting a row opens it in the pane; a null selection leaves the pane as it is.
    /// </summary>
    partial void OnSelectionChanged(NoteSuivi? value)
    {
        if (value != null) NoteFiltre = value;
    }

    partial void OnNoteFiltreChanged(NoteSuivi? oldValue, NoteSuivi? newValue)
    {
        // Changer de note pendant l'édition : la fiche intégrée doit d'abord pouvoir être quittée.
        if (!QuitterFicheIntegree(oldValue, newValue, n => { NoteFiltre = n; Selection = n; }))
            return;

        Fiche = Integrer(Fiche, newValue, () => new NoteSuiviViewModel(newValue));
        Fiche?.Rafraichir();
        // Closing the pane also clears the selection so the same row can be reopened.
        if (newValue == null)
            Selection = null;
    }

    partial void OnFiltreResponsableChanged(Responsable? value) => Rafraichir();
}
