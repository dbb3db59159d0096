using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json.Serialization;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.Models;

public partial class Commande : ObservableObject
{
    // Vrai pendant que le HT est déduit du TTC saisi : le TTC figé n'est alors pas effacé.
    private bool htDuTtc;

    public int Id { get; set; }
    public int Version { get; set; }
    [ObservableProperty] private string _numero = "";
    /// <summary>Date de la commande.</summary>
    [ObservableProperty] private DateTime? _date = DateTime.Today;
    public int TiersId { get; set; }
    [ObservableProperty] private string? _designation = "";
    /// <summary>Montant hors taxes.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(TotalTva), nameof(TotalTTC), nameof(TtcSaisi), nameof(TtcSaisissable))]
    private decimal _montantHT;
    /// <summary>Taux de la TVA, en pourcent.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(TotalTva), nameof(TotalTTC), nameof(TtcSaisi))]
    private decimal _tauxTva = 21;
    /// <summary>
    /// Montant TTC figé quand il est saisi directement (cf. SaisirTtc) — on le retrouve alors tel quel.
    /// Null quand le HT fait foi et que le TTC se calcule.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(TotalTva), nameof(TotalTTC), nameof(TtcSaisi))]
    private decimal? _montantTTC;

    /// <summary>
    /// Montant TTC, calculé à partir du HT et du taux de TVA s'il n'est pas figé.
    /// Le saisir recalcule le HT (cf. SaisirTtc), tant que le HT est encore vide.
    /// </summary>
    [JsonIgnore]
    public decimal TtcSaisi
    {
        // Without a fixed TTC, this reads the computed total. For example, HT 100 at 21 % gives
        // 100 + 21 = 121.
        get => TotalTTC;
        // Writes are ignored once an HT exists or when the value is zero or negative, so an
        // entered TTC never overwrites an HT typed by hand.
        set { if (TtcSaisissable && value > 0) SaisirTtc(value); }
    }

    /// <summary>Autorise la saisie du TTC quand le HT est encore vide.</summary>
    [JsonIgnore]
    public bool TtcSaisissable => MontantHT == 0;

    /// <summary>
    /// Every HT derived from a TTC goes through here so the flag is always set around the change.
    /// </summary>
    private void HtDepuis(decimal ttc)
    {
        htDuTtc = true;
        // The flag keeps OnMontantHTChanged from clearing the fixed TTC while the HT is derived
        // from it. The finally block resets the flag even if the calculation throws.
        try { MontantHT = Calculs.HtDepuisTtc(ttc, TauxTva); }
        finally { htDuTtc = false; }
    }

    /// <summary>
    /// Saisie du TTC : on fige le TTC et on en déduit le HT par remontée de la TVA (cf. Calculs.HtDepuisTtc),
    /// pour qu'il soit toujours retrouvé tel quel — quel qu'il soit et quel que soit le taux de TVA.
    /// </summary>
    public void SaisirTtc(decimal ttc)
    {
        HtDepuis(ttc);
        // The HT is set first, so the TTC stored here is the final value. A TTC of zero is stored
        // as null, so the TTC is computed from the HT again.
        MontantTTC = ttc == 0 ? null : ttc;
    }
    [ObservableProperty] private string? _notes = "";
    public int? CategorieId { get; set; }
    public int? ChantierId { get; set; }

    /// <summary>La TVA réellement dûe : le TTC (à l'arrondi près) moins le HT.</summary>
    [JsonIgnore] public decimal TotalTva => TotalTTC - MontantHT;
    [JsonIgnore] public string NomCategorie => Donnees.Categorie(CategorieId)?.Nom ?? "";
    [JsonIgnore] public string NomChantier => Donnees.Chantier(ChantierId)?.Nom ?? "";

    /// <summary>Le chantier s'il y en a un, avec un séparateur — pour l'afficher sans colonne dédiée.</summary>
    [JsonIgnore] public string SuiteChantier => NomChantier == "" ? "" : "  ·  " + NomChantier;
    /// <summary>Montant TTC saisi s'il existe, sinon HT + TVA calculée au taux.</summary>
    [JsonIgnore]
    public decimal TotalTTC
        => MontantTTC ?? (MontantHT + Calculs.Arrondi(MontantHT * TauxTva / 100m));

    [JsonIgnore] public string NomTiers => Donnees.Tiers(TiersId)?.ToString() ?? "";

    /// <summary>Factures d'achat portées par cette commande.</summary>
    [JsonIgnore] public List<Document> Factures => Donnees.FacturesDeCommande(Id);

    /// <summary>Montant des factures de cette commande.</summary>
    [JsonIgnore] public decimal MontantFacture => Donnees.MontantFacture(this, Donnees.Commandes, Donnees.Documents);

    /// <summary>État affiché à l'écran.</summary>
    [JsonIgnore] public string Etat => Donnees.EtatCommande(this, Donnees.Commandes, Donnees.Documents);

    /// <summary>Code de style associé à l'état, distinct du libellé.</summary>
    public static string CodeEtat(string etat) => etat switch
    {
        "Validée" => "signee",
        "Facture partielle" => "attente",
        "Erreur" => "alerte",
        _ => "ouverte",
    };

    /// <summary>
    /// The style code follows the displayed state label, so any label not matched in CodeEtat gets
    /// "ouverte".
    /// </summary>
    [JsonIgnore] public string EtatCode => CodeEtat(Etat);

    /// <summary>Ce qui a été réglé directement sur la commande (acomptes).</summary>
    [JsonIgnore] public decimal Regle => Donnees.ReglementsPar.Commande[Id].Sum(r => r.Montant);

    /// <summary>
    /// Total réglé sur la commande : les acomptes saisis sur la commande plus les règlements saisis
    /// sur ses factures d'achat.
    /// </summary>
    [JsonIgnore] public decimal DejaPaye => Depenses.RegleCommande(this, Donnees.Commandes, Donnees.Documents, Donnees.Reglements);

    /// <summary>Part des acomptes déjà rapprochée.</summary>
    [JsonIgnore] public decimal Rapproche =>
        Donnees.ReglementsPar.Commande[Id].Where(r => !r.EnAttente).Sum(r => r.Montant);

    /// <summary>
    /// The remainder is computed from all orders, documents and payments, not from this order's
    /// fields alone.
    /// </summary>
    [JsonIgnore] public decimal ResteAPayer => Donnees.ResteCommande(this, Donnees.Commandes, Donnees.Documents, Donnees.Reglements);

    /// <summary>Numéros des factures d'achat rattachées, virgule-séparées (colonne du tableau).</summary>
    [JsonIgnore] public string NumerosFactures => string.Join(", ", Factures.Select(f => f.Numero));

    /// <summary>Fichiers PDF attachés à la commande.</summary>
    public ObservableCollection<PdfJoint> PiecesJointes { get; set; } = [];

    partial void OnMontantHTChanged(decimal value)
    {
        // Typing an HT outside a TTC entry drops any fixed TTC, so the HT becomes the reference
        // again.
        if (!htDuTtc) MontantTTC = null;   // le TTC se recalcule tant qu'on ne le saisit pas lui-même
        // This runs for every HT change, including one derived from a TTC entry.
        Donnees.Signaler();
    }

    /// <summary>Quand le TTC est figé, changer de taux de TVA recalcule le HT à TTC constant (cf. SaisirTtc).</summary>
    partial void OnTauxTvaChanged(decimal value)
    {
        // The derived HT changes while the flag is set, so the fixed TTC survives the new rate and
        // the HT moves to match it.
        if (MontantTTC is { } ttc) HtDepuis(ttc);
    }
}
