using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.ViewModels;

/// <summary>
/// Un état de facture proposé au choix, avec le nombre de factures qui sont dans cet état.
/// </summary>
public partial class ChoixEtatFactures(string valeur, string nom) : ObservableObject
{
    public string Valeur { get; } = valeur;
    public string Nom { get; } = nom;

    /// <summary>
    /// Observable, so the count shown updates when it is set after creation.
    /// </summary>
    [ObservableProperty] public partial int Nombre { get; set; }
}
