/*
 * Loads one employee, one payslip and one payment into the shared data, then builds BulletinVue
 * over a refreshed BulletinViewModel. It walks the view's logical tree to check what the controls
 * are bound to.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using DalsaLix.Models;
using DalsaLix.ViewModels;
using DalsaLix.Views;

namespace DalsaLix.Tests;

/// <summary>La fiche d'un bulletin lit ce que sa vue-modèle tient : salarié choisi, montants, paiements.</summary>
[Collection("Donnees")]
public class BulletinVueTests
{
    [AvaloniaFact]
    public void LaFicheDuBulletinMontreSonSalarieEtSesPaiements()
    {
        var s = new Salarie { Id = 3, Nom = "Garcia Pedro" };
        var b = new BulletinSalaire { Id = 7, Version = 1, SalarieId = 3, Periode = new DateTime(2025, 4, 1), Brut = 2000, NetAPayer = 1633 };
        try
        {
            DonneesDeTest.Charger(salaries: [s], bulletins: [b],
                reglements: [new Reglement { Id = 9, SalarieId = 3, BulletinId = 7, Montant = 1633, Date = new DateTime(2025, 4, 30) }]);
            var vm = new BulletinViewModel(b);
            vm.Rafraichir();
            var vue = new BulletinVue { DataContext = vm };

            var controles = vue.GetLogicalDescendants().ToList();
            // The first ListeCherchable is taken as the employee picker; with a single employee
            // loaded, it holds one item, the chosen one.
            var salaries = controles.OfType<ListeCherchable>().First();
            Assert.Equal((object)s, salaries.Choisi);
            Assert.Single(salaries.ItemsSource!.Cast<object>());
            Assert.Contains(controles.OfType<NumericUpDown>(), n => n.Value == 2000);
            // The payment grid is found by its ItemsSource of Reglement items; payment 9 reaches
            // it through SalarieId and BulletinId.
            Assert.Contains(controles.OfType<DataGrid>(), g => g.ItemsSource is IEnumerable<Reglement> r && r.Single().Id == 9);
        }
        finally { DonneesDeTest.Charger(); }
    }
}
