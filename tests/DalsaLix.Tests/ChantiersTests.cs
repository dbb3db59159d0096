/*
 * Tests site calculations and screens. BudgetChantier turns budget lines and per-category spending
 * into rows with a total, a final cost and a margin. Depenses.ParCategorie adds the internal
 * purchase price, orders less payments, and labour per category. ChantierViewModel locks the site
 * type, and HeuresChantierViewModel shows hours day by day with totals. View model tests load the
 * shared data and reset it in finally.
 */
using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Tests;

/// <summary>Les chantiers : budget et marge, dépenses par catégorie, type figé, heures jour par jour.</summary>
[Collection("Donnees")]
public class ChantiersTests
{
    [Fact]
    public void BudgetParPosteEtMargeFinale()
    {
        var ch = new Chantier { Id = 5, PrixVentePrevu = 6000 };
        // Category 1 is initial 3000 plus a 500 adjustment, giving 3500; category 2 is 1000; the
        // line of site 9 plays no part for site 5.
        PosteBudget[] lignes =
        [
            new() { ChantierId = 5, CategorieId = 1, Initial = true, Montant = 3000 },
            new() { ChantierId = 5, CategorieId = 1, Montant = 500 },
            new() { ChantierId = 5, CategorieId = 2, Initial = true, Montant = 1000 },
            new() { ChantierId = 9, CategorieId = 2, Initial = true, Montant = 777 },
        ];
        Depenses.LigneCategorie[] depenses =
            [new("Gros œuvre", 0, 0, 0, 0, 0, 0) { DepenseTTC = 3800 }, new("Plomberie", 0, 0, 0, 0, 0, 0) { DepenseTTC = 200 }];
        // Ecart is budget less spent: 3500 − 3800 = −300 and 1000 − 200 = 800. The amount left to
        // spend stops at 0 on the overrun, so the total row reads 4500, 500 and 800.
        var postes = BudgetChantier.Postes(ch, lignes, depenses, [new() { Id = 1, Nom = "Gros œuvre" }, new() { Id = 2, Nom = "Plomberie" }]);

        // Gros œuvre dépasse de 300 (rien à dépenser), Plomberie garde 800 ; la ligne Total suit.
        Assert.Equal([("Gros œuvre", 3500m, -300m, 0m, true), ("Plomberie", 1000m, 800m, 800m, false), (T.RMV_Total, 4500m, 500m, 800m, false)],
            postes.Select(p => (p.Categorie, p.Actuel, p.Ecart, p.ResteADepenser, p.EnDepassement)));
        // Coût final = dépensé + reste à dépenser ; la marge le retire du prix de vente prévu.
        Assert.Equal((4800m, (decimal?)1200m), (BudgetChantier.CoutFinal(postes), BudgetChantier.MargeFinale(ch, postes)));
        // The final cost is 4000 spent plus 800 left, which is 4800, giving a margin of 1200 on
        // 6000; without a planned price the margin is null.
        Assert.Null(BudgetChantier.MargeFinale(new Chantier { Id = 5 }, postes));
        Assert.True(BudgetChantier.InitialFige(5, lignes));
        // Site 5 has an adjustment beside its initial lines, while site 9 has only an initial
        // line.
        Assert.False(BudgetChantier.InitialFige(9, lignes));
    }

