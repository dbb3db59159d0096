using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels;

/// <summary>Les salariés : liste + filtre chips (Salariés présents ; Sortis ; Tous — sur <see cref="Salarie.EstPresent"/>)
/// + un volet recouvrant la liste quand un salarié est choisi (<see cref="SalarieFiltre"/>), avec sa fiche intégrée (<see cref="Fiche"/>).</summary>
public partial class SalariesViewModel : ViewModelBase
{
    /// <summary><b>Recherche</b> pure : <see cref="OnRechercheChanged"/> ne recompte pas les listes.</summary>
    private bool seulementLaRecherche;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(Titre))]
    private ListeSalaries liste;

    /// <summary>
    /// Titre uses First on this list, so every ListeSalaries value shown must have an entry here or
    /// the title throws.
    /// </summary>
    public IReadOnlyList<ChoixListeSalaries> Listes { get; } =
    [
        new ChoixListeSalaries(ListeSalaries.Presents, T.Sal_ListePresents),
        new ChoixListeSalaries(ListeSalaries.Sortis, T.Sal_ListeSortis),
        new ChoixListeSalaries(ListeSalaries.Tous, T.Sal_ListeTous)
    ];

    public override IEnumerable<string> Filtres => ["Liste"];

    [ObservableProperty, NotifyPropertyChangedFor(nameof(EstVide))]
    private List<Salarie> salaries = [];

    public bool EstVide => Salaries.Count == 0;

    [ObservableProperty]
    private object selection;

    protected override object ASupprimer => Selection;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(EstVoletOuvert)), NotifyPropertyChangedFor(nameof(Titre))]
    private Salarie salarieFiltre;

    public bool EstVoletOuvert => SalarieFiltre != null;

    protected override ViewModelBase FicheIntegree => Fiche;

    public override bool AvecFicheIntegree => true;

    [ObservableProperty]
    private SalarieViewModel fiche;

    /// <summary>Limite aux éléments du salarié du volet, s'il y en a un.</summary>
    public override System.Func<object, bool> Portee => SalarieFiltre is { } s ? DuSalarie(s.Id) : null;

    /// <summary>Ferme le volet, si la fiche intégrée peut être quittée.</summary>
    [RelayCommand]
    private async Task FermerVolet()
    {
        if (!await FicheQuittable()) return;
        SansQuestionDeLigne(() => SalarieFiltre = null);
    }

    /// <summary>Ouvre le salarié du volet en fiche complète, si la fiche intégrée peut être quittée.</summary>
    [RelayCommand]
    private async Task FicheComplete()
    {
        if (SalarieFiltre is not { } s || !await FicheQuittable()) return;
        Fenetres.Ouvrir(s);
    }

    /// <summary>Vrai si la fiche intégrée est absente, non modifiée, ou accepte d'être fermée.</summary>
    private async Task<bool> FicheQuittable()
    {
        if (Fiche is not { } f) return true;
        // Modified must be refreshed before it is read; the question is only asked when something
        // has changed.
        f.VerifierModifie();
        return !f.Modifie || await f.PeutFermer();
    }

    /// <summary>Le titre : la liste choisie, le salarié du volet s'il y en a un, puis la société.</summary>
    public override string Titre => $"{Listes.First(l => l.Valeur == Liste).Nom}{(SalarieFiltre is { } s ? $" — {s.Nom}" : "")} · {Donnees.Societe.Nom}";

    /// <summary>Le salarié précédent / suivant dans la liste.</summary>
    [RelayCommand(CanExecute = nameof(PeutPrecedente))]
    private void LignePrecedente() => AllerAuSalarie(-1);

    [RelayCommand(CanExecute = nameof(PeutSuivante))]
    private void LigneSuivante() => AllerAuSalarie(1);

    private bool PeutPrecedente() => APrecedente(Salaries, SalarieFiltre);

    private bool PeutSuivante() => ASuivante(Salaries, SalarieFiltre);

    /// <summary>Le salarié voisin, dans la liste affichée.</summary>
    private void AllerAuSalarie(int pas)
    {
        // The step is -1 or +1 within the displayed, sorted and filtered rows; the as cast gives
        // null for anything that is not an employee.
        SalarieFiltre = Voisine(Salaries, SalarieFiltre, pas) as Salarie;
        // The list row follows the panel, so the highlighted row matches the record shown.
        Selection = SalarieFiltre;
    }

    /// <summary>Réévalue les commandes de navigation.</summary>
    private void RevoirBoutons()
    {
        LignePrecedenteCommand.NotifyCanExecuteChanged();
        LigneSuivanteCommand.NotifyCanExecuteChanged();
    }

    /// <summary>Le texte de recherche appliqué à la liste.</summary>
    [ObservableProperty]
    private string recherche = "";

    /// <summary>
    /// The default branch covers Tous: every employee, present or departed.
    /// </summary>
    private static IEnumerable<Salarie> Source(ListeSalaries liste) => liste switch
    {
        ListeSalaries.Presents => Donnees.Salaries.Where(s => s.EstPresent),
        ListeSalaries.Sortis => Donnees.Salaries.Where(s => !s.EstPresent),
        _ => Donnees.Salaries
    };

    public override void Rafraichir()
    {
        // Un salarié absent de la liste courante ferme le volet.
        if (SalarieFiltre is { } s && (!Donnees.Salaries.Contains(s) || !Source(Liste).Contains(s)))
            SalarieFiltre = null;
        // A keystroke in the search box sets this flag, so the counts on the chips are left
        // unchanged: typing narrows the rows but never changes how many employees each list holds.
        if (!seulementLaRecherche)
            foreach (ChoixListeSalaries choix in Listes)
                choix.Nombre = Source(choix.Valeur).Count();

        // The search matches on name, tax number, job, email and phone, and rows are ordered by
        // name, which previous/next navigation follows.
        Salaries = Source(Liste)
            .Where(s => ListesViewModel.Correspond(Recherche, s.Nom, s.NumeroFiscal, s.Poste, s.Email, s.Telephone))
            .OrderBy(s => s.Nom).ToList();
        // Resélectionne la ligne du salarié du volet une fois la liste remplacée.
        Dispatcher.UIThread.Post(() => { if (SalarieFiltre is { } s && Salaries.Contains(s) && Selection != s) Selection = s; });
        Fiche?.Rafraichir();
        // The property is raised even when the record instance stays the same, so bindings read it
        // again.
        OnPropertyChanged(nameof(Fiche));
        // The rows have been replaced, so the first and last positions may have changed.
        RevoirBoutons();
        base.Rafraichir();
    }

    /// <summary>Crée un salarié et l'ouvre en fiche complète.</summary>
    [RelayCommand]
    private void Nouveau() => Fenetres.Ouvrir(Donnees.NouveauSalarie());

    /// <summary>La liste imprimable : nom, DNI/NIE, poste, entrée, sortie, téléphone.</summary>
    protected override string HtmlImpression() =>
        $"<h1>{Impression.E(Titre)}</h1><p class=discret>{Impression.Date(System.DateTime.Today)}</p>" +
        Impression.Tableau([T.Commun_Nom, T.Sal_DniNie, T.Sal_Poste, T.Sal_Entree, T.Sal_Sortie, T.Commun_Telephone],
            Salaries.Select(s => new[] { Impression.E(s.Nom), Impression.E(s.NumeroFiscal), Impression.E(s.Poste), Impression.Date(s.DateEntree), Impression.Date(s.DateSortie), Impression.E(s.Telephone) }));

    /// <summary>
    /// Changing the list refreshes it, which closes the panel when the chosen employee does not
    /// belong to the new list.
    /// </summary>
    partial void OnListeChanged(ListeSalaries value) => Rafraichir();

    /// <summary>Une ligne de salarié choisie ouvre le volet.</summary>
    partial void OnSelectionChanged(object value)
    {
        // Only an employee row opens the panel; a null or other selection leaves the panel as it
        // is.
        if (value is Salarie s) SalarieFiltre = s;
        RevoirBoutons();
    }

    partial void OnSalarieFiltreChanged(Salarie oldValue, Salarie newValue)
    {
        // If the embedded record refuses to be left, stop here; the callback given sets both the
        // side-panel employee and the selected row to one employee, keeping the two in step.
        if (!QuitterFicheIntegree(oldValue, newValue, s => { SalarieFiltre = s; Selection = s; })) return;
        // La fiche intégrée le suit ; effacée quand le volet ferme.
        Fiche = Integrer(Fiche, newValue, () => new SalarieViewModel(newValue));
        Fiche?.Rafraichir();
        // Closing the panel also clears the row selection, so the same row can be clicked again to
        // reopen it.
        if (newValue == null) Selection = null;
        RevoirBoutons();
    }

    /// <summary>Le filtre à chaque frappe, sans recompter les listes.</summary>
    partial void OnRechercheChanged(string value) { seulementLaRecherche = true; try { Rafraichir(); } finally { seulementLaRecherche = false; } }
}
