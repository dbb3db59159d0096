using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using DalsaLix.Models;
using DalsaLix.Services;
using static DalsaLix.Services.ExportGestor;

namespace DalsaLix.ViewModels;

                /// <summary>Export for the manager: the months of a chosen range, and an analysis of what in those months would not tie out.</summary>
                public partial class ExportGestorViewModel : ViewModelBase
                {
                    /// <summary>The first month of the range.</summary>
[ObservableProperty] private ChoixMois? du;
    /// <summary>The last month of the range.</summary>
[ObservableProperty] private ChoixMois? au;

    public override string Titre => T.Menu_ExporterGestor.TrimEnd('…');
    public override string CleOnglet => "outils.exportgestor";

    /// <summary>The months that can be exported.</summary>
public List<ChoixMois> Mois { get; } = ExportGestor.Mois()
        .Select(d => new ChoixMois(d.ToString("MMMM yyyy", CultureInfo.CurrentUICulture), d)).ToList();

    public ExportGestorViewModel()
    {
        // Both ends of the range start on the month two months back.
        var ilYaDeuxMois = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-2);
        // Takes the first listed month not after two months back, or else the first month listed.
        // With no months at all, both ends stay null.
        var depart = Mois.FirstOrDefault(m => m.Debut <= ilYaDeuxMois) ?? Mois.FirstOrDefault();
        // The end is set before the start, so the start's change handler already finds an end in
        // place.
        Au = depart; Du = depart;
    }

    /// <summary>Bring the end of the range up to the start when it is not after it.</summary>
    partial void OnDuChanged(ChoixMois? value)
    {
        if (value?.Debut is not { } debut) return;
        // A missing end, or an end equal to or before the start, fails the comparison, so the end
        // moves onto the start. With the end on March, picking a start in May moves the end to
        // May, while a start in January keeps March.
        if (!(Au?.Debut > debut)) Au = value;
    }

    /// <summary>The months inside the range, oldest first, whichever way round the ends are picked.</summary>
public List<DateTime> MoisExportes
    {
        get
        {
            // With either end missing the list is empty, so exporting and analysing cover no
            // month.
            if (Du?.Debut is not { } a || Au?.Debut is not { } b) return [];
            // Ends picked the wrong way round still give the same months: a start of March and an
            // end of January give January, February, March.
            return Mois.Select(m => m.Debut!.Value)
                .Where(m => m >= (a < b ? a : b) && m <= (a < b ? b : a)).Order().ToList();
        }
    }

    /// <summary>Export the months of the range.</summary>
[RelayCommand]
    public Task Exporter() => Fenetres.Proteger(() => Fenetres.ExporterGestor(MoisExportes));

    [ObservableProperty] private List<Incidence> incidences = new();
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(PayePersoCommand)), NotifyPropertyChangedFor(nameof(PeutPayerPerso))]
private Incidence? selection;
    /// <summary>Can the settlement behind the selected line be done?</summary>
public bool PeutPayerPerso => FacturesFournisseursViewModel.PeutPayerPersoFacture(Selection?.Objet as Document);
    /// <summary>Do the settlement behind the line selected.</summary>
[RelayCommand(CanExecute = nameof(PeutPayerPerso))]
    private async Task PayePerso()
    {
        if (Selection?.Objet is Document document) await PayerPersoDe(document);
    }

    /// <summary>Do the settlement for an invoice and take it out of the list the mismatches are listed in.</summary>
public async Task PayerPersoDe(Document f)
    {
        if (!await FacturesFournisseursViewModel.PayerPerso(f)) return;
        // Only the lines holding this very document object are removed, by reference, so other
        // lines for the same invoice stay.
        Incidences = Incidences.Where(i => !ReferenceEquals(i.Objet, f)).ToList();
        AIncidences = Incidences.Count > 0;
        Resume = Incidences.Count == 0 ? T.Exp_AucuneErreur : Langues.F(T.Exp_NErreurs, Incidences.Count);
    }

    [ObservableProperty] private bool aIncidences;
    [ObservableProperty] private string resume = "";

    /// <summary>Look, month after month in the range, for what would not tie out; nothing is written. The screen shows which month is being read and can be cancelled.</summary>
[RelayCommand]
    public async Task Analyser()
    {
        // The earlier result is cleared first, so a cancelled or failed run never leaves the old
        // mismatches on screen.
        Incidences = new(); Resume = ""; AIncidences = false;
        // Findings are gathered apart and shown only once every month is read, so a cancel or
        // error shows none of them.
        var trouvees = new List<Incidence>();
        var mois = MoisExportes;
        using var annulation = new System.Threading.CancellationTokenSource();
        var avancement = new ProgressionViewModel { Titre = T.Exp_Analyser, Annulation = annulation };
        // The progress window is closed in the finally block, whether the run ends, is cancelled
        // or fails.
        var fenetre = Fenetres.Progresser(avancement);
        try
        {
            foreach (var m in mois)
            {
                avancement.Titre = $"{T.Exp_Analyser} {m.ToString("MMMM yyyy", CultureInfo.CurrentUICulture)}";
                // The callback updates done, total and text together for the month being read.
                foreach (var i in await ExportGestor.Analyser(m, (fait, total, texte) => (avancement.Fait, avancement.Total, avancement.Texte) = (fait, total, texte), annulation.Token))
                    trouvees.Add(i);
            }
        }
        catch (OperationCanceledException) { Resume = T.Exp_AnalyseAnnulee; return; }
        catch (Exception e) { Resume = Base.Message(e); return; }
        finally { fenetre.Terminer(); }
        Incidences = trouvees;
        AIncidences = Incidences.Count > 0;
        Resume = Incidences.Count == 0 ? T.Exp_AucuneErreur : Langues.F(T.Exp_NErreurs, Incidences.Count);
    }

    protected override string HtmlImpression() => $"<h1>{Impression.E(Titre)}</h1><p class=discret>{Impression.E(Resume)}</p>" +
        Impression.Tableau([T.Exp_ColType, T.Exp_ColDate, T.Exp_ColElement, T.Exp_ColTtc, T.Exp_ColEcart, T.Exp_ColErreur],
            Incidences.Select(i => new[] { Impression.E(i.Type), Impression.Date(i.Date), Impression.E(i.Piece), i.Montant is { } montant ? Impression.Euro(montant) : "", i.Ecart is { } ecart ? Impression.Euro(ecart) : "", Impression.E(i.Texte) }));
}
