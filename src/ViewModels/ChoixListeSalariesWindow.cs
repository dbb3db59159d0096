/*
 * Pairs a fixed ListeSalaries value and display name with an observable count that bindings can
 * update.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.ViewModels;

public partial class ChoixListeSalaries(ListeSalaries valeur, string nom) : ObservableObject
{
    public ListeSalaries Valeur { get; } = valeur;
    public string Nom { get; } = nom;
    [ObservableProperty] private int nombre;
}
