using System.Text.Json.Serialization;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.Models;

/// <summary>Une absence du salarié, d'une date à l'autre.</summary>
public class Absence : ObservableObject
{
    public int Id { get; set; }
    public int Version { get; set; }
    public int SalarieId { get; set; }
    public TypeAbsence Type { get; set; }
    public DateTime Du { get; set; }
    public DateTime Au { get; set; }

    public string Notes { get; set; } = "";

    /// <summary>Les jours calendaires de l'absence, bornes comprises.</summary>
    [JsonIgnore] public int Jours => (Au.Date - Du.Date).Days + 1;
    /// <summary>
    /// The display name comes from the Conges table and not from the enum name.
    /// </summary>
    [JsonIgnore] public string TypeNom => Conges.Nom(Type);
}
