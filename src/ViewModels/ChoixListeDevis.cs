using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>Une entree du choix de liste de devis.</summary>
public partial class ChoixListeDevis(ListeDevis valeur, string nom) : ObservableObject
{
    public ListeDevis Valeur { get; } = valeur;
    public string Nom { get; } = nom;

    /// <summary>Nombre de devis de cette liste, affiche a cote du nom.</summary>
    [ObservableProperty] private int _nombre;
}
