using DalsaLix.Models;
using DalsaLix.Services;

namespace ServeurErp.Tests;

/// <summary>La banque (issue 15) par le code du programme, enregistrée par le serveur de remplacement.</summary>
[Collection("Serveur")]
public class BanqueTests(ServeurJetable serveur)
{
    [Fact]
    public async Task RapprochementAutomatique_LeMontantPuisLeTiersDuLibelleDepartagent()
    {
        _ = serveur;
        Donnees.Charger(1);
        Tiers Fournisseur(string societe) => new() { Id = Stockage.NouvelId("tiers"), Fournisseur = true, Societe = societe, Nom = "" };
        Document Facture(Tiers t, string numero) => new()
        {
            Id = Stockage.NouvelId("document"), Type = TypeDocument.Facture, Sens = Sens.Fournisseur, TiersId = t.Id, Numero = numero,
            Date = new DateTime(2026, 12, 1), Statut = "Reçue", Lignes = [new Ligne { Quantite = 1, PrixUnitaire = 250, TauxTva = 21 }],
        };
        var (lopez, ruiz) = (Fournisseur("Ferreteria Lopez"), Fournisseur("Maderas Ruiz"));
        var (fLopez, fRuiz) = (Facture(lopez, "FL-77"), Facture(ruiz, "MR-12"));
        var mouvement = new MouvementBancaire { Id = Stockage.NouvelId("mouvement_bancaire"), Compte = "ES76", Date = new DateTime(2026, 12, 5),
            Libelle = "TRANSFERENCIA A MADERAS RUIZ", Montant = -302.50m };
        Assert.True(Donnees.Enregistrer(lopez, ruiz, fLopez, fRuiz, mouvement));
        Donnees.Charger(1);

        // Deux factures de 302,50 € : le libellé désigne Ruiz, sa facture seule est payée par la ligne.
        var compteRendu = new List<string>();
        Assert.True(await RapprochementBancaire.Automatique(compteRendu, Donnees.Mouvements.Single(m => m.Id == mouvement.Id)));
        Donnees.Charger(1);
        var reglement = Assert.Single(Donnees.Reglements, r => r.MouvementId == mouvement.Id);
        Assert.Equal((fRuiz.Id, 302.50m), (reglement.FactureId, reglement.Montant));
        Assert.Contains("MR-12", Assert.Single(compteRendu));
    }
}
