using System.Text.Json.Serialization;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.Models;

/// <summary>Un salarié affecté à un chantier sur une période.</summary>
public class Planning : ObservableObject
{
    public int Id { get; set; }
    public int Version { get; set; }
    public int SalarieId { get; set; }
    public int ChantierId { get; set; }
    public DateTime Du { get; set; }
    public DateTime Au { get; set; }
    /// <summary>
    /// The daily hours default to a full day of 8.
    /// </summary>
    public decimal HeuresParJour { get; set; } = CalculsHeures.HeuresParJour;
    public string Notes { get; set; } = "";
    /// <summary>Le salarié travaille aussi le samedi et le dimanche sur cette
    /// période.</summary>
    public bool WeekEnd { get; set; }
    /// <summary>
    /// A missing employee or worksite gives an empty name instead of an exception.
    /// </summary>
    [JsonIgnore] public string NomSalarie => Donnees.Salarie(SalarieId)?.ToString() ?? "";
    [JsonIgnore] public string NomChantier => Donnees.Chantier(ChantierId)?.Nom ?? "";
}
