using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>Charge dans Donnees une petite société tenue en mémoire, comme après sa lecture sur le serveur ;
/// sans argument, la remet à vide. Les tests qui s'en servent sont de la collection « Donnees ».</summary>
static class DonneesDeTest
{
    public static void Charger(Societe? societe = null, List<Tiers>? tiers = null, List<Document>? documents = null,
        List<Reglement>? reglements = null, List<MouvementBancaire>? mouvements = null, List<Salarie>? salaries = null,
        List<BulletinSalaire>? bulletins = null, List<Absence>? absences = null, List<SoldeBancaire>? soldes = null, List<Commande>? commandes = null,
        List<Chantier>? chantiers = null, List<Affaire>? affaires = null, List<HeuresChantier>? heures = null) =>
        Donnees.Charger(new DonneesSociete(societe ?? new(), tiers ?? [], documents ?? [], reglements ?? [], commandes ?? [], mouvements ?? [],
            salaries ?? [], bulletins ?? [], [], chantiers ?? [], affaires ?? [], [], [], [], heures ?? [], Absences: absences, Soldes: soldes));
}
