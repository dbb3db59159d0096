using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using DalsaLix.Services;

namespace DalsaLix.Models;

public partial class Ligne : ObservableObject
{
    public Ligne()
    {
        MainOeuvre = [];
        Detail = [];
    }

    /// <summary>Désignation en français ; la modifier efface la traduction.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(DesignationSimple))]
    public partial string Designation { get; set; } = "";
    [JsonIgnore]
    public string DesignationSimple => MiseEnForme.Retirer(Designation);

    /// <summary>
    /// Any change of wording, even a typo fix, empties the translation so a stale translation is
    /// never kept beside a new text.
    /// </summary>
    partial void OnDesignationChanged(string value) => Traduction = "";

    /// <summary>Version traduite librement saisie.</summary>
    [ObservableProperty]
    public partial string Traduction { get; set; } = "";

    /// <summary>Photos jointes à l'ouvrage.</summary>
    [JsonIgnore]
    public ObservableCollection<byte[]> Photos { get; set; } = [];

    /// <summary>Empreinte de l'ensemble des photos — détecte leur ajout, retrait ou remplacement à l'enregistrement,
    /// sans sérialiser les octets. Les éléments sont des tableaux déjà en mémoire, inchangés une fois créés.</summary>
    public string EmpreintePhotos => string.Join(",", Photos.Select(RuntimeHelpers.GetHashCode));
    [ObservableProperty, NotifyPropertyChangedFor(nameof(TotalHT), nameof(TotalTva), nameof(TotalTTC))]
    public partial decimal Quantite { get; set; } = 1m;

    /// <summary>Prix unitaire forcé par l'utilisateur (total de tous les éléments) ; <see langword="null"/> = prix calculé du détail.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(PrixApplique), nameof(TotalHT), nameof(TotalTva), nameof(TotalTTC))]
    public partial decimal? PrixUnitaire { get; set; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(TotalTva), nameof(TotalTTC))]
    public partial decimal TauxTva { get; set; } = 21m;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(NomCategorie))]
    public partial int? CategorieId { get; set; }

    [JsonIgnore]
    public string NomCategorie => Donnees.Categorie(CategorieId)?.Nom ?? "";

    [JsonIgnore]
    public Categorie? Categorie
    {
        get => Donnees.Categorie(CategorieId);
        set
        {
            if (value != null)
            {
                // An item with Id 0 stands for "none" and clears the category; a null assignment
                // from the binding is ignored so a reset selector does not erase the stored value.
                CategorieId = value.Id != 0 ? value.Id : null;
            }
            // Raised even when nothing changed, so the bound selector re-reads the current
            // category.
            OnPropertyChanged();
        }
    }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(NomUnite))]
    public partial int? UniteId { get; set; }

    [JsonIgnore]
    public string NomUnite => Donnees.Unite(UniteId)?.Nom ?? "";

    [JsonIgnore]
    public Unite? Unite
    {
        get => Donnees.Unite(UniteId);
        set
        {
            if (value != null)
            {
                // Same rule as Categorie: Id 0 clears the unit, null leaves it as it is.
                UniteId = value.Id != 0 ? value.Id : null;
            }
            OnPropertyChanged();
        }
    }

    public ObservableCollection<LigneMainOeuvre> MainOeuvre
    {
        get; set
        {
            // Handlers are moved before the field is replaced, so both the old and the new
            // collection are at hand; assigning afterwards would lose the old one.
            Suivre(field, value);
            field = value;
            DetailChange();
        }
    }

    public ObservableCollection<LigneDetail> Detail
    {
        get; set
        {
            Suivre(field, value);
            field = value;
            DetailChange();
        }
    }

    /// <summary>Vrai si un détail de calcul existe.</summary>
    [JsonIgnore]
    public bool AvecDetail => MainOeuvre.Count + Detail.Count > 0;

    /// <summary>Prix unitaire issu du détail, recalculé en direct.</summary>
    [JsonIgnore]
    public decimal PrixCalcule => MainOeuvre.Sum(m => m.Vente) + Detail.Sum(d => d.Total);

    /// <summary>Prix unitaire appliqué : le forcé s'il est saisi, sinon le calculé.</summary>
    [JsonIgnore]
    public decimal PrixApplique => PrixUnitaire ?? PrixCalcule;

    /// <summary>
    /// Rounded once on the product, not per unit: 3 × 0.335 gives Arrondi(1.005), not 3 ×
    /// Arrondi(0.335).
    /// </summary>
    [JsonIgnore]
    public decimal TotalHT => Calculs.Arrondi(Quantite * PrixApplique);
    [JsonIgnore]
    public decimal TotalTva => Calculs.Arrondi(TotalHT * TauxTva / 100m);
    [JsonIgnore]
    public decimal TotalTTC => TotalHT + TotalTva;

    /// <summary>Montant HT de la ligne réparti par catégorie : la main-d'œuvre (vente) sous la catégorie fixée au champ
    /// dédié, chaque composant de détail sous la sienne. Clé <see langword="null"/> = « Non catégorisé ». Sans détail,
    /// tout le montant va à la catégorie de la ligne. Un prix forcé se répartit au prorata du détail, ou va à la catégorie
    /// de la ligne si le détail vaut zéro.</summary>
    public IEnumerable<(int? Categorie, decimal Montant)> PartsParCategorie(int? categorieMainOeuvre)
    {
        if (!AvecDetail || PrixUnitaire is not null && PrixCalcule == 0)
        {
            // Without detail, or with a forced price that nothing computed can split, the whole
            // line total goes to the line's own category, possibly under a null key.
            return [(CategorieId, TotalHT)];
        }

        var parts = MainOeuvre.Select(m => (categorieMainOeuvre, m.Vente))
            .Concat(Detail.Select(d => (d.CategorieId, d.Total)));
        decimal rapport = PrixUnitaire is { } prix ? prix / PrixCalcule : 1;
        // Each category is rounded once after multiplying its unit sum by the quantity and by the
        // forced price's ratio to the computed one (1 without a forced price), so the parts may
        // differ from TotalHT by rounding; e.g. unit parts 0.333 and 0.667 at quantity 3 give 1.00
        // and 2.00.
        return parts.GroupBy(p => p.Item1)
            .Select(g => (g.Key, Calculs.Arrondi(g.Sum(p => p.Item2) * Quantite * rapport)));
    }

    /// <summary>Copie profonde pour la duplication d'un document.</summary>
    public Ligne Copie() => new()
    {
        Designation = Designation,
        Traduction = Traduction,
        Quantite = Quantite,
        PrixUnitaire = PrixUnitaire,
        TauxTva = TauxTva,
        CategorieId = CategorieId,
        UniteId = UniteId,
        MainOeuvre = new ObservableCollection<LigneMainOeuvre>(
            MainOeuvre.Select(m => new LigneMainOeuvre
            {
                SalarieId = m.SalarieId,
                Heures = m.Heures,
                TauxRevient = m.TauxRevient,
                TauxVente = m.TauxVente
            })),
        Detail = new ObservableCollection<LigneDetail>(
            Detail.Select(d => new LigneDetail
            {
                Descriptif = d.Descriptif,
                CategorieId = d.CategorieId,
                Quantite = d.Quantite,
                PrixUnitaire = d.PrixUnitaire
            })),
        Photos = new ObservableCollection<byte[]>(Photos)
    };

    /// <summary>Suit les collections de détail : un élément ajouté, retiré ou modifié après coup doit remonter le
    /// total, sans qu'on ait à penser à le signaler.</summary>
    private void Suivre<TL>(ObservableCollection<TL>? ancienne, ObservableCollection<TL> nouvelle) where TL : INotifyPropertyChanged
    {
        // The old collection is null only on the first assignment from the constructor; unhooking
        // it otherwise keeps a replaced collection from still raising totals on this line and from
        // holding it alive.
        if (ancienne != null)
        {
            ancienne.CollectionChanged -= CollectionDetail;
            foreach (var element in ancienne)
            {
                element.PropertyChanged -= ElementDetail;
            }
        }
        nouvelle.CollectionChanged += CollectionDetail;
        foreach (var element in nouvelle)
        {
            element.PropertyChanged += ElementDetail;
        }
    }

    private void CollectionDetail(object? s, NotifyCollectionChangedEventArgs e)
    {
        // Old items are unhooked so a removed element edited later no longer changes this line's
        // price. A Reset carries no OldItems, so after Clear the old elements stay hooked.
        foreach (INotifyPropertyChanged element in e.OldItems ?? Array.Empty<object>())
        {
            element.PropertyChanged -= ElementDetail;
        }
        foreach (INotifyPropertyChanged element in e.NewItems ?? Array.Empty<object>())
        {
            element.PropertyChanged += ElementDetail;
        }
        DetailChange();
    }

    // Un élément du détail changé change le prix de vente.
    private void ElementDetail(object? s, PropertyChangedEventArgs e) => DetailChange();

    private void DetailChange()
    {
        // TotalTva also depends on the detail, so it is raised along with TotalTTC.
        foreach (var p in new[] { nameof(AvecDetail), nameof(PrixCalcule), nameof(PrixApplique), nameof(TotalHT), nameof(TotalTva), nameof(TotalTTC) })
        {
            OnPropertyChanged(p);
        }
    }
}

