using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using DalsaLix.Services;

namespace DalsaLix.Models;

/// <summary>Ligne de compte courant : prêt / remboursement entre l'entreprise et le salarié.
/// Montant signé du point de vue de l'entreprise : positif = l'entreprise prête (le salarié lui doit de l'argent) ;
/// négatif = l'entreprise rembourse le salarié (ou récupère un trop-perçu).</summary>
public partial class LigneCompteCourant : ObservableObject
{
    public int Id { get; set; }
    public int Version { get; set; }
    [ObservableProperty] private DateTime? _date;
    [ObservableProperty] private string _libelle = "";                 // prêt, remboursement de prêt, avance sur salaire…
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Debit), nameof(Credit))]
    private decimal _montant;                                         // signé (+ prêt / - remboursement)
    [ObservableProperty] private bool _report;                     // report de solde depuis l'exercice précédent (calcul, pas un mouvement réel)
    [ObservableProperty] private string _contrepartie = "";           // banque de l'entreprise
    [ObservableProperty] private string _notes = "";
    [ObservableProperty] private string _numeroGestor;           // référence côté Gestor (Concepto/Descripción) — saisi ici pour l'export
    [ObservableProperty] private bool _exportGestor;               // coché = joint à l'export ZIP (libellé, montant, pièces jointes)

    /// <summary>
    /// Debit and credit are both non-negative and at most one is nonzero; a zero amount gives zero
    /// on both sides.
    /// </summary>
    [JsonIgnore] public decimal Debit => Montant < 0 ? -Montant : 0;          // sortie d'argent (remboursement, trop-perçu)
    [JsonIgnore] public decimal Credit => Montant > 0 ? Montant : 0;          // entrée d'argent (prêt)
    /// <summary>
    /// A zero amount counts as client-side, just as a loan does.
    /// </summary>
    [JsonIgnore] public Sens Sens => Montant < 0 ? Sens.Fournisseur : Sens.Client; // sens vu côté banque du salarié
    /// <summary>
    /// Payments are summed as they stand, signed or not, against the absolute amount used in the
    /// remainder.
    /// </summary>
    [JsonIgnore] public decimal Regle => Donnees.ReglementsPar.CompteCourant[Id].Sum(r => r.Montant);
    [JsonIgnore] public System.Collections.Generic.List<Reglement> Reglements => Donnees.ReglementsPar.CompteCourant[Id].OrderBy(r => r.Date).ToList();
    [JsonIgnore] public decimal TotalReglements => Regle;   // alias pour BalancesService
    [JsonIgnore] public decimal Rapproche => Donnees.ReglementsPar.CompteCourant[Id].Where(r => !r.EnAttente).Sum(r => r.Montant);
    /// <summary>
    /// A carried-forward line is never owed, so it returns 0. Otherwise the unsigned amount minus
    /// payments is used: a line of -300 with 100 paid leaves 200.
    /// </summary>
    [JsonIgnore] public decimal Reste => Report ? 0 : Math.Abs(Montant) - Regle;          // 0 pour un report de solde
    public ObservableCollection<PdfJoint> PiecesJointes { get; set; } = new();
}
