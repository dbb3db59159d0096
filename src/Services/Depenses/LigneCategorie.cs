using System.Collections.Generic;
using DalsaLix.Models;

namespace DalsaLix.Services.Depenses
{
    /// <summary>
    /// Ligne de dépense pour une catégorie donnée.
    /// Utilisée par DepensesService.GetDepensesParCategorieAsync et affichée dans
    /// la fiche chantier (ChantierViewModel.Depenses).
    /// </summary>
    public class LigneCategorie
    {
        // ── Identité ────────────────────────────────────────────────────────────

        /// <summary>Nom de la catégorie de dépense (avec hiérarchie "A > B > C").</summary>
        public string Categorie { get; set; } = string.Empty;

        /// <summary>Budget alloué à cette catégorie (HT).</summary>
        public decimal BudgetHT { get; set; }

        // ── Référence ────────────────────────────────────────────────────────

        /// <summary>Montant HT facturé au client correspondant à cette catégorie.
        /// Source : Document (Client) → DocumentLignes.Libelle == linkLabel</summary>
        public decimal FactureClientHT { get; set; }


        /// <summary>Montant HT restant à engager = BudgetHT - ArticleHT.</summary>
        public decimal EngageHT { get; set; }

        /// <summary>Montant TTC restant à engager (BudgetHT + tva_budget - ArticleTTC).</summary>
        public decimal EngageTTC { get; set; }

        /// <summary>Montant réglé pour cette catégorie (fournisseurs).</summary>
        public decimal Regle { get; set; }

        /// <summary>Montant restant à régler pour cette catégorie (fournisseurs).</summary>
        public decimal Reste { get; set; }

        // ── Comparaisons facturé client / budget ──────────────────────────────

        /// <summary>Écart HT = FactureClientHT - BudgetHT. Positif = dépassement, négatif = sous-réalisé.</summary>
        public decimal EcartHT => FactureClientHT - BudgetHT;

        /// <summary>Indique si le montant engagé dépasse le budget alloué.</summary>
        public bool EnDepassement => BudgetHT > 0 && EngageHT > BudgetHT;

        /// <summary>Budget alloué à cette catégorie (TTC). Null si pas de budget défini.</summary>
        public decimal? BudgetTTC { get; set; }

        /// <summary>Écart TTC = FactureClientTTC - BudgetTTC. Null si pas de budget défini.</summary>
        public decimal? EcartTTC { get; init; }

        /// <summary>Indique si le montant TTC engagé dépasse le budget alloué.</summary>
        public bool EnDepassementTTC { get; init; }

        // ── Devis et Commandes ────────────────────────────────────────────────

        /// <summary>Montant du reste à dépenser pour la ligne (Devis_TTC - Dépenses engagées).</summary>
        /// <summary>Null si pas de budget/devis défini.</summary>
        public decimal? ResteADepenser { get; set; }

        /// <summary>Montant HT des commandes fournisseurs facturées pour cette catégorie.
        /// Somme des PrixHT_Final des lignes de commandes liées au chantier,
        /// regroupées par libellé normalisé (couverture étendue via CommandeMapping → LibelleIndex).</summary>
        public decimal ArticleHT { get; set; }

        /// <summary>Montant TTC des commandes fournisseurs facturées pour cette catégorie.
        /// Somme des TotalTTC des commandes liées au chantier dont le libellé est sous cette catégorie.</summary>
        public decimal ArticleTTC { get; set; }

        /// <summary>Montant en heures pour cette catégorie.
        /// Source prioritaire : evtc-db HeuresTravail (main d'oeuvre main).
        /// Fallback : compta-db DocumentLignes.PrixHT (DPAE + ACHAT HEURES).</summary>
        public decimal ArticleHeure { get; set; }

        // ── Navigation ────────────────────────────────────────────────────────

        /// <summary>Commandes correspondant à cette catégorie.
        /// Source : compta-db LigneCommandes.Libelle → CommandeLigne</summary>
        public List<Commande>? Commandes { get; set; }
        /// <summary>
        /// A null list and an empty list both count as no orders.
        /// </summary>
        public bool ACommandes => Commandes != null && Commandes.Count > 0;
        /// <summary>
        /// Null until assigned; AFactures treats null and empty the same way.
        /// </summary>
        public List<Document>? Factures { get; set; }
        public bool AFactures => Factures != null && Factures.Count > 0;
        /// <summary>
        /// Hours lines for this category; AHeures is false when the list is null or empty.
        /// </summary>
        public List<HeuresChantier>? Heures { get; set; }
        public bool AHeures => Heures != null && Heures.Count > 0;
        /// <summary>
        /// True when any of the orders, invoices or hours lists has at least one item, whichever
        /// sources were filled.
        /// </summary>
        public bool ADetail => ACommandes || AFactures || AHeures;
    }
}
