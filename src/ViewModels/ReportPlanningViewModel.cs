/*
 * Turns the hours planned in the schedule into entered hours over a date range, for one worksite
 * or all of them. ReportPlanningViewModel gets the rows from CalculsPlanning.LignesAReporter and
 * wraps each one in a LigneReportVm. Ticks and hour edits from the previous rows carry over,
 * matched by bar id and day. Each row calls Compter when it changes, so the footer count and total
 * stay current. Reporter writes the ticked rows through Donnees.Reporter and then rebuilds the
 * rows.
 */
using System.Collections.Generic;
using System.Linq;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using static DalsaLix.Services.CalculsPlanning;

namespace DalsaLix.ViewModels;

/// <summary>Une ligne du tableau de report, cochable à chaque clic, les heures ajustables à la main.</summary>
public class LigneReportVm : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    readonly System.Action surChange;
    bool cochee;
    decimal? heures;

    public LigneReportVm(LigneReport ligne, System.Action change, LigneReportVm? avant = null)
    {
        surChange = change;
        Ligne = ligne;
        // A locked row is never ticked. Otherwise the previous row's state wins over the computed
        // default.
        cochee = !ligne.Verrouillee && (avant?.Cochee ?? ligne.Cochee);
        heures = avant?.Heures ?? ligne.Prevu;
    }

    public LigneReport Ligne { get; }
    public bool Modifiable => !Ligne.Verrouillee;

    public string Jour => Ligne.Jour.ToString("ddd dd/MM", System.Globalization.CultureInfo.CurrentUICulture).TrimEnd('.');
    public string NomSalarie => Ligne.Barre.NomSalarie;
    public string NomChantier => Ligne.Barre.NomChantier;

    public bool Cochee
    {
        get => cochee;
        // Ticking a locked row still stores false. When SetProperty sees no change, the event is
        // raised anyway so the bound checkbox snaps back. The callback runs in both cases.
        set { if (!SetProperty(ref cochee, value && Modifiable)) OnPropertyChanged(); surChange(); }
    }

    public decimal? Heures
    {
        get => heures;
        // ASavoir reads Heures, so it is notified too.
        set { if (!SetProperty(ref heures, value)) return; OnPropertyChanged(nameof(ASavoir)); surChange(); }
    }

    public string ASavoir => Ligne.Motif switch
    {
        MotifReport.DejaSaisi => T.Rep_DejaSaisi,
        MotifReport.ChantierFerme => T.Rep_ChantierFerme,
        MotifReport.SansTaux => T.Rep_SansTaux,
        _ => Heures != Ligne.Prevu ? T.Rep_Corrige : ""
    };
}

/// <summary>Un chantier du menu de report, "Tous chantiers" en tête de liste.</summary>
public record ChoixChantierReport(Chantier? Chantier, string Nom)
{
    public override string ToString() => Nom;
}

/// <summary>Reporter en heures saisies les heures prévues au planning sur une période, d'un clic.</summary>
public partial class ReportPlanningViewModel : ViewModelBase
{
    readonly System.DateTime aujourdhui;
    readonly bool pret;
    System.DateTime? au;

    public ReportPlanningViewModel(int? chantierId = null, System.DateTime? aujourdhui = null)
    {
        this.aujourdhui = (aujourdhui ?? System.DateTime.Today).Date;
        // Goes back to the Monday of the current week. Sunday gives (0+6)%7 = 6 days back, and
        // Wednesday gives (3+6)%7 = 2.
        Du = this.aujourdhui.AddDays(-(((int)this.aujourdhui.DayOfWeek + 6) % 7));
        Au = this.aujourdhui;

        // Le chantier déjà ouvert dans la vue, tous chantiers par défaut.
        Chantiers = new() { new(null, T.Rep_TousChantiers) };
        Chantiers.AddRange(Donnees.Chantiers.OrderBy(c => c.NomAvecClient, System.StringComparer.CurrentCultureIgnoreCase)
            .Select(c => new ChoixChantierReport(c, c.NomAvecClient)));
        ChoixChantier = Chantiers.FirstOrDefault(c => c.Chantier?.Id == chantierId) ?? Chantiers[0];

        // Until this point, setting Du, Au and ChoixChantier above calls Rafraichir, which returns
        // at once. The rows are computed only once, here.
        pret = true;
        Rafraichir();
    }

