/*
 * Tests the manual matching of a 150 supplier invoice and its pending payment against two bank
 * debits. Serveur points Api at a local HTTP listener, which returns a token for authentication
 * and an increasing integer for every other request. The test runs Decrire, then Repartir, then
 * Appliquer. It restores the previous Api address and the default data in finally.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>Le rapprochement à la main d'une facture et de son règlement en attente avec deux mouvements du relevé.</summary>
[Collection("Donnees")]
public class RapprochementTests
{
    /// <summary>Le serveur ERP réduit à ce que la création d'un règlement lui demande : la session, puis des identifiants neufs.</summary>
    static HttpListener Serveur(int premierId)
    {
        // Port 0 lets the system choose a free loopback port. It is released at once so that
        // HttpListener can bind it.
        var libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        var adresse = $"http://127.0.0.1:{((IPEndPoint)libre.LocalEndpoint).Port}/";
        libre.Stop();
        var ecoute = new HttpListener { Prefixes = { adresse } };
        ecoute.Start();
        // Each request other than authentication consumes one id, so the first payment created
        // receives premierId.
        _ = Task.Run(async () =>
        {
            for (var id = premierId; ; )
            {
                var c = await ecoute.GetContextAsync();
                var corps = Encoding.UTF8.GetBytes(c.Request.Url!.AbsolutePath.EndsWith("auth/connexion") ? "{\"jeton\":\"t\"}" : $"{id++}");
                await c.Response.OutputStream.WriteAsync(corps);
                c.Response.Close();
            }
        });
        Api.Adresse = new Uri(adresse);
        Api.Connecter("test", "test");
        return ecoute;
    }

    [Fact]
    public void LeReglementEnAttenteSeCoupeSurLesDeuxDebits()
    {
        var facture = new Document { Id = 1, Type = TypeDocument.Facture, Sens = Sens.Fournisseur, TiersId = 3, Statut = "Reçue",
            Lignes = [new Ligne { Quantite = 1, PrixUnitaire = 150, TauxTva = 0 }] };
        var attente = new Reglement { Id = 7, FactureId = 1, TiersId = 3, Sens = Sens.Fournisseur, Montant = 150, Date = new DateTime(2025, 11, 3) };
        var credit = new MouvementBancaire { Id = 19, Montant = 80 };
        var debit100 = new MouvementBancaire { Id = 20, Montant = -100, Date = new DateTime(2025, 11, 5) };
        var debit50 = new MouvementBancaire { Id = 21, Montant = -50, Date = new DateTime(2025, 11, 6) };
        // The address is kept so that the finally block can put it back.
        var adresse = Api.Adresse;
        using var serveur = Serveur(41);
        try
        {
            DonneesDeTest.Charger(documents: [facture], reglements: [attente], mouvements: [credit, debit100, debit50]);
            var fiche = RapprochementManuel.Decrire(facture);
            Assert.Equal((150m, attente), (fiche.ARapprocher, Assert.Single(fiche.EnAttente)));

            // Le crédit ne paie pas un fournisseur ; un plafond arrête la répartition.
            (MouvementBancaire, decimal)[] dispo = [(credit, 80), (debit100, 100), (debit50, 50)];
            // The credit is skipped for a supplier. With a cap of 120, debit100 gives 100 and
            // debit50 gives only the remaining 20.
            Assert.Equal([100m, 20m], RapprochementManuel.Repartir([fiche], dispo, 120).Select(p => p.Montant));
            var parts = RapprochementManuel.Repartir([fiche], dispo);

            // The pending payment keeps 50 on movement 21. A new copy with server id 41 takes 100
            // on movement 20.
            var touches = RapprochementManuel.Appliquer(parts);
            var copie = Assert.IsType<Reglement>(touches[1]);
            Assert.Equal([attente, copie], touches);
            Assert.Equal((41, 1, 100m, 20), (copie.Id, copie.FactureId, copie.Montant, copie.MouvementId));
            Assert.Equal((50m, 21), (attente.Montant, attente.MouvementId));
            Assert.Contains(copie, Donnees.Reglements);
        }
        finally
        {
            DonneesDeTest.Charger();
            Api.Adresse = adresse;
        }
    }
}
