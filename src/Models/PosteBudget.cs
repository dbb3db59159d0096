using System.Text.Json.Serialization;
using DalsaLix.Services;

namespace DalsaLix.Models;

/// <summary>Un poste du budget d'un chantier : son montant au fil de ses avenants,
/// rattaché à une catégorie.</summary>
public class PosteBudget
{
    public int Id { get; set; }
    public int Version { get; set; }
    public int ChantierId { get; set; }
    public int? CategorieId { get; set; }
    public decimal Montant { get; set; }

    /// <summary>Le poste initial, celui de la création du chantier, par opposition
    /// aux corrections.</summary>
    public bool Initial { get; set; }
    public DateTime? Date { get; set; } = DateTime.Today;
    public string Raison { get; set; } = "";

    /// <summary>
    /// When there is no category, or its id no longer resolves, a fixed label is used instead of an
    /// empty string.
    /// </summary>
    [JsonIgnore] public string NomCategorie => Donnees.Categorie(CategorieId)?.Nom ?? "Sans catégorie";

    /// <summary>
    /// The label depends only on Initial, so every amendment shows as a correction.
    /// </summary>
    [JsonIgnore] public string Nature => Initial ? T.Bud_Initial : T.Bud_Correction;
}
