using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>Le prévisionnel de trésorerie d'une petite société : soldes de fin par semaine et point bas.</summary>
[Collection("Donnees")]
public class TresorerieTests
{
    static Document Facture(int id, Sens sens, DateTime date, DateTime echeance, decimal ttc) => new()
    {
        Id = id, Type = TypeDocument.Facture, Sens = sens, Statut = sens == Sens.Client ? "Émise" : "Reçue",
        Date = date, Echeance = echeance, Lignes = [new Ligne { Quantite = 1, PrixUnitaire = ttc, TauxTva = 0 }],
    };

    [Fact]
    public void SoldesDeFinEtPointBasParSemaine()
    {
        var jeudi = new DateTime(2026, 11, 12);
        try
        {
            DonneesDeTest.Charger(documents: [Facture(1, Sens.Client, jeudi, jeudi.AddDays(6), 500),
                                              Facture(2, Sens.Fournisseur, jeudi, jeudi.AddDays(13), 2000)],
                                  soldes: [new SoldeBancaire("ES12", jeudi, 1000)]);
            var t = Tresorerie.Calculer(Tresorerie.SourcesActuelles(), jeudi.AddDays(3));

            Assert.Equal(new DateTime(2026, 11, 9), t.Periodes[0].Du);
            Assert.Equal([1000m, 1500m, -500m, -500m], t.Lignes.Single(l => l.Nom == T.Tre_SoldeFin).Montants[..4]);
            Assert.Equal((-500m, 2), (t.PointBas, t.Periodes.IndexOf(t.PeriodePointBas)));
        }
        finally { DonneesDeTest.Charger(); }
    }
}
