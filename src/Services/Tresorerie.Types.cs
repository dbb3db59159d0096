using System;
using System.Collections.Generic;
using System.Linq;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// Prévisionnel de trésorerie — fonctions pures (pas d'accès BDD).
/// Reprend la partie théorique du prévisionnel de trésorerie :
///   - SoldeInitial = Σ soldes bancaires fixes + acomptes des commandes devis
///                    (acquis mais absents des relevés)
///   - encacceche    = encaissements + décaissements programmés (dates impayées)
///   - encpaie70     = impayés à 70% de prochainpaie
///   - encsalaire    = paie salariés programmée (dernier mois connu, inchangé)
///   - encaisfinmois = la moitié du CA HT de la dernière déclaration TVA
/// </summary>
public static partial class Tresorerie
{
    // ── SOURCES : les données brutes chargées une fois (la « base » du prévisionnel) ──
    // Une 2ᵉ simulation se fait en modifiant une copie de ces données (ex. Chantiers
    // avec des % forcés, Affaires fusionnées) puis en les repassant ici.
    public record Sources(
        List<Document> Documents,
        List<Reglement> Reglements,
        List<Commande> Commandes,
        List<BulletinSalaire> Bulletins,
        List<Salarie> Salaries,
        List<Tiers> Tiers,
        List<Planning> Plannings,
        List<SoldeBancaire> Soldes,
        List<EtapePaiement> EcheancierDefaut,
        List<Chantier>? Chantiers = null,       // taux auto-liquidation (source de l'UF chantier)
        List<Affaire>? Affaires = null,         // Affaires (fusionnées) → rattachement des Projets
        List<Impot>? Impots = null)             // impôts saisis (prélèvements déductifs)
    {
        /// <summary>
        /// Never returns null: when no merged Affaires list was supplied, callers get a fresh empty
        /// list each time, so items added to it are not kept in Sources.
        /// </summary>
        public List<Affaire> LesAffaires => Affaires ?? new();
        /// <summary>
        /// Linear search over Tiers on each call; an unknown id, or a third party whose ToString
        /// gives null, yields an empty string rather than null, so display code can concatenate the
        /// result directly. With duplicate ids the first match wins.
        /// </summary>
        public string NomTiers(int id) => Tiers.FirstOrDefault(t => t.Id == id)?.ToString() ?? "";
        /// <summary>Ce qui est déjà déclaré pour une période de charges sociales (« SS 2026-10 »,
        /// « IRPF 2026-T4 ») : les factures fournisseurs générées pour elle et l'impôt de sa période.</summary>
        public decimal SommePaiements(string periode)
        {
            var mois = FacturesSociales.MoisDe(periode);
            var (modele, libelle) = periode.StartsWith("SS")
                ? ("SS", mois is { } m ? FacturesSociales.PeriodeImpotSs(m) : null)
                : ("111", mois is { } t ? FacturesSociales.PeriodeImpotIrpf(t) : null);
            return Documents.Where(d => d.Sens == Sens.Fournisseur && d.PeriodeGeneree == periode).Sum(d => d.TotalTTC)
                + (Impots ?? []).Where(i => i.Modele == modele && i.Periode == libelle).Sum(i => Math.Abs(i.Montant));
        }
    }

    // ── PÉRIODES (bandeau biseauté + grille) ──
    // Du/Au bornent la période pour savoir si une date y tombe.
    public record Periode(DateTime Du, DateTime Au, string Titre);

    // ── LIGNES (entrées/sorties/rapprochement) ──
    public record LigneTresorerie(string Nom, Rubrique? Rubrique, decimal[] Montants, bool EstTotal,
                                  Func<MouvementPrevu, bool>? Filtre = null, string? Scenario = null)
        : ILigneTotal;

    // ── TABLEAU CALCULÉ ──
    public partial record Tableau(List<Periode> Periodes, List<LigneTresorerie> Lignes, List<MouvementPrevu> Mouvements,
        decimal SoldeDepart, DateTime? DateSolde, decimal PointBas, Periode PeriodePointBas,
        decimal[] SoldeFinReel, decimal PointBasReel, Periode PeriodePointBasReel);
}
