using CommunityToolkit.Mvvm.ComponentModel;
namespace DalsaLix.ViewModels;
/// <summary>Une diffusion facultative qui se coche sur la liste des chantiers ;
/// <see cref="Nombre"/> compte les chantiers où elle existe déjà.</summary>
public partial class ChoixListeChantiers : ObservableObject
{
    /// <summary>
    /// Nom is the label shown beside the tick box; Valeur identifies which list is meant.
    /// </summary>
    public ChoixListeChantiers(ListeChantiers valeur, string nom)
    {
        Valeur = valeur;
        Nom = nom;
    }
    public ListeChantiers Valeur { get; }
    public string Nom { get; }
    /// <summary>Dans combien de chantiers cette diffusion existe déjà.</summary>
    [ObservableProperty] private int _nombre;
}
