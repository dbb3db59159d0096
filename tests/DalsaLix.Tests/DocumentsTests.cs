using DalsaLix.Models;

namespace DalsaLix.Tests;

/// <summary>Les totaux d'une ligne et d'un document : prix appliqué, arrondis, TVA par taux, TTC écrit.</summary>
public class DocumentsTests
{
    [Fact]
    public void UneLigneArronditSonProduitPuisSaTvaEtPrendLePrixDuDetailAFauteDePrixForce()
    {
        var l = new Ligne { Quantite = 3, PrixUnitaire = 0.335m };
        Assert.Equal((1.01m, 0.21m, 1.22m), (l.TotalHT, l.TotalTva, l.TotalTTC));

        // Sans prix forcé, le prix est celui du détail : la vente de la main-d'œuvre (pas son revient) et les composants.
        l = new Ligne { Quantite = 2, TauxTva = 10, MainOeuvre = [new() { Heures = 1.5m, TauxRevient = 25m, TauxVente = 40m }],
            Detail = [new() { Quantite = 2.5m, PrixUnitaire = 3.99m }] };
        Assert.Equal((139.96m, 14m), (l.TotalHT, l.TotalTva));
        l.PrixUnitaire = 100m;
        Assert.Equal(200m, l.TotalHT);
        // Le prix forcé se répartit sur les catégories au prorata du détail : les parts refont le total HT.
        Assert.Equal(new (int?, decimal)[] { (2, 171.48m), (null, 28.52m) }, l.PartsParCategorie(2));
    }

    [Fact]
    public void UnDocumentArronditSaTvaTauxParTauxEtSonTtcEcritPrime()
    {
        var d = new Document { Type = TypeDocument.Facture, Lignes =
        {
            new Ligne { PrixUnitaire = 1.25m, TauxTva = 10 }, new Ligne { PrixUnitaire = 100m }, new Ligne { PrixUnitaire = 1.25m, TauxTva = 10 },
        } };
        Assert.Equal([new(21m, 100m, 21m), new(10m, 2.5m, 0.25m)], d.TvaParTaux);
        Assert.Equal((102.5m, 21.25m, 123.75m), (d.TotalHT, d.TotalTva, d.TotalTTC));

        // Le TTC écrit sur l'original l'emporte ; la TVA prend l'écart.
        d.TotalTtcDocument = 123.8m;
        Assert.Equal((123.8m, 21.3m, 123.75m), (d.TotalTTC, d.TotalTva, d.TotalTtcCalcule));
    }
}

/// <summary>L'échéancier : une étape ajoutée prend le reste jusqu'à 100 %, le total est signalé faux dès qu'il manque 100.</summary>
public class EcheancierTests
{
    [Fact]
    public void UneEtapeAjouteePrendLeResteEtLeTotalFauxSuitLesModifications()
    {
        var etapes = new System.Collections.ObjectModel.ObservableCollection<EtapePaiement> { new() { Pourcentage = 30 } };
        var ech = new DalsaLix.ViewModels.EcheancierEdition(etapes);
        Assert.True(ech.TotalFaux);
        ech.AjouterCommand.Execute(null);
        Assert.Equal((70m, 100m, false), (etapes[1].Pourcentage, ech.Total, ech.TotalFaux));
        var signale = new List<string?>();
        ech.PropertyChanged += (_, a) => signale.Add(a.PropertyName);
        etapes[0].Pourcentage = 20;
        Assert.True(ech.TotalFaux);
        Assert.Contains(nameof(ech.TotalFaux), signale);
        ech.Choisie = etapes[1]; ech.SupprimerCommand.Execute(null);
        Assert.Equal(20m, ech.Total);
    }
}