    [Fact]
    public void DepensesParCategorie()
    {
        var ch = new Chantier { Id = 5, Type = TypeChantier.Interne, PrixAchat = 5000 };
        Categorie[] categories = [new() { Id = 1, Nom = "Maçonnerie" }, new() { Id = 2, Nom = "Main d'œuvre", MainOeuvre = true }];
        Commande[] commandes = [new() { Id = 3, ChantierId = 5, CategorieId = 1, MontantHT = 1000 }, new() { Id = 4, ChantierId = 8, MontantHT = 99 }];
        Reglement[] reglements = [new() { CommandeId = 3, Montant = 200 }];
        HeuresChantier[] heures = [new() { ChantierId = 5, Heures = 8, TauxHoraire = 20 }, new() { ChantierId = 8, Heures = 5, TauxHoraire = 20 }];

        // Order 3 engages 1000 HT and counts 1210 spent (1000 × 1.21), and its 200 payment leaves
        // 1010. Order 4 and the 5 hours belong to site 8 and drop out, while 8 h × 20 makes 160 of
        // labour.
        var lignes = Depenses.ParCategorie(ch, commandes, [], reglements, categories, heures);
        // Le prix d'achat du chantier interne d'abord ; une commande non facturée engage et se
        // dépense en entier, moins ses règlements dans le reste ; les heures à leur coût.
        Assert.Equal([(T.Chantier_AchatBien, 5000m, 5000m, 0m), ("Maçonnerie", 1000m, 1210m, 1010m), ("Main d'œuvre", 160m, 160m, 0m)],
            lignes.Select(l => (l.Categorie, l.EngageHT, l.DepenseTTC, l.Reste)));
    }

    [Fact]
    public void TypeFigeDesQueLeChantierAUneFactureOuUneAffaire()
    {
        var ch = new Chantier { Id = 5, Nom = "Villa" };
        try
        {
            DonneesDeTest.Charger(chantiers: [ch]);
            // A new view model is refreshed for each data set, so TypeModifiable reflects only
            // what is loaded at that moment.
            bool Modifiable() { var vm = new ChantierViewModel(ch); vm.Rafraichir(); return vm.TypeModifiable; }
            Assert.True(Modifiable());
            DonneesDeTest.Charger(chantiers: [ch], documents: [new Document { Id = 1, ChantierId = 5, Type = TypeDocument.Facture, Sens = Sens.Fournisseur }]);
            Assert.False(Modifiable());
            DonneesDeTest.Charger(chantiers: [ch], affaires: [new Affaire { Id = 2, ChantierId = 5 }]);
            Assert.False(Modifiable());
        }
        finally { DonneesDeTest.Charger(); }
    }

    [Fact]
    public void HeuresDuChantierJourParJourEtTotaux()
    {
        var ch = new Chantier { Id = 5 };
        var jour = new DateTime(2025, 3, 4);
        // Bruno left ten days before the day shown, so only Ana is offered.
        Salarie[] salaries = [new() { Id = 1, Nom = "Ana", TauxHoraire = 20 }, new() { Id = 2, Nom = "Bruno", TauxHoraire = 15, DateSortie = jour.AddDays(-10) }];
        HeuresChantier[] heures =
        [
            new() { Id = 1, Version = 1, SalarieId = 1, ChantierId = 5, Date = jour, Heures = 8, TauxHoraire = 20 },
            new() { Id = 2, Version = 1, SalarieId = 1, ChantierId = 5, Date = jour.AddDays(-1), Heures = 4, TauxHoraire = 20, Marge = 50 },
            new() { Id = 3, Version = 1, SalarieId = 1, ChantierId = 6, Date = jour, Heures = 3, TauxHoraire = 20 },
        ];
        try
        {
            DonneesDeTest.Charger(salaries: [.. salaries], chantiers: [ch], heures: [.. heures]);
            var vm = new HeuresChantierViewModel(ch) { Jour = jour };
            vm.Rafraichir();
            // Only site 5's hours for the chosen day appear: entry 3 is on site 6, and entry 2 is
            // the day before.
            Assert.Equal([1], vm.Lignes.Select(h => h.Id));
            // Seuls les salariés présents ce jour-là se proposent.
            Assert.Equal(["Ana"], vm.Salaries.Select(s => s.Nom));
            Assert.Equal((8m, 1m, 160m), (vm.TotalJour.Heures, vm.TotalJour.Jours, vm.TotalJour.Cout));
            // Le total du chantier : ses heures seules, au coût et au facturable (marge comprise).
            Assert.Equal((12m, 240m, 280m), (vm.TotalChantier.Heures, vm.TotalChantier.Cout, vm.TotalChantier.Facturable));

            vm.JourPrecedentCommand.Execute(null);
            vm.Rafraichir();
            Assert.Equal([2], vm.Lignes.Select(h => h.Id));
        }
        finally { DonneesDeTest.Charger(); }
    }
}
