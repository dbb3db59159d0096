/*
 * Checks bank reconciliation, taxes taken from bank debits and the partner current account against
 * the server. Each test creates rows with ids from Stockage.NouvelId and saves them with
 * Donnees.Enregistrer. It then calls Donnees.Charger(1), so the code under test works on freshly
 * reloaded lists. After each call it reloads again to see what was written. Each test picks out
 * its own rows through the year of the dates it gave them.
 */
using DalsaLix.Models;
using DalsaLix.Services;

namespace ServeurErp.Tests;

/// <summary>La banque par le code du programme, enregistrée par le serveur de remplacement.</summary>
[Collection("Serveur")]
public class BanqueTests(ServeurJetable serveur)
{
    [Fact]
    public async Task RapprochementAutomatique_LeMontantPuisLeTiersDuLibelleDepartagent()
    {
        // The server fixture is only referenced here. All access goes through Donnees and
        // Stockage.
        _ = serveur;
        Donnees.Charger(1);
        Tiers Fournisseur(string societe) => new() { Id = Stockage.NouvelId("tiers"), Fournisseur = true, Societe = societe, Nom = "" };
        // One line of 250 at 21 % VAT comes to 250 × 1.21 = 302.50, so both invoices match the
        // debit on amount alone.
        Document Facture(Tiers t, string numero) => new()
        {
            Id = Stockage.NouvelId("document"), Type = TypeDocument.Facture, Sens = Sens.Fournisseur, TiersId = t.Id, Numero = numero,
            Date = new DateTime(2026, 12, 1), Statut = "Reçue", Lignes = [new Ligne { Quantite = 1, PrixUnitaire = 250, TauxTva = 21 }],
        };
        var (lopez, ruiz) = (Fournisseur("Ferreteria Lopez"), Fournisseur("Maderas Ruiz"));
        var (fLopez, fRuiz) = (Facture(lopez, "FL-77"), Facture(ruiz, "MR-12"));
        // A debit of 302.50 whose label names the second supplier, which is what has to break the
        // tie.
        var mouvement = new MouvementBancaire { Id = Stockage.NouvelId("mouvement_bancaire"), Compte = "ES76", Date = new DateTime(2026, 12, 5),
            Libelle = "TRANSFERENCIA A MADERAS RUIZ", Montant = -302.50m };
        Assert.True(Donnees.Enregistrer(lopez, ruiz, fLopez, fRuiz, mouvement));
        Donnees.Charger(1);

        // Deux factures de 302,50 € : le libellé désigne Ruiz, sa facture seule est payée par la ligne.
        var compteRendu = new List<string>();
        // Run on this one movement, reconciliation must write one line to the report and one
        // payment of the full 302.50 to invoice MR-12.
        Assert.True(await RapprochementBancaire.Automatique(compteRendu, Donnees.Mouvements.Single(m => m.Id == mouvement.Id)));
        Donnees.Charger(1);
        var reglement = Assert.Single(Donnees.Reglements, r => r.MouvementId == mouvement.Id);
        Assert.Equal((fRuiz.Id, 302.50m), (reglement.FactureId, reglement.Montant));
        Assert.Contains("MR-12", Assert.Single(compteRendu));
    }
    /// <summary>
    /// Builds an unsaved movement on account ES76 with a fresh id.
    /// </summary>
    static MouvementBancaire Mouvement(DateTime date, string libelle, decimal montant) => new()
        { Id = Stockage.NouvelId("mouvement_bancaire"), Compte = "ES76", Date = date, Libelle = libelle, Montant = montant };

