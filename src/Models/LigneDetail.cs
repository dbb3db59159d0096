/*
 * Holds one observable detail line whose derived total and category name are recomputed on read,
 * are announced when their inputs change, and are left out of JSON.
 */
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using DalsaLix.Services;

namespace DalsaLix.Models
{
    public partial class LigneDetail : ObservableObject
    {
        [ObservableProperty] private string descriptif = "";
        [ObservableProperty, NotifyPropertyChangedFor(nameof(NomCategorie))] private int? categorieId;
        [ObservableProperty, NotifyPropertyChangedFor(nameof(Total))] private decimal quantite = 1;
        [ObservableProperty, NotifyPropertyChangedFor(nameof(Total))] private decimal prixUnitaire;

        /// <summary>
        /// The product passes through Calculs.Arrondi, so 3 × 2.5 yields the rounded value of 7.5.
        /// </summary>
        [JsonIgnore] public decimal Total => Calculs.Arrondi(Quantite * PrixUnitaire);
        [JsonIgnore] public string NomCategorie => Donnees.Categorie(CategorieId)?.Nom ?? "";
        [JsonIgnore] public Categorie? Categorie
        {
            get => Donnees.Categorie(CategorieId);
            // A null value leaves CategorieId unchanged, and Id 0 clears it to null. Categorie is
            // re-announced in both cases.
            set { if (value != null) { CategorieId = value.Id != 0 ? value.Id : null; } OnPropertyChanged(nameof(Categorie)); }
        }
    }
}
