using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.Models;

/// <summary>Un scénario de trésorerie : des hypothèses appliquées ensemble aux mouvements prévus
/// (voir Services.Simulation).</summary>
public class Scenario : ObservableObject
{
    public int Id { get; set; }
    public int Version { get; set; }
    public string Nom { get; set; } = "";
    public string Notes { get; set; } = "";
    public ObservableCollection<Hypothese> Hypotheses { get; set; } = new();
}
