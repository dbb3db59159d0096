using System;
using System.Collections.Generic;
using DalsaLix.Models;
using static DalsaLix.Services.Depenses;

namespace DalsaLix.ViewModels
{
    /// <summary>Représente une ligne d'affichage dans la fiche d'un chantier.</summary>
    public class ChantierViewModel
    {
        /// <summary>Type de tiers.</summary>
        public enum ChoixType
        {
            /// <summary>
            /// Client is the first member, so a new instance has type Client and TypeModifiable is
            /// false until Type is set.
            /// </summary>
            Client,
            Fournisseur
        }

        /// <summary>
        /// Les factures clients associées à ce chantier.
        /// Assignées depuis ChantiersService au chargement depuis la BDD.
        /// Marge = TotalHT (commande) - TotalFacturéClientHT
        /// </summary>
        public List<Document> FacturesClients { get; set; } = new();

        /// <summary>Les factures fournisseurs associées à ce chantier.</summary>
        public List<Document> FacturesFournisseurs { get; set; } = new();
        /// <summary>Type du tiers (Client ou Fournisseur).</summary>
        public ChoixType Type { get; set; }

        /// <summary>Indique si le type peut être modifié (seulement pour Fournisseur).</summary>
        public bool TypeModifiable => Type == ChoixType.Fournisseur;
        /// <summary>Le nom du tiers (client ou fournisseur).</summary>
        public string NomClient { get; init; }

        /// <summary>Client associé à ce chantier (utilisé pour la vue FactureComplementaire).</summary>
        public Tiers Client { get; init; }

        /// <summary>Premier devis associé (par défaut Devis est vide).</summary>
        public Document PremierDevis { get; init; }

        /// <summary>Heures prévues (nullable pour les chantiers fournisseurs).</summary>
        public decimal? HeuresPrevues { get; set; }
        /// <summary>Marge en € = CA HT × taux marge / 100 — stockée par le service, pas calculée dans la vue.</summary>
        public decimal MargeVente { get; init; }
        /// <summary>Indique si la TVA est récuperable selon le régime TVA (paramètre utilisateur).</summary>
        public bool TvaRecuperable { get; set; }

        /// <summary>Indique si la marge du chantier est négative (pour affichage conditionnel dans la vue)</summary>
        public bool MargeVenteNegative => MargeVente < 0;

        /// <summary>Budget prévu du chantier (HT).</summary>
        public decimal? BudgetPrevu { get; set; }
        /// <summary>Décomposition des dépenses par catégorie budgétaire.</summary>
        public List<LigneCategorie> Depenses { get; set; } = new();
    }
}
