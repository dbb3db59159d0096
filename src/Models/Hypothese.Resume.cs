using System.ComponentModel;
using System.Text.Json.Serialization;
using DalsaLix.Services;

namespace DalsaLix.Models;

/// <summary>Ce que la liste des hypothèses d'un scénario montre : le type en clair et le résumé.</summary>
public partial class Hypothese
{
    [JsonIgnore] public string TypeLibelle => Simulation.NomType(Type);

    [JsonIgnore] public string Resume => Simulation.Resume(this);

    // Le type et le résumé se relisent à chaque champ saisi, pour que la ligne suive l'édition.
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName is nameof(TypeLibelle) or nameof(Resume) or nameof(SansEffet)) return;
        OnPropertyChanged(nameof(TypeLibelle));
        OnPropertyChanged(nameof(Resume));
    }
}
