using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>
/// La fiche d'un responsable — son volet intégré, ou sa fenêtre pour la voir
/// à part. Sa fiche actuelle, ses notes de suivi et son planning, avec les
/// actions en attente de ses notes.
/// </summary>
public partial class ResponsableViewModel : ViewModelBase
{
    /// <summary>Le responsable que montre cette vue — le même objet que dans la grille.</summary>
    public Responsable Responsable { get; }

    public ResponsableViewModel(Responsable responsable)
    {
        Responsable = responsable;
        // The record opens on page 1 of the record menu rather than page 0.
        IndexMenu = 1;
        Notes = new List<NoteSuivi>();
    }

    public override object? Element => Responsable;

    protected override object NouvelleFiche() => Donnees.NouveauResponsable();

    /// <summary>L'index de la page des actions dans le menu de fiche.</summary>
    public const int MenuActions = 3;

    /// <summary>La grande page affichée dans la fiche.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(LibelleNouveau))]
    private int _indexMenu;

    /// <summary>
    /// On the actions page the New button creates a follow-up action instead of a new guardian.
    /// </summary>
    public string LibelleNouveau => IndexMenu == MenuActions ? T.Note_NouvelleAction : T.Responsable_Nouveau;
    // ---------------------------------------------------------------- Notes

    /// <summary>
    /// Les notes de suivi du responsable, les plus récentes d'abord.
    /// </summary>
    [ObservableProperty]
    private List<NoteSuivi> _notes;

    /// <summary>Le planning du responsable, créé à la première demande.</summary>
    public PlanningViewModel Planning => _planning ??= new PlanningViewModel(null, null, true, 14, null, Responsable.Id);
    private PlanningViewModel? _planning;

    /// <summary>
    /// Avant l'enregistrement : le nom est débarrassé de ses espaces.
    /// </summary>
    protected override Task<bool> PeutEnregistrer()
    {
        // The trimmed name is written back to the shared guardian object, so the list shows it
        // too; raising the change lets bindings on Responsable re-read the name.
        Responsable.Nom = Responsable.Nom.Trim();
        OnPropertyChanged(nameof(Responsable));
        return Task.FromResult(true);
    }
    public override void Rafraichir()
    {
        // Les notes du responsable et les actions dépliées de sa fiche,
        // les plus récentes d'abord.
        Notes = Donnees.NotesDuResponsable(Responsable.Id)
                                .Union(Responsable.ActionsDepliees)
                                .OrderByDescending(n => n.Date).ThenByDescending(n => n.Id)
                                .ToList();
        base.Rafraichir();
    }

    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private async Task NouvelleNote()
    {
        // A guardian not yet saved has no stored record to attach a note to, so the user is told
        // to save first.
        if (Donnees.EstNeuve(Responsable))
        {
            await Fenetres.Informer(T.ChVM_Enregistrez);
            return;
        }
        Fenetres.Ouvrir(Donnees.NouvelleNote(null, null, null, Responsable.Id));
    }

    // -------------------------------------------------------------- Fenêtre à part

    /// <summary>Le titre de la fenêtre.</summary>
    public override string Titre => Langues.F(T.Tit_Responsable, Responsable);

    protected override string HtmlImpression()
        => $"<h1>{Impression.E(Responsable.ToString())}</h1><p class=discret>{Langues.F(T.Imp_FicheResponsable, Impression.Date(DateTime.Today))}</p>"
         + $"<p>{Impression.E(Responsable.Email)}</p>"
         + (Notes.Count == 0 ? ""
            : "<h2>" + T.Imp_ActionsSuivi + "</h2>"
              + Impression.Tableau(
                    new[] { T.Commun_Date, T.Tab_Note, T.Suivi_ProchaineAction, T.Rdv_Titre, T.Suivi_Cloturee },
                    Notes.Select(n => new[] { Impression.Date(n.Date), Impression.E(n.Texte), Impression.Date(n.DateAction), Impression.E(n.RdvTexte), n.Cloturee ? T.Commun_Oui : "" })));
}
