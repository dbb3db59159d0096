using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace ServeurErp.Tests;

/// <summary>Les affaires et les commandes fournisseur, menées par les écrans du programme
/// (SignatureViewModel, PerteViewModel, CommandeViewModel) et enregistrées au serveur.</summary>
[Collection("Serveur")]
public class AffairesCommandesTests(ServeurJetable serveur)
{
    [Fact]
    public void SignerEcritAffaireDevisEtChantierEnUnEnregistrement_LeProspectDevientClient()
    {
        Donnees.Charger(1);
        var client = Donnees.NouveauTiers();
        client.Nom = "Martin";
        var affaire = Donnees.NouvelleAffaire(client.Id);
        affaire.Intitule = "Cuisine";
        var devis = Donnees.NouveauDevis(affaire);
        devis.Lignes.Add(new Ligne { Quantite = 2, PrixUnitaire = 500 });
        Assert.True(Donnees.EnregistrerOuAnnuler(client, affaire, devis));
        Assert.Equal("prospect", Relations.CodeStatut(client, Donnees.Affaires));

        var signature = new SignatureViewModel(affaire, devis) { NomChantier = "Cuisine Martin" };
        Assert.Null(signature.Refus);
        Assert.True(signature.Signer());

        var relu = Stockage.Charger(1);
        var a = relu.Affaires.Single(x => x.Id == affaire.Id);
        Assert.Equal((EtapeAffaire.Signee, 1000m, devis.Id), (a.Etape, a.MontantSigne, a.DevisValideId));
        Assert.Equal("Accepté", relu.Documents.Single(d => d.Id == devis.Id).Statut);
        Assert.Equal("Cuisine Martin", relu.Chantiers.Single(c => c.Id == a.ChantierId).Nom);
        Assert.Equal("client", Relations.CodeStatut(client, Donnees.Affaires));
    }

    [Fact]
    public void UneAffairePerdueVeutUnMotif_RouverteElleRepartSansLui()
    {
        Donnees.Charger(1);
        var client = Donnees.NouveauTiers();
        client.Nom = "Garcia";
        var affaire = Donnees.NouvelleAffaire(client.Id);
        Assert.True(Donnees.EnregistrerOuAnnuler(client, affaire));

        var perte = new PerteViewModel(affaire) { Motif = "  " };
        Assert.NotNull(perte.Refus);
        perte.Motif = "Trop cher";
        Assert.Null(perte.Refus);
        Assert.True(Donnees.EnregistrerOuAnnuler([.. Donnees.Perdre(affaire, perte.Motif)]));
        var perdue = Stockage.Charger(1).Affaires.Single(x => x.Id == affaire.Id);
        Assert.Equal((EtapeAffaire.Perdue, "Trop cher"), (perdue.Etape, perdue.MotifPerte));
        Assert.Equal("perdu", Relations.CodeStatut(client, Donnees.Affaires));

        Assert.True(Donnees.EnregistrerOuAnnuler([.. Donnees.Rouvrir(affaire)]));
        var relu = Stockage.Charger(1);
        Assert.Equal((EtapeAffaire.Nouvelle, ""), relu.Affaires.Where(x => x.Id == affaire.Id).Select(x => (x.Etape, x.MotifPerte)).Single());
        Assert.Contains(relu.Notes, n => n.AffaireId == affaire.Id && n.Cloturee && n.Texte.Contains("Trop cher"));
    }

    [Fact]
    public void UneFactureLieeALaCommandeEnReduitLeResteAFacturer_DetacheeElleLeRend()
    {
        Donnees.Charger(1);
        var fournisseur = Donnees.NouveauTiers(fournisseur: true);
        fournisseur.Societe = "Brico";
        var commande = Donnees.NouvelleCommande(fournisseur.Id);
        commande.MontantHT = 1000;
        var facture = Donnees.NouveauDocument(TypeDocument.Facture, Sens.Fournisseur, fournisseur.Id);
        facture.Lignes.Add(new Ligne { PrixUnitaire = 400 });
        Assert.True(Donnees.EnregistrerOuAnnuler(fournisseur, commande, facture));

        var vm = new CommandeViewModel(commande);
        Assert.Contains(facture, vm.FacturesLiables);
        vm.FactureALier = facture;
        vm.LierFactureCommand.Execute(null);
        Assert.Equal((400m, 600m), (vm.Facture, vm.ResteAFacturer));
        Assert.Equal([commande.Id], Stockage.Charger(1).Documents.Single(d => d.Id == facture.Id).CommandeIds);

        vm.FactureSelectionnee = facture;
        vm.DetacherFactureCommand.Execute(null);
        Assert.Equal(1000m, vm.ResteAFacturer);
        Assert.Empty(Stockage.Charger(1).Documents.Single(d => d.Id == facture.Id).CommandeIds);
    }

    [Fact]
    public async Task CloturerUneActionLEnregistreCloseEtOuvreLaSuivanteAvecLesMemesDestinataires()
    {
        Donnees.Charger(1);
        var client = Donnees.NouveauTiers();
        client.Nom = "Lopez";
        var note = Donnees.NouvelleNote(tiersId: client.Id);
        note.Texte = "Rappeler";
        note.JoursAvertissement = 5;
        Assert.True(Donnees.EnregistrerOuAnnuler(client, note));

        var suivante = await new NoteSuiviViewModel(note).CloturerEtCreer();

        Assert.True(Stockage.Charger(1).Notes.Single(n => n.Id == note.Id).Cloturee);
        Assert.NotNull(suivante);
        Assert.Equal((client.Id, false, 5), (suivante.TiersId, suivante.Cloturee, suivante.JoursAvertissement));
    }
}
