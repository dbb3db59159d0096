using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.Models;

/// <summary>Une hypothèse d'un scénario de trésorerie. Les champs lus dépendent du type : montant
/// et dates d'une dépense ou d'une embauche, jours de décalage ou jour du mois, et la pièce visée
/// (affaire, document ou commande).</summary>
public partial class Hypothese : ObservableObject
{
    [ObservableProperty] private TypeHypothese type;
    [ObservableProperty] private string libelle = "";
    [ObservableProperty] private DateTime? date;
    [ObservableProperty] private DateTime? dateFin;
    [ObservableProperty] private decimal montant;
    [ObservableProperty] private int? jours;
    [ObservableProperty] private int? frequenceMois;
    [ObservableProperty] private decimal? tauxPatronal;
    [ObservableProperty] private decimal? tauxSalarial;
    [ObservableProperty] private decimal? tauxIrpf;
    [ObservableProperty] private int? affaireId;
    [ObservableProperty] private int? documentId;
    [ObservableProperty] private int? commandeId;

    /// <summary>Calculé à l'affichage du scénario : l'hypothèse ne touche aucun mouvement prévu.</summary>
    [ObservableProperty] [property: JsonIgnore] private bool sansEffet;
}
