using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>
/// La grille du planning : les jours de la période en colonnes, et les barres des salariés, par
/// chantier (une section par chantier, une ligne par salarié) ou par salarié (une ligne par
/// salarié, ses barres sur tous les chantiers), avec leurs congés, leurs rendez-vous et les jours
/// chargés au-delà d'une journée. Elle se relit à chaque changement des données jusqu'à
/// <see cref="Detacher"/>.
/// </summary>
public partial class PlanningViewModel : ViewModelBase
{
    private readonly int? responsableId;
    private List<JourEntete>? jours;
    private List<SectionPlanning>? sections;

    /// <param name="chantierId">Le seul chantier montré (onglet d'un chantier).</param>
    /// <param name="salarieId">Le seul salarié montré (onglet d'un salarié).</param>
    /// <param name="verrouille">Grille en lecture seule : ni ciseaux, ni report.</param>
    /// <param name="jours">Le nombre de jours de la période.</param>
    /// <param name="debut">Le premier jour ; le lundi de la semaine en cours à défaut.</param>
    /// <param name="responsableId">Les chantiers dont il est responsable, et ses rendez-vous.</param>
    public PlanningViewModel(int? chantierId = null, int? salarieId = null, bool verrouille = false,
        int jours = 28, DateTime? debut = null, int? responsableId = null)
    {
        ChantierFiltre = chantierId;
        SalarieFiltre = salarieId;
        LectureSeule = verrouille;
        NombreJours = jours;
        Debut = debut?.Date ?? Lundi(DateTime.Today);
        this.responsableId = responsableId;
        Donnees.Modifie += Relire;
        Donnees.Enregistre += Relire;
    }

    /// <summary>Une section par chantier, même sans filtre de chantier.</summary>
    public bool ParChantiers { get; init; }

    [ObservableProperty] public partial int? SalarieFiltre { get; set; }
    [ObservableProperty] public partial int? ChantierFiltre { get; set; }

    public bool LectureSeule { get; }

    /// <summary>Un clic sur une barre la coupe au jour cliqué.</summary>
    [ObservableProperty] public partial bool ModeCiseaux { get; set; }

    [ObservableProperty] public partial DateTime Debut { get; set; }
    [ObservableProperty] public partial int NombreJours { get; set; }
    public DateTime Fin => Debut.AddDays(NombreJours - 1);

    partial void OnSalarieFiltreChanged(int? value) => Rafraichir();
    partial void OnChantierFiltreChanged(int? value) => Rafraichir();
    partial void OnDebutChanged(DateTime value) => Rafraichir();
    partial void OnNombreJoursChanged(int value) => Rafraichir();

    public override string Titre => T.Plan_Titre;

    [RelayCommand(CanExecute = nameof(PeutCouper))]
    private void BasculerCiseaux() => ModeCiseaux = !ModeCiseaux;
    private bool PeutCouper => !LectureSeule;

    [RelayCommand]
    private void PeriodePrecedente() => Debut = Debut.AddDays(-NombreJours);

    [RelayCommand]
    private void PeriodeSuivante() => Debut = Debut.AddDays(NombreJours);

    [RelayCommand]
    private void Aujourdhui() => Debut = Lundi(DateTime.Today);

    private static DateTime Lundi(DateTime jour) => jour.Date.AddDays(-(((int)jour.DayOfWeek + 6) % 7));

    /// <summary>Ouvre la fiche de la barre.</summary>
    public void Ouvrir(Planning barre) => Fenetres.Ouvrir(barre);

    /// <summary>Coupe la barre après <paramref name="dernierJour"/> ; pas quand sa fiche ouverte
    /// porte des modifications non enregistrées.</summary>
    public void Couper(Planning barre, DateTime dernierJour)
    {
        if (LectureSeule) return;
        if (Fenetres.EnModification(barre))
        {
            Fenetres.Informer(T.Plan_EnregistrerAvantCoupe);
            return;
        }
        if (Donnees.CouperPlanning(barre, dernierJour)) Rafraichir();
    }

    /// <summary>La grille cesse de suivre les données (onglet ou volet fermé).</summary>
    public void Detacher()
    {
        Donnees.Modifie -= Relire;
        Donnees.Enregistre -= Relire;
    }

    private void Relire() => Dispatcher.UIThread.Post(Rafraichir);
    private void Relire(IReadOnlyCollection<object> _) => Relire();

    public override void Rafraichir()
    {
        jours = null;
        sections = null;
        OnPropertyChanged(nameof(Fin));
        OnPropertyChanged(nameof(Jours));
        OnPropertyChanged(nameof(Sections));
        base.Rafraichir();
    }

