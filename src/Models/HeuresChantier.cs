using System;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using DalsaLix.Services;

namespace DalsaLix.Models;

public partial class HeuresChantier : ObservableObject
{
    public int Id { get; set; }
    /// <summary>Version serveur pour conflit multi-postes.</summary>
    public int Version { get; set; }
    public int ChantierId { get; set; }
    [ObservableProperty, NotifyPropertyChangedFor(nameof(NomSalarie))] private int salarieId;
    [ObservableProperty] private DateTime? date;
    /// <summary>
    /// Changing hours or rate must refresh both Cout and CoutFacturable, since the billed amount is
    /// derived from the cost.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Cout), nameof(CoutFacturable))] private decimal heures;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Cout), nameof(CoutFacturable))] private decimal tauxHoraire;
    /// <summary>Marge en % du coût : ce qui est facturé = coût × (1 + Marge/100). 0 = pas de marge.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(CoutFacturable))] private decimal marge;
    [ObservableProperty] private string notes = "";
    /// Lien vers le planning (Planning) — sert à dédupliquer les imports.
    public int? PlanningId { get; set; }
    /// <summary>
    /// Rounded to 2 decimals, e.g. 7.5 h × 23.333 = 174.9975 → 175.00; CoutFacturable then applies
    /// the margin to this rounded cost.
    /// </summary>
    [JsonIgnore] public decimal Cout => Math.Round(Heures * TauxHoraire, 2);
    /// Montant que le client verra (coût + marge).
    [JsonIgnore] public decimal CoutFacturable => AvecMarge(Cout, Marge);
    /// Applique la marge à un coût : coût ajusté = coût × (1 + marge/100).
    public static decimal AvecMarge(decimal montant, decimal marge) => Math.Round(montant * (1 + marge / 100m), 2);
    /// <summary>
    /// Looked up on every read and not serialized; an unknown SalarieId gives an empty name.
    /// </summary>
    [JsonIgnore] public string NomSalarie => Donnees.Salarie(SalarieId)?.ToString() ?? "";
    [JsonIgnore] public string NomChantier => Donnees.Chantier(ChantierId)?.Nom ?? "";
    [JsonIgnore]
    public Salarie? Salarie
    {
        get => Donnees.Salarie(SalarieId);
        // A null assignment changes nothing but still raises the change notification, so a bound
        // selector resets to the current employee.
        set { if (value != null) Donnees.FixerSalarie(this, value); OnPropertyChanged(nameof(Salarie)); }
    }
}
