using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.Models;

/// <summary>Une catégorie du récapitulatif d'un chantier.</summary>
public class Categorie : ObservableObject
{
    public int Id { get; set; }
    public int Version { get; set; }
    public string Nom { get; set; } = "";

    /// <summary>Une catégorie de main-d'œuvre.</summary>
    public bool MainOeuvre { get; set; }
    /// <summary>
    /// This name is the text shown in selectors.
    /// </summary>
    public override string ToString() => Nom;
}