    /// <summary>Les en-têtes des colonnes : un jour chacune.</summary>
    public IReadOnlyList<JourEntete> Jours => jours ??= [.. Enumerable.Range(0, Math.Max(NombreJours, 0))
        .Select(i => Debut.AddDays(i))
        .Select(j => new JourEntete(j, j.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday,
            j == DateTime.Today, Feries.Nom(j)))];

    /// <summary>Les sections de la grille, calculées à la première lecture après un changement.</summary>
    public IReadOnlyList<SectionPlanning> Sections => sections ??= Construire();

    private List<SectionPlanning> Construire()
    {
        var absences = Donnees.Absences.ToList();
        // The bars that cross the period, for the filtered worksite, employee or manager.
        var gerees = responsableId is int r
            ? Donnees.Chantiers.Where(c => c.Gestionnaires.Contains(r)).Select(c => c.Id).ToHashSet()
            : null;
        var barres = Donnees.Plannings.Where(p => p.Du.Date <= Fin && p.Au.Date >= Debut
                && (ChantierFiltre is not int c || p.ChantierId == c)
                && (SalarieFiltre is not int s || p.SalarieId == s)
                && (gerees is null || gerees.Contains(p.ChantierId))
                && Donnees.Salarie(p.SalarieId) is not null)
            .ToList();
        var resultat = new List<SectionPlanning>();
        if (responsableId is int id && Donnees.Responsable(id) is { } responsable)
            resultat.Add(new(null, new(0, 0), [LigneResponsable(responsable)], responsable.Nom));
        if (ParChantiers || ChantierFiltre is not null || responsableId is not null)
        {
            // A filtered worksite keeps its section even with no bar in the period.
            var chantiers = barres.Select(p => (int?)p.ChantierId).Append(ChantierFiltre).Distinct()
                .Select(ch => Donnees.Chantier(ch)).OfType<Chantier>()
                .OrderBy(c => c.NomAvecClient, StringComparer.CurrentCultureIgnoreCase);
            foreach (var chantier in chantiers)
            {
                var siennes = barres.Where(p => p.ChantierId == chantier.Id).ToList();
                resultat.Add(new(chantier, Totaux(Donnees.Plannings.Where(p => p.ChantierId == chantier.Id), absences),
                    [.. siennes.GroupBy(p => p.SalarieId).Select(g => Donnees.Salarie(g.Key)!)
                        .OrderBy(s => s.ToString(), StringComparer.CurrentCultureIgnoreCase)
                        .Select(s => Ligne(s, siennes.Where(p => p.SalarieId == s.Id), true, absences))]));
            }
            return resultat;
        }
        // By employee: those employed during the period, or who have a bar in it.
        var salaries = SalarieFiltre is int seul
            ? Donnees.Salaries.Where(s => s.Id == seul)
            : Donnees.Salaries.Where(s => !(s.DateEntree?.Date > Fin) && !(s.DateSortie?.Date < Debut)
                                          || barres.Any(p => p.SalarieId == s.Id));
        var lignes = salaries.OrderBy(s => s.ToString(), StringComparer.CurrentCultureIgnoreCase)
            .Select(s => Ligne(s, barres.Where(p => p.SalarieId == s.Id), false, absences)).ToList();
        resultat.Add(new(null, Totaux(barres, absences), lignes));
        return resultat;
    }

    /// <summary>Les jours comptés et les heures posées des barres.</summary>
    private static CalculsPlanning.TotauxChantier Totaux(IEnumerable<Planning> barres, List<Absence> absences)
    {
        int jours = 0;
        decimal heures = 0;
        foreach (var p in barres)
        {
            if (Donnees.Salarie(p.SalarieId) is not { } s) continue;
            int n = CalculsPlanning.JoursComptes(p, s, absences).Count();
            jours += n;
            heures += n * p.HeuresParJour;
        }
        return new(jours, heures);
    }

    private int Colonne(DateTime jour) => (jour.Date - Debut).Days;

