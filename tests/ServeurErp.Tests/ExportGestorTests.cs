/*
 * Builds one client with two March 2025 invoices, each 1000 plus 21% VAT, and reconciles only the
 * first through a 1210 bank movement and payment. It saves and reloads the data, then runs the
 * month's Gestor export into a temporary folder that is deleted afterwards. After reloading, it
 * checks that only the reconciled invoice is stamped with a Gestor number and the export flag. It
 * also checks that its figures fill the third worksheet's only written row and that the unpaid
 * invoice is reported in the first sheet.
 */
using ClosedXML.Excel;
using DalsaLix.Models;
using DalsaLix.Services;

namespace ServeurErp.Tests;

/// <summary>L'export Gestor du mois par le code du programme, marqué par le serveur de remplacement.</summary>
[Collection("Serveur")]
public class ExportGestorTests(ServeurJetable serveur)
{
    [Fact]
    public async Task Exporter_NumeroteLaFactureRapprocheeEtEcritLeClasseur()
    {
        // The fixture is not read directly; naming it keeps the constructor parameter in use,
        // while the collection attribute makes sure the shared server is running.
        _ = serveur;
        Donnees.Charger(1);
        var mars = new DateTime(2025, 3, 1);
        var client = new Tiers { Id = Stockage.NouvelId("tiers"), Societe = "Obras Mar", Nom = "", NumeroFiscal = "B12345678" };
        // Each invoice is one line of quantity 1 at 1000 with 21% VAT, so 1000 + 210 = 1210, the
        // same amount carried by the movement and the payment.
        Document Facture(string numero, int jour) => new()
        {
            Id = Stockage.NouvelId("document"), Type = TypeDocument.Facture, Sens = Sens.Client, TiersId = client.Id, Numero = numero,
            Date = mars.AddDays(jour), Statut = "Émise", Lignes = [new Ligne { Quantite = 1, PrixUnitaire = 1000, TauxTva = 21 }],
        };
        var (payee, impayee) = (Facture("F2025-0001", 2), Facture("F2025-0002", 9));
        var mouvement = new MouvementBancaire { Id = Stockage.NouvelId("mouvement_bancaire"), Compte = "ES76", Date = mars.AddDays(14),
            Libelle = "TRANSFERENCIA OBRAS MAR", Montant = 1210 };
        // Only the first invoice gets a payment linked to the movement; the second has none, which
        // is what leaves it unpaid.
        var reglement = new Reglement { Id = Stockage.NouvelId("reglement"), Sens = Sens.Client, TiersId = client.Id, FactureId = payee.Id,
            MouvementId = mouvement.Id, Montant = 1210, Date = mouvement.Date };
        Assert.True(Donnees.Enregistrer(client, payee, impayee, mouvement, reglement));
        Donnees.Charger(1);
        var dossier = Directory.CreateTempSubdirectory("gestor.").FullName;
        try
        {
            var bilan = await ExportGestor.Exporter(mars, dossier);

            // Seule la facture rapprochée prend un numéro de sa série et de son mois, gardé par le serveur.
            Donnees.Charger(1);
            // The id order fixes the tuple order: the reconciled invoice expects a number and the
            // flag set, the other null and false.
            Assert.Equal([("F2503001", true), (null, false)],
                new[] { payee.Id, impayee.Id }.Select(id => Donnees.Documents.Single(d => d.Id == id)).Select(d => (d.NumeroGestor, d.ExportGestor)));
            using var classeur = new XLWorkbook(bilan.Classeur);
            // Columns 1, 4 and 5 give the Gestor number, the invoice's own number and the tax id;
            // columns 7 to 9 give base 1000, VAT 210 and total 1210. An empty row 3 shows the
            // unpaid invoice is not written on this sheet.
            var emise = classeur.Worksheet(3).Row(2);
            Assert.Equal(["F2503001", "F2025-0001", "B12345678"], new[] { 1, 4, 5 }.Select(c => emise.Cell(c).GetString()));
            Assert.Equal([1000m, 210m, 1210m], new[] { 7, 8, 9 }.Select(c => emise.Cell(c).GetValue<decimal>()));
            Assert.True(classeur.Worksheet(3).Row(3).IsEmpty());
            // L'impayée figure parmi les incidences du résumé.
            Assert.Contains(classeur.Worksheet(1).RowsUsed(), r => r.Cell(2).GetString().StartsWith("F2025-0002") && r.Cell(3).GetValue<decimal>() == 1210);
        }
        finally { Directory.Delete(dossier, true); }
    }
}
