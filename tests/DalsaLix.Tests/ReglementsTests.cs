using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>L'état de paiement d'une facture, d'après ses règlements : montant, sens et pointage sur le relevé.</summary>
[Collection("Donnees")]
public class ReglementsTests
{
    [Fact]
    public void LEtatDePaiementSuitLesReglementsEtLeurPointage()
    {
        var f = new Document { Id = 9201, Type = TypeDocument.Facture, Sens = Sens.Client, TotalTtcDocument = 100m };
        (string, string) Etat(string cle, string code) => (Langues.Affichage(cle), code);
        try
        {
            DonneesDeTest.Charger(documents: [f]);
            Assert.Equal(Etat("Impayée", "alerte"), (f.EtatPaiement, f.PaiementCode));
            var virement = new Reglement { FactureId = f.Id, Sens = Sens.Client, Montant = 60m };
            Donnees.Reglements.Add(virement);
            Assert.Equal(Etat("Partiellement réglée", "attente"), (f.EtatPaiement, f.PaiementCode));
            Assert.Equal(40m, f.Reste);
            // Des espèces n'attendent aucun relevé ; le virement, tant qu'il n'y est pas pointé, si.
            Donnees.Reglements.Add(new Reglement { FactureId = f.Id, Sens = Sens.Client, Montant = 40m, Mode = Reglement.Especes });
            Assert.Equal(Etat("Réglée non rapprochée", "ouverte"), (f.EtatPaiement, f.PaiementCode));
            virement.MouvementId = 1;
            Assert.Equal(Etat("Réglée", "signee"), (f.EtatPaiement, f.PaiementCode));
            // Un remboursement, de sens contraire, se déduit de ce qui est réglé.
            Donnees.Reglements.Add(new Reglement { FactureId = f.Id, Sens = Sens.Fournisseur, Montant = 100m, MouvementId = 2 });
            Assert.Equal(Etat("Impayée", "alerte"), (f.EtatPaiement, f.PaiementCode));
        }
        finally { DonneesDeTest.Charger(); }
    }
}