    public override string Titre => T.Rep_Titre;

    /// <summary>"Tous chantiers" en premier, puis la liste alphabétique.</summary>
    public List<ChoixChantierReport> Chantiers { get; }
    public Chantier? Chantier => ChoixChantier?.Chantier;

    [ObservableProperty] System.DateTime? du;
    [ObservableProperty] private ChoixChantierReport choixChantier;
    [ObservableProperty] private List<LigneReportVm> lignes = new();
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Pied))] private int nombreCoches;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Pied))] private decimal totalCoche;

    partial void OnDuChanged(System.DateTime? value) => Rafraichir();
    partial void OnChoixChantierChanged(ChoixChantierReport value) => Rafraichir();

    public string Pied => Langues.F(T.Rep_Pied, NombreCoches, TotalCoche.ToString("0.##"));

    /// <summary>La fin de période ne dépasse jamais aujourd'hui.</summary>
    public System.DateTime? Au
    {
        get => au;
        // A date after today is replaced by today, and the time part is dropped. The event is
        // always raised so the picker shows the clamped value.
        set { SetProperty(ref au, value is { Date: var d } && d > aujourdhui ? aujourdhui : value?.Date); OnPropertyChanged(); Rafraichir(); }
    }

    public override void Rafraichir()
    {
        if (!pret) return;
        // The key matches the one used below to hand each new row its predecessor's tick and
        // hours.
        var avant = Lignes.ToDictionary(l => (l.Ligne.Barre.Id, l.Ligne.Jour));
        var (d, a) = (Du, Au);
        // Only plannings with Version above 0 are used. If either date is empty, the list is
        // empty.
        Lignes = d is { } ddu && a is { } dau
            ? CalculsPlanning.LignesAReporter(ddu, dau, aujourdhui, Chantier?.Id,
                Donnees.Plannings.Where(p => p.Version > 0), Donnees.Salaries, Donnees.Absences,
                Donnees.Heures, Donnees.Chantiers)
                .Select(l => new LigneReportVm(l, Compter, avant.GetValueOrDefault((l.Barre.Id, l.Jour)))).ToList()
            : new();
        // The rows were replaced, so the footer must be recounted.
        Compter();
        base.Rafraichir();
    }

    void Compter()
    {
        NombreCoches = Lignes.Count(l => l.Cochee);
        // A ticked row with no hours adds 0.
        TotalCoche = Lignes.Where(l => l.Cochee).Sum(l => l.Heures ?? 0);
    }

    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    async System.Threading.Tasks.Task Reporter()
    {
        var cochees = Lignes.Where(l => l.Cochee).ToList();
        if (cochees.Count == 0) return;
        // Any ticked row with empty, zero or negative hours blocks the whole write, and nothing is
        // saved.
        if (cochees.Any(l => !(l.Heures is > 0)))
        {
            await Fenetres.Informer(T.Inc_HeuresNombre);
            return;
        }

        var saisies = new List<(LigneReport, decimal)>();
        saisies.AddRange(cochees.Select(l => (l.Ligne, l.Heures!.Value)));
        // On failure the rows stay as they are, ticks included, without a refresh.
        if (!Donnees.Reporter(saisies)) return;
        Rafraichir();
    }

    /// <summary>
    /// Prints every row, ticked or not, and empty hours print as 0.
    /// </summary>
    protected override string HtmlImpression() =>
        $"<h1>{Impression.E(Titre)}</h1>" +
        Impression.Tableau(new[] { T.Commun_Date, T.Heu_Salarie, T.Commun_Chantier, T.Heu_Heures },
            Lignes.Select(l => new[] { Impression.Date(l.Ligne.Jour), Impression.E(l.NomSalarie), Impression.E(l.NomChantier), l.Heures.GetValueOrDefault().ToString("0.##") }));
}