    /// <summary>La ligne d'un salarié : ses barres en étages, ses absences, ses rendez-vous sous les
    /// barres, et les jours où le planning et les rendez-vous passent une journée de travail.</summary>
    private LignePlanning Ligne(Salarie s, IEnumerable<Planning> siennes, bool parChantier, List<Absence> absences)
    {
        var sesAbsences = absences.Where(a => a.SalarieId == s.Id).ToList();
        var heures = Donnees.Heures.Where(h => h.SalarieId == s.Id && h.Date is not null).ToList();
        var niveaux = new List<int>();   // the last column taken on each level
        var barres = new List<BarrePlanning>();
        foreach (var p in siennes.OrderBy(p => p.Du).ThenByDescending(p => p.Au))
        {
            int debut = Math.Max(Colonne(p.Du), 0), fin = Math.Min(Colonne(p.Au), NombreJours - 1);
            int niveau = niveaux.FindIndex(dernier => dernier < debut);
            if (niveau < 0) { niveau = niveaux.Count; niveaux.Add(fin); } else niveaux[niveau] = fin;
            var comptes = CalculsPlanning.JoursComptes(p, s, sesAbsences).Select(Colonne).ToHashSet();
            var reportees = heures.Where(h => h.PlanningId == p.Id || h.ChantierId == p.ChantierId)
                .Select(h => Colonne(h.Date!.Value)).Where(c => c >= debut && c <= fin).ToHashSet();
            var chomees = Enumerable.Range(debut, fin - debut + 1).Where(c => !comptes.Contains(c)).ToHashSet();
            var libelle = parChantier ? p.Notes.Split('\n')[0].Trim() : p.NomChantier;
            barres.Add(new(p, debut, fin - debut + 1, niveau, libelle, p.ChantierId,
                p.Du.Date < Debut, p.Au.Date > Fin, reportees, chomees));
        }
        var plages = sesAbsences.Where(a => a.Du.Date <= Fin && a.Au.Date >= Debut)
            .Select(a => (Debut: Math.Max(Colonne(a.Du), 0), Fin: Math.Min(Colonne(a.Au), NombreJours - 1)))
            .Select(a => new PlageAbsence(a.Debut, a.Fin - a.Debut + 1)).ToList();
        var notes = Donnees.Notes.Where(n => n.SalarieIds.Contains(s.Id)).ToList();
        // Every bar of the employee counts towards the day's load, whatever the section shows.
        var charge = Donnees.Plannings.Where(p => p.SalarieId == s.Id && p.Du.Date <= Fin && p.Au.Date >= Debut)
            .SelectMany(p => CalculsPlanning.JoursComptes(p, s, sesAbsences).Select(j => (Jour: j, p.HeuresParJour)))
            .GroupBy(x => x.Jour).ToDictionary(g => g.Key, g => g.Sum(x => x.HeuresParJour));
        var surcharge = Jours.Select((j, c) => (j.Date, c))
            .Where(x => charge.GetValueOrDefault(x.Date) + CalculsPlanning.HeuresRendezVous(s.Id, x.Date, notes) > CalculsHeures.HeuresParJour)
            .Select(x => x.c).ToHashSet();
        var (rendezVous, etages) = RendezVous(notes, Math.Max(niveaux.Count, 1));
        return new(s, s.ToString(), barres, plages, surcharge, etages, rendezVous);
    }

    /// <summary>La ligne d'un responsable : ses rendez-vous seuls.</summary>
    private LignePlanning LigneResponsable(Responsable r)
    {
        var (rendezVous, etages) = RendezVous(
            Donnees.Notes.Where(n => n.ResponsableId == r.Id || n.ResponsableIds.Contains(r.Id)), 0);
        return new(null, r.Nom, [], [], new HashSet<int>(), Math.Max(etages, 1), rendezVous, r);
    }

    /// <summary>Les rendez-vous qui comptent dans la période, empilés par jour sous les
    /// <paramref name="base"/> premiers étages ; rend aussi le nombre d'étages de la ligne.</summary>
    private (List<RendezVousPlanning>, int) RendezVous(IEnumerable<NoteSuivi> notes, int @base)
    {
        var places = notes.Where(n => n.RdvCompte && n.DateAction is { } d && d.Date >= Debut && d.Date <= Fin)
            .GroupBy(n => Colonne(n.DateAction!.Value))
            .SelectMany(g => g.OrderBy(n => n.HeureRdv).Select((n, i) => new RendezVousPlanning(n, g.Key, @base + i,
                $"{n.RdvTexte} {n.Resume}".Trim(), n.ChantierId ?? 0)))
            .ToList();
        return (places, places.Count == 0 ? @base : places.Max(x => x.Niveau) + 1);
    }

    protected override string HtmlImpression() =>
        $"<h1>{Impression.E(Titre)}</h1><p>{Impression.Date(Debut)} – {Impression.Date(Fin)}</p>"
        + string.Concat(Sections.Select(s =>
            ((s.Titre ?? s.Chantier?.NomAvecClient) is { } titre ? $"<h2>{Impression.E(titre)}</h2>" : "")
            + Impression.Tableau([T.Heu_Salarie, T.Commun_Chantier, T.Abs_Du, T.Abs_Au, T.Plan_HeuresParJour],
                s.Lignes.SelectMany(l => l.Barres.Select(b => new[]
                {
                    Impression.E(l.Titre), Impression.E(b.Planning.NomChantier), Impression.Date(b.Planning.Du),
                    Impression.Date(b.Planning.Au), b.Planning.HeuresParJour.ToString("0.##"),
                })))));
}