    [Fact]
    public async Task PrelevementsAeatEtTgss_ReconnusCommeImpots()
    {
        _ = serveur;
        Donnees.Charger(1);
        // A declared AEAT 303 tax, for the same amount as the MOD.303 debit two days later.
        var declare = new Impot { Id = Stockage.NouvelId("impot"), Date = new DateTime(2031, 4, 18), Organisme = "AEAT", Modele = "303", Montant = -1530.17m };
        var (mod303, tgss, mod111) = (Mouvement(new(2031, 4, 20), "IMPUESTOS MOD.303 AGENCIA TRIBUTARIA", -1530.17m),
            Mouvement(new(2031, 4, 28), "TGSS COTIZACION REGIMEN GENERAL", -850.33m), Mouvement(new(2031, 4, 21), "MODELO 111 RETENCIONES", -240.41m));
        // Une ligne de compte courant et un impôt sans date, du montant de la TGSS et du 111, ne se rapprochent pas.
        var sansDate = (new LigneCompteCourant { Id = Stockage.NouvelId("compte_courant"), Libelle = "Associé", Montant = -850.33m },
            new Impot { Id = Stockage.NouvelId("impot"), Organisme = "AEAT", Modele = "111", Montant = -240.41m });
        // Saved with two decoys: a current-account line at the TGSS amount and an undated tax at
        // the 111 amount.
        Assert.True(Donnees.Enregistrer(declare, mod303, tgss, mod111, sansDate.Item1, sansDate.Item2));
        Donnees.Charger(1);

        // Le MOD.303 prélevé paie l'impôt déclaré ; la TGSS et le 111, sans déclaration, restent libres.
        var compteRendu = new List<string>();
        // Given null and then the list, reconciliation runs over all movements dated 2031, and
        // only the 303 debit finds a declared tax to settle.
        Assert.True(await RapprochementBancaire.Automatique(compteRendu, null, Donnees.Mouvements.Where(m => m.Date?.Year == 2031).ToList()));
        Donnees.Charger(1);
        Assert.Equal(declare.Id, Assert.Single(Donnees.Reglements, r => r.MouvementId == mod303.Id).ImpotId);
        Assert.DoesNotContain(Donnees.Reglements, r => r.MouvementId == tgss.Id || r.MouvementId == mod111.Id);

        // Créés depuis la ligne, l'organisme et le modèle se lisent dans le libellé.
        foreach (var m in new[] { tgss, mod111 }) Assert.NotNull(ImpotsBanque.DepuisReleve(Donnees.Mouvements.Single(x => x.Id == m.Id)));
        // After taxes are created from the two movements left free, the reload must show each one
        // settled by a tax whose organism and model come from the label: TGSS with SS, AEAT with
        // 111, each at its movement's amount.
        Donnees.Charger(1);
        (string, string, decimal) Impot(MouvementBancaire m)
        {
            // Follows the payment tied to the movement to the tax it settles.
            var i = Donnees.Impots.Single(x => x.Id == Donnees.Reglements.Single(r => r.MouvementId == m.Id).ImpotId);
            return (i.Organisme, i.Modele, i.Montant);
        }
        Assert.Equal([("TGSS", "SS", -850.33m), ("AEAT", "111", -240.41m)], new[] { tgss, mod111 }.Select(Impot));
    }

    [Fact]
    public void CompteCourant_LeSoldeCumuleLignesSaisiesEtMouvements()
    {
        _ = serveur;
        Donnees.Charger(1);
        LigneCompteCourant Saisie(DateTime date, decimal montant) =>
            new() { Id = Stockage.NouvelId("compte_courant"), Date = date, Libelle = "Associé", Montant = montant };
        // A loan of 2000 in November and a repayment of 500 in December, on either side of a 3000
        // transfer on 10 December.
        var (pret, remboursement) = (Saisie(new(2032, 11, 2), 2000m), Saisie(new(2032, 12, 13), -500m));
        var traspaso = Mouvement(new(2032, 12, 10), "TRASPASO SOCIO JAVIER MARTIN", 3000m);
        Assert.True(Donnees.Enregistrer(pret, remboursement, traspaso));
        Donnees.Charger(1);

        // Le mouvement devient une ligne du compte, rapprochée de lui ; le solde court d'une ligne à l'autre.
        var depuisReleve = CompteCourant.DepuisReleve(Donnees.Mouvements.Single(m => m.Id == traspaso.Id));
        Assert.NotNull(depuisReleve);
        Donnees.Charger(1);
        var lignes = CompteCourant.Lignes();
        // The balance carried from lines before 2032, or 0, is taken off so that only this test's
        // running sum is checked: 2000, then 2000 + 3000 = 5000, then 5000 − 500 = 4500.
        var avant = lignes.TakeWhile(l => l.Date?.Year != 2032).LastOrDefault()?.Solde ?? 0;
        Assert.Equal([(2000m, false), (5000m, true), (4500m, false)],
            lignes.Where(l => l.Date?.Year == 2032).Select(l => (l.Solde - avant, l.Rapprochee == true)));
        // The only reconciled 2032 line must wrap the line that DepuisReleve created.
        Assert.Equal(depuisReleve.Id, ((LigneCompteCourant)lignes.Single(l => l.Rapprochee == true && l.Date?.Year == 2032).Element).Id);
    }
}
