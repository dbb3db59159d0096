/*
 * Tests the cash-flow forecast: weekly closing balances and the low point, monthly balances with
 * and without weighted deals and scenarios, and the dashboard tiles. Each test loads its own data
 * and reloads the defaults in finally.
 */
using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Tests;

/// <summary>Le prévisionnel de trésorerie d'une petite société : soldes de fin par semaine et point bas.</summary>
[Collection("Donnees")]
public class TresorerieTests
{
    /// <summary>
    /// A single line at 0 % VAT makes the invoice total equal ttc. The status depends on the side.
    /// </summary>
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
            // The start, Sunday 15 November, lies in the week beginning Monday 9 November.
            var t = Tresorerie.Calculer(Tresorerie.SourcesActuelles(), jeudi.AddDays(3));

            Assert.Equal(new DateTime(2026, 11, 9), t.Periodes[0].Du);
            // Trace: 1000 in the first week. The client's 500 due on 18 November gives 1500. The
            // supplier's 2000 due on 25 November gives -500, which then holds.
            Assert.Equal([1000m, 1500m, -500m, -500m], t.Lignes.Single(l => l.Nom == T.Tre_SoldeFin).Montants[..4]);
            // The low point of -500 is reported at index 2, the first week that reaches it.
            Assert.Equal((-500m, 2), (t.PointBas, t.Periodes.IndexOf(t.PeriodePointBas)));
        }
        finally { DonneesDeTest.Charger(); }
    }

    [Fact]
    public void ParMoisAvecEtSansPonderesPuisHypotheses()
    {
        var jeudi = new DateTime(2026, 11, 12);
        try
        {
            // Une affaire ouverte à 50 % de 10 000, signature prévue en janvier.
            DonneesDeTest.Charger(affaires: [new Affaire { Id = 1, Etape = EtapeAffaire.Nouvelle, PourcentageReussite = 50, MontantEstime = 10000,
                                              DateSignaturePrevue = new DateTime(2027, 1, 15) }],
                                  soldes: [new SoldeBancaire("ES12", jeudi, 1000)]);
            decimal[] Fin(bool sansPonderes, params Scenario[] sc) => Tresorerie.Calculer(Tresorerie.SourcesActuelles(sansPonderes), jeudi, sc, mensuel: true)
                .Lignes.Single(l => l.Nom == T.Tre_SoldeFin).Montants[..3];

            // Weighted, the deal adds 50 % of 10000, so 5000 in January: 1000 + 5000 = 6000.
            Assert.Equal([1000m, 1000m, 6000m], Fin(false));
            Assert.Equal([1000m, 1000m, 1000m], Fin(true));
            // Une rentrée de 3 000 le 28 décembre, et l'affaire tenue pour gagnée : son montant plein.
            var rentree = new Hypothese { Type = TypeHypothese.Ponctuelle, Libelle = "Subvención", Montant = 3000, Date = new DateTime(2026, 12, 28) };
            // The 3000 on 28 December brings December to 4000. The won deal then counts in full,
            // so January reaches 14000.
            Assert.Equal([1000m, 4000m, 14000m], Fin(false, new Scenario { Nom = "Essai", Hypotheses = [rentree, new() { Type = TypeHypothese.DevisGagne, AffaireId = 1 }] }));
        }
        finally { DonneesDeTest.Charger(); }
    }

    [Fact]
    public void TuilesDuTableauDeBord()
    {
        // Today's date is used because the tiles are judged relative to the current date.
        var j = DateTime.Today;
        try
        {
            // Invoice 1 is 10 days overdue. Invoice 2 is dated the first of the current month. The
            // supplier invoice is due in 5 days, and the -12 fee is unmatched.
            DonneesDeTest.Charger(
                documents: [Facture(1, Sens.Client, j.AddDays(-40), j.AddDays(-10), 1210), Facture(2, Sens.Client, j.AddDays(1 - j.Day), j.AddDays(30), 2420),
                            Facture(3, Sens.Fournisseur, j.AddDays(-3), j.AddDays(5), 605)],
                mouvements: [new MouvementBancaire { Id = 1, Compte = "ES12", Date = j.AddDays(-2), Montant = -12, Libelle = "COMISION" }]);
            var vm = new TableauDeBordViewModel();
            vm.Rafraichir();
            var tuiles = vm.Tuiles.ToDictionary(t => t.Titre, t => (t.Lignes.Count, t.Lignes.Sum(l => l.Montant)));
            // To collect 1210 + 2420 = 3630. Only invoice 1 is late. Only invoice 2 falls in this
            // month, since invoice 1 is dated 40 days back.
            Assert.Equal((2, 3630m), tuiles[T.TdB_AEncaisser]);
            Assert.Equal((1, 1210m), tuiles[T.TdB_EnRetard]);
            Assert.Equal((1, 605m), tuiles[T.TdB_APayer]);
            Assert.Equal((1, -12m), tuiles[T.TdB_NonRapproches]);
            Assert.Equal((1, 2420m), tuiles[T.TdB_CaMois]);
        }
        finally { DonneesDeTest.Charger(); }
    }
}
