/*
 * Pairs a fixed ListeFournisseurs value and its display name with an observable count that
 * notifies when it changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

public partial class ChoixListeFournisseurs(ListeFournisseurs valeur, string nom) : ObservableObject
{
    public ListeFournisseurs Valeur { get; } = valeur;
    public string Nom { get; } = nom;

    [ObservableProperty]
    private int nombre;
}
