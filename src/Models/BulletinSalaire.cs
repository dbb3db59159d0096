using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using DalsaLix.Services;

namespace DalsaLix.Models;

/// <summary>Bulletin de salaire : période, PagaExtra, brut, charges et net payés chez Gestor.</summary>
public partial class BulletinSalaire : ObservableObject
{
    public int Id { get; set; }
    public int Version { get; set; }
    public int SalarieId { get; set; }
    [ObservableProperty] private DateTime? _periode;                 // mois d'appartenance (juin, juillet, août…)
    [ObservableProperty] private bool _pagaExtra;                  // vrai = paie supplémentaire
    [ObservableProperty] private string _numeroGestor;           // référence du bulletin côté Gestor — saisi ici pour l'export
    [ObservableProperty] private bool _exportGestor;               // coché = joint à l'export ZIP vers Gestor
    /// <summary>
    /// Gross feeds both the total cost and the gap, so both must be notified.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(CoutTotal), nameof(Ecart))]
    private decimal _brut;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Ecart))]
    private decimal _cotisationsSalariales;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Ecart))]
    private decimal _retenueIrpf;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Ecart), nameof(Reste))]
    private decimal _netAPayer;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(CoutTotal))]
    private decimal _cotisationsPatronales;
    [ObservableProperty] private string _notes = "";

    /// <summary>
    /// An empty period gives an empty date part, while the extra-pay suffix still shows.
    /// </summary>
    [JsonIgnore] public string LibellePeriode => (Periode?.ToString("MM/yyyy") ?? "") + (PagaExtra ? T.Mod_Extra : "");

    [JsonIgnore] public decimal CoutTotal => Brut + CotisationsPatronales;                  // ce que ça coûte à la société

    /// <summary>
    /// Zero when the payslip was read in full: gross minus employee contributions, minus tax
    /// withheld, minus net. For example, 2000 - 127 - 240 - 1633 gives 0; any other result shows a
    /// part not captured.
    /// </summary>
    [JsonIgnore] public decimal Ecart => Brut - CotisationsSalariales - RetenueIrpf - NetAPayer;   // 0 si lu intégralement

    // --- Salarié ---
    [JsonIgnore] public string NomSalarie => Donnees.Salarie(SalarieId)?.ToString() ?? "";

    // --- Paiements du net ---
    [JsonIgnore] public decimal Regle => Donnees.ReglementsPar.Bulletin[Id].Sum(r => r.MontantSalaire);
    /// <summary>
    /// Payments are sorted by date on every read, so this returns a fresh list each time.
    /// </summary>
    [JsonIgnore] public System.Collections.Generic.List<Reglement> Reglements => Donnees.ReglementsPar.Bulletin[Id].OrderBy(r => r.Date).ToList();
    [JsonIgnore] public decimal TotalReglements => Regle;   // alias pour BalancesService
    /// <summary>
    /// Net still owed. This goes negative when payments exceed the net, so a negative value marks
    /// an overpayment rather than a debt.
    /// </summary>
    [JsonIgnore] public decimal Reste => NetAPayer - Regle;                              // net dû tant que pas payé
    /// <summary>
    /// Only payments whose bank line is reconciled count here, so this never includes unreconciled
    /// amounts.
    /// </summary>
    [JsonIgnore] public decimal Rapproche => Donnees.ReglementsPar.Bulletin[Id].Where(r => !r.EnAttente).Sum(r => r.MontantSalaire);
    /// <summary>
    /// A payslip with no payment, or with payments that sum to zero or less, shows as unpaid even
    /// when its net is zero.
    /// </summary>
    [JsonIgnore] public string EtatPaiement => Langues.Affichage(Regle <= 0 ? "Impayé" : Reste > 0 ? "Partiellement payé" : "Payé");

    // --- Pièces jointes et lecture des relevés ---
    [JsonIgnore] public string ErreursLecture => ImportPdf.Erreurs(Notes);
    public ObservableCollection<PdfJoint> PiecesJointes { get; set; } = new();
}