/// <summary>Une ligne du détail du temps d'un ouvrage : salarié, heures passées et deux taux — coût réel de revient
/// et prix facturable.</summary>
public partial class LigneMainOeuvre : ObservableObject
{
    [ObservableProperty, NotifyPropertyChangedFor(nameof(NomSalarie))]
    public partial int SalarieId { get; set; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(Revient), nameof(Vente))]
    public partial decimal Heures { get; set; }
    [JsonIgnore]
    public decimal Revient => Calculs.Arrondi(Heures * TauxRevient);
    [JsonIgnore]
    public decimal Vente => Calculs.Arrondi(Heures * TauxVente);

    [JsonIgnore]
    public string NomSalarie => Donnees.Salarie(SalarieId)?.ToString() ?? "";

    [JsonIgnore]
    public Salarie? Salarie
    {
        get => Donnees.Salarie(SalarieId);
        set
        {
            // Choosing the same employee again keeps the rates that were overridden by hand on
            // this line; only a different employee reloads both rates.
            if (value is not null && value.Id != SalarieId)
            {
                SalarieId = value.Id;
                TauxRevient = value.TauxHoraire;
                TauxVente = value.TauxFacturable;
            }
            OnPropertyChanged();
        }
    }

    /// <summary>Coût réel d'une heure : le taux horaire du salarié, surchargeable par ligne.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Revient))]
    public partial decimal TauxRevient { get; set; }

    /// <summary>Prix facturable d'une heure ; la marge est portée par ce taux.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Vente))]
    public partial decimal TauxVente { get; set; }
}
