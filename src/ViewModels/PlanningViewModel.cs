/*
 * Planning view models: a form that edits one planning bar, the window that hosts the planning
 * grid, and the records that describe the grid. Checkbox rows share the form's idsCoches set and
 * call back CochesChangees, which ties Barre.SalarieId to the first ticked employee by name.
 * Before the first save the form can tick several employees, and Sauver stores the bar once per
 * ticked employee. After that the bar edits a single employee. The property setters write straight
 * into Barre and raise notifications for the totals and lists that depend on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>Une case à cocher dans un choix multi de salariés.</summary>
public class ChoixSalarieBarre : ObservableObject
{
    /// <summary>
    /// The ids set is held by reference, so every row built from the same form reads and writes the
    /// form's own set of ticked employees.
    /// </summary>
    public ChoixSalarieBarre(Salarie salarie, HashSet<int> ids, Action changement)
    {
        Salarie = salarie;
        idsCoches = ids;
        this.changement = changement;
    }

    HashSet<int> idsCoches;
    Action changement;

    /// <summary>Le salarié de la case.</summary>
    public Salarie Salarie { get; }
    public string Libelle => Salarie.ToString();

    public bool Coche
    {
        get => idsCoches.Contains(Salarie.Id);
        set
        {
            // Returning early when nothing changes keeps the set untouched and skips the
            // notification and the callback.
            if (value == Coche) return;
            if (value) idsCoches.Add(Salarie.Id); else idsCoches.Remove(Salarie.Id);
            OnPropertyChanged(nameof(Coche));
            // The callback runs after the set is updated, so the form recomputes from the new
            // ticks.
            changement();
        }
    }
}

/// <summary>Fiche d'une barre du planning : salarié(s), chantier, période et heures par jour.</summary>
public partial class PlanningBarreViewModel : ViewModelBase
{
    /// <summary>Salariés cochés à la création.</summary>
    readonly HashSet<int> idsCoches = new();

    public PlanningBarreViewModel(Planning barre)
    {
        Barre = barre;
        DateCoupe = barre.Du;
        // An id of 0 means no employee, so nothing is ticked at the start.
        if (barre.SalarieId != 0) idsCoches.Add(barre.SalarieId);
        Photographier();
    }
    public Planning Barre { get; }
    public override object Element => Barre;
    /// <summary>
    /// Uses the new-bar label while unsaved or when the stored name is empty.
    /// </summary>
    public override string Titre =>
        Langues.F(T.Plan_Barre_Titre, !Enregistree || Barre.NomSalarie == "" ? T.Plan_NouvelleBarre : Barre.NomSalarie);

    /// <summary>
    /// The blank form keeps the current employee and site but resets both dates to today.
    /// </summary>
    protected override object NouvelleFiche() =>
        Donnees.NouveauPlanning(Barre.SalarieId, Barre.ChantierId, DateTime.Today, DateTime.Today);

    /// <summary>Pas sur un chantier fermé.</summary>
    public bool Modifiable => PeutEcrire && Donnees.Chantier(Barre.ChantierId) is not { Ouvert: false };
    /// <summary>Pas encore enregistrée : le formulaire propose plusieurs salariés.</summary>
    public bool Enregistree => Barre.Version > 0;

    public override void Rafraichir()
    {
        base.Rafraichir();
        // Enregistree depends on Barre.Version, which a refresh can change, so bindings must be
        // told.
        OnPropertyChanged(nameof(Enregistree));
    }

    /// <summary>
    /// Adds the current employee to those of the start day, so a selection stays listed even when
    /// that employee does not appear for the day. The list is sorted by name, ignoring case.
    /// </summary>
    public List<Salarie> Salaries =>
        [.. CalculsHeures.SalariesDuJour(Donnees.Salaries, Barre.Du)
            .Union(Salarie == null ? Array.Empty<Salarie>() : [Salarie])
            .OrderBy(x => x.Nom, StringComparer.CurrentCultureIgnoreCase)];
    /// <summary>Les cochés, triés par nom.</summary>
    List<Salarie> Coches => [.. Donnees.Salaries.Where(s => idsCoches.Contains(s.Id))
        .OrderBy(x => x.Nom, StringComparer.CurrentCultureIgnoreCase)];

    /// <summary>
    /// Each read builds new row objects. The union with Coches keeps ticked employees visible after
    /// a date change drops them from Salaries.
    /// </summary>
    public List<ChoixSalarieBarre> ChoixSalaries =>
        [.. Salaries.Union(Coches).OrderBy(s => s.Nom, StringComparer.CurrentCultureIgnoreCase)
            .Select(s => new ChoixSalarieBarre(s, idsCoches, CochesChangees))];

    void CochesChangees()
    {
        // La barre reste rattachée à un salarié : le premier coché, ou aucun si tout est décoché.
        Barre.SalarieId = Coches.FirstOrDefault()?.Id ?? 0;
        OnPropertyChanged(nameof(Salaries));
        OnPropertyChanged(nameof(Salarie));
        OnPropertyChanged(nameof(TotalBarre));
    }

    /// <summary>
    /// Barre itself carries the first ticked employee, so that id is excluded from the others. For
    /// example, with Dupont and Martin ticked, Barre goes to Dupont and Martin is passed as the
    /// extra employee.
    /// </summary>
    protected override bool Sauver()
    {
        if (!Enregistree)
            return Donnees.EnregistrerPourSalaries(Barre, Coches.Where(s => s.Id != Barre.SalarieId));
        return base.Sauver();
    }
    /// <summary>
    /// The bar's current site stays in the list even if closed, so the selection can still display
    /// it.
    /// </summary>
    public List<Chantier> Chantiers => [.. Donnees.Chantiers
        .Where(c => c.Ouvert || c.Id == Barre.ChantierId)
        .OrderBy(c => c.NomAvecClient, StringComparer.CurrentCultureIgnoreCase)];

    public Salarie? Salarie
    {
        get => Donnees.Salarie(Barre.SalarieId);
        set
        {
            // A null from the picker is ignored, so clearing the control never clears the bar.
            if (value == null) return;
            Barre.SalarieId = value.Id;
            OnPropertyChanged(nameof(Salarie));
            OnPropertyChanged(nameof(TotalBarre));
            OnPropertyChanged(nameof(Titre));
        }
    }
    public Chantier? Chantier
    {
        get => Donnees.Chantier(Barre.ChantierId);
        set
        {
            if (value == null) return;
            Barre.ChantierId = value.Id;
            OnPropertyChanged(nameof(Chantier));
        }
    }
    public DateTime? Du
    {
        get => Barre.Du;
        // Un début après la fin pousse la fin au même jour.
        set { if (value is not DateTime v) return;
            if (Barre.Au.Date < v.Date) { Barre.Au = v.Date; OnPropertyChanged(nameof(Au)); }
            Barre.Du = v.Date; OnPropertyChanged(nameof(Du)); OnPropertyChanged(nameof(TotalBarre));
            // Salaries are filtered by the start day, so both employee lists must refresh.
            OnPropertyChanged(nameof(Salaries)); OnPropertyChanged(nameof(ChoixSalaries)); }
    }
    public DateTime? Au
    {
        get => Barre.Au;
        set { if (value is not DateTime v) return; Barre.Au = v.Date; OnPropertyChanged(nameof(Au)); OnPropertyChanged(nameof(TotalBarre)); }
    }
    public decimal? HeuresParJour
    {
        get => Barre.HeuresParJour;
        // An empty field is stored as 0 hours.
        set { Barre.HeuresParJour = value ?? 0; OnPropertyChanged(nameof(HeuresParJour)); OnPropertyChanged(nameof(TotalBarre)); }
    }
    public bool WeekEnd
    {
        get => Barre.WeekEnd;
        set { Barre.WeekEnd = value; OnPropertyChanged(nameof(WeekEnd)); OnPropertyChanged(nameof(TotalBarre)); }
    }

    /// <summary>Total de la barre : jours (une entrée par salarié compte pour le sien) et heures.</summary>
    public string TotalBarre
    {
        get
        {
            // A saved bar counts only its own employee. A new bar counts each ticked one. For
            // example, 2 ticked employees with 5 counted days each and 7.5 hours give 10 days and
            // 75 hours.
            var salaries = Enregistree
                ? Salarie is { } s ? new List<Salarie> { s } : new List<Salarie>()
                : Coches;
            int jours = salaries.Sum(x => CalculsPlanning.JoursComptes(Barre, x, Donnees.Absences).Count());
            return Langues.F(T.Plan_TotalBarre, jours, (jours * Barre.HeuresParJour).ToString("0.##"));
        }
    }

    // ---- Couper la barre ----------------------------------------------------
    // La barre est coupée à partir de DateCoupe.

    public DateTime? DateCoupe { get; set; }

    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    async Task Couper()
    {
        // The lambda returns a prompt text only when there are unsaved changes, and returns null
        // otherwise.
        if (!await EnregistreeAvantAction(() => { VerifierModifie(); return Modifie ? T.Plan_EnregistrerAvantCoupe : null; })) return;
        // Stops when no cut date is set or the cut is refused.
        if (DateCoupe is not DateTime du || !Donnees.CouperPlanning(Barre, du)) return;
        // The cut shortens this bar, so the end date and total are re-read.
        Photographier(); OnPropertyChanged(nameof(Au)); OnPropertyChanged(nameof(TotalBarre));
    }

    /// <summary>
    /// Text values go through Impression.E before being placed in the HTML.
    /// </summary>
    protected override string HtmlImpression() =>
        $"<h1>{Impression.E(Titre)}</h1><p>{Impression.E(Barre.NomChantier)}<br>{Impression.Date(Barre.Du)} – {Impression.Date(Barre.Au)}<br>{Impression.E(TotalBarre)}</p>";
}

public partial class PlanningFenetreViewModel(bool parChantiers) : ViewModelBase
{
    /// <summary>
    /// The grid is built read-only when the user cannot write.
    /// </summary>
    public PlanningViewModel Planning { get; } = new(default, default, !PeutEcrire) { ParChantiers = parChantiers };
    public override string Titre => T.Plan_Titre;
    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    void Nouveau() => Fenetres.Ouvrir(Donnees.NouveauPlanning(Planning.SalarieFiltre ?? 0, Planning.ChantierFiltre ?? 0, DateTime.Today, DateTime.Today));

    /// <summary>Ouvre la fenêtre de report du planning.</summary>
    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    void Reporter() => Fenetres.Afficher(new ReportPlanningViewModel());

    /// <summary>
    /// Detaches the grid when the window closes.
    /// </summary>
    public override void Ferme() => Planning.Detacher();
    /// <summary>
    /// The grid is refreshed before the base refresh.
    /// </summary>
    public override void Rafraichir() { Planning.Rafraichir(); base.Rafraichir(); }

    protected override string HtmlImpression() => $"<h1>{Impression.E(Titre)}</h1>";
}

/// <summary>Un en-tête de colonne de la grille planning.</summary>
public record JourEntete(DateTime Date, bool WeekEnd, bool Aujourdhui, string Ferie = null);

/// <summary>Une barre posée sur la grille : son planning, sa colonne, son étendue, sa ligne,
/// et si elle est coupée avant ou après.</summary>
public record BarrePlanning(Planning Planning, int Colonne, int Etendue, int Niveau,
    string Libelle, int Couleur, bool CoupeeAvant, bool CoupeeApres, IReadOnlySet<int> ColonnesReportees, IReadOnlySet<int> ColonnesChomees = null);
