/*
 * Checks supplier orders against their invoices: Rattachement.Chercher proposes the invoices that
 * make up an order's amount, payments shared by an order and its invoice count once, and the
 * claims view models list payments and orders lacking a matching invoice. Tests that read shared
 * data load it with DonneesDeTest.Charger and reload it empty in finally.
 */
using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Tests;

/// <summary>Les commandes fournisseur face à leurs factures : rattachement, factures à réclamer.</summary>
[Collection("Donnees")]
public class AchatsTests
{
    static readonly DateTime Jour = new(2025, 3, 1);

    static Commande Commande(int id, decimal ht, int tiers = 1) =>
        new() { Id = id, Numero = $"CF-{id}", TiersId = tiers, Date = Jour, MontantHT = ht };

    /// <summary>
    /// Tiers comes before the params array, so an invoice tied to orders must give it explicitly,
    /// as in Facture(10, 1000, 1, 1); adding id days to Jour gives each invoice its own date.
    /// </summary>
    static Document Facture(int id, decimal ht, int tiers = 1, params int[] commandes) => new()
    {
        Id = id, Type = TypeDocument.Facture, Sens = Sens.Fournisseur, TiersId = tiers, Date = Jour.AddDays(id),
        Lignes = [new Ligne { PrixUnitaire = ht }], CommandeIds = [.. commandes],
    };

    [Fact]
    public void UneCommandeSeRattacheAuxFacturesDuFournisseurQuiEnFontLeMontant()
    {
        var commande = Commande(1, 1000);
        // Only 300 + 700 reach the order's 1000; the 450 does not fit, and the exact 1000 is left
        // out because it belongs to supplier 2.
        var factures = new List<Document> { Facture(10, 300), Facture(11, 450), Facture(12, 700), Facture(13, 1000, tiers: 2) };

        var proposition = Assert.Single(Rattachement.Chercher([commande], factures, null, CancellationToken.None).Propositions);

        Assert.Same(commande, proposition.Commande);
        Assert.Equal([10, 12], proposition.Factures.Select(f => f.Id).Order());
    }

    [Fact]
    public void UnAcompteReporteSurLaFactureNeCompteQuUneFoisDansLeResteARegler()
    {
        try
        {
            var commande = Commande(1, 1000);
            // The deposit of the order, passed to its invoice, keeps its order: it is one payment.
            DonneesDeTest.Charger(commandes: [commande], documents: [Facture(10, 1000, 1, 1)], reglements:
                [new Reglement { Id = 30, Sens = Sens.Fournisseur, TiersId = 1, CommandeId = 1, FactureId = 10, Montant = 500 },
                 new Reglement { Id = 31, Sens = Sens.Fournisseur, TiersId = 1, FactureId = 10, Montant = 600 }]);
            // Payment 30 names both the order and the invoice, payment 31 only the invoice;
            // DejaPaye sums them once to 1100 and ResteAPayer is 0, while the view model still
            // shows 110 to settle.
            Assert.Equal((110m, 1100m, 0m), (new CommandeViewModel(commande).ResteARegler, commande.DejaPaye, commande.ResteAPayer));
        }
        finally { DonneesDeTest.Charger(); }
    }

    [Fact]
    public void LesListesAReclamer_PaiementsSansFactureEtCommandesIncompletes_MettreAJourAligneLaCommande()
    {
        try
        {
            // Order 1 has no invoice, order 2 one of exactly 500, order 3 one of 200 against 300,
            // and order 4 one of 150 against 100; complete order 2 is absent from the expected
            // states.
            Commande sansFacture = Commande(1, 1000), complete = Commande(2, 500), partielle = Commande(3, 300), enErreur = Commande(4, 100);
            // Only this movement, classed "Facture à réclamer", is expected among the payments;
            // movement 21 has no classement.
            var paiement = new MouvementBancaire { Id = 20, TiersId = 1, Montant = -80, Date = Jour, Classement = "Facture à réclamer" };
            DonneesDeTest.Charger(tiers: [new Tiers { Id = 1, Societe = "Brico" }], commandes: [sansFacture, complete, partielle, enErreur],
                documents: [Facture(10, 500, 1, 2), Facture(11, 200, 1, 3), Facture(12, 150, 1, 4)],
                mouvements: [paiement, new MouvementBancaire { Id = 21, TiersId = 1, Montant = -90, Date = Jour }]);

            var areclamer = new FacturesAReclamerViewModel();
            areclamer.Rafraichir();
            Assert.Equal([paiement], areclamer.Paiements);
            Assert.Equal([(sansFacture, "Sans facture"), (partielle, "Facture partielle"), (enErreur, "Erreur")],
                areclamer.Commandes.Select(x => (x.Commande, x.Etat)).OrderBy(x => x.Commande.Id));

            var paye = new FacturesAReclamerListeViewModel();
            paye.Rafraichir();
            Assert.Equal(4, paye.Lignes.Count);
            Assert.Contains(paye.Lignes, l => l.Type == "Paiement sans facture" && l.DejaPaye == 80);

            // Aligning the over-invoiced order returns true, sets its HT to the 150 invoiced and
            // gives it the state "Validée".
            Assert.True(Donnees.AlignerSurFactures(enErreur));
            Assert.Equal((150m, "Validée"), (enErreur.MontantHT, Donnees.EtatCommande(enErreur, Donnees.Commandes, Donnees.Documents)));
        }
        finally { DonneesDeTest.Charger(); }
    }
}
