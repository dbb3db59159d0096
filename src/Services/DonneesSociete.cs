using System.Collections.Generic;
using DalsaLix.Models;
namespace DalsaLix.Services;

/// <summary>Cache d'une société : ses référentiels + son fil de suivi + ses données de gestion
/// (tiers, documents, règlements, commandes, mouvements bancaires, salariés, bulletins, catégories).
/// Chargé à la sélection/création de la société dans la section courante.</summary>
public record DonneesSociete(
    Societe Societe,
    List<Tiers> Tiers,
    List<Document> Documents,
    List<Reglement> Reglements,
    List<Commande> Commandes,
    List<MouvementBancaire> Mouvements,
    List<Salarie> Salaries,
    List<BulletinSalaire> Bulletins,
    List<Categorie> Categories,
    List<Chantier> Chantiers,
    List<Affaire> Affaires,
    List<NoteSuivi> Notes,
    List<Responsable> Responsables,
    List<OrigineContact> Origines,
    List<HeuresChantier> Heures,
    List<Unite>? Unites = null,
    List<Absence>? Absences = null,
    List<CorpsMetier>? CorpsMetiers = null,
    List<DemandePrix>? DemandesPrix = null,
    List<Planning>? Plannings = null,
    List<SoldeBancaire>? Soldes = null,
    List<Scenario>? Scenarios = null,
    List<LigneCompteCourant>? ComptesCourants = null,
    List<Impot>? Impots = null,
    List<PosteBudget>? Budgets = null);
