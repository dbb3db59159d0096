using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>Une commande fournisseur : son TTC saisi, et ce qu'il en reste à payer une fois ses factures et acomptes comptés.</summary>
[Collection("Donnees")]
public class CommandesTests
{
    [Fact]
    public void UnTtcSaisiFigeLeTtcEtEnDeduitLeHt()
    {
        var c = new Commande { TauxTva = 10m, TtcSaisi = 10m };
        Assert.Equal((9.09m, 10m), (c.MontantHT, c.TotalTTC));
        // Un autre taux refait le HT à TTC constant ; recalculé, 8,26 HT à 21 % ferait 9,99.
        c.TauxTva = 21m;
        Assert.Equal((8.26m, 10m, 1.74m), (c.MontantHT, c.TotalTTC, c.TotalTva));
        // Un HT existe : un TTC saisi ne l'écrase pas ; un HT tapé rend le TTC au calcul.
        c.TtcSaisi = 50m;
        Assert.Equal(10m, c.TotalTTC);
        c.MontantHT = 200m;
        Assert.Equal(242m, c.TotalTTC);
    }

    [Fact]
    public void LeResteDeduitLaPartDeChaqueFactureEtLesAcomptesDeLaCommande()
    {
        var a = new Commande { Id = 9101, MontantHT = 400m };
        var b = new Commande { Id = 9102, MontantHT = 600m };
        // Une facture de 605 TTC pour les deux : 40 % à a, 60 % à b.
        var f = new Document { Id = 9103, Type = TypeDocument.Facture, Sens = Sens.Fournisseur, CommandeIds = [a.Id, b.Id],
            Lignes = { new Ligne { PrixUnitaire = 500m } } };
        try
        {
            DonneesDeTest.Charger(commandes: [a, b], documents: [f],
                reglements: [new Reglement { CommandeId = a.Id, Sens = Sens.Fournisseur, Montant = 100m }]);
            Assert.Equal((484m - 242m - 100m, 726m - 363m), (a.ResteAPayer, b.ResteAPayer));
        }
        finally { DonneesDeTest.Charger(); }
    }
}
