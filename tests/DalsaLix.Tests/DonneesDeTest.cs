using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>Charge dans Donnees une petite société tenue en mémoire ; sans argument, la remet à vide.
/// Les tests qui s'en servent sont de la collection « Donnees ».</summary>
static class DonneesDeTest
{
    public static void Charger(Societe? societe = null, List<Document>? documents = null, List<Reglement>? reglements = null,
        List<MouvementBancaire>? mouvements = null, List<SoldeBancaire>? soldes = null) =>
        Donnees.Charger(new DonneesSociete(societe ?? new(), [], documents ?? [], reglements ?? [], [], mouvements ?? [],
            [], [], [], [], [], [], [], [], [], Soldes: soldes));
}
