using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.ViewModels;

/// <summary>
/// Un choix de <see cref="ListeAffaires"/> : sa valeur, son nom et le nombre qu'elle comporte.
/// </summary>
public partial class ChoixListeAffaires(ListeAffaires valeur, string nom) : ObservableObject
{
    public ListeAffaires Valeur { get; } = valeur;

    public string Nom { get; } = nom;

    /// <summary>
    /// Observable so the displayed count updates when recomputed after the choice is built.
    /// </summary>
    [ObservableProperty]
    private int nombre;
}
