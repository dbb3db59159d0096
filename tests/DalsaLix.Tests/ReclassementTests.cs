using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using DalsaLix.Models;
using DalsaLix.ViewModels;
using DalsaLix.Views;

namespace DalsaLix.Tests;

/// <summary>Une facture fournisseur ouverte (le volet de sa liste) devient facture client : sa case
/// de statut propose alors les statuts client et garde « Émise ».</summary>
[Collection("Donnees")]
public class ReclassementTests
{
    [AvaloniaFact]
    public void LaFicheOuverteDUneFactureDevenueClienteGardeSonStatut()
    {
        var facture = new Document { Id = 4, Version = 1, Type = TypeDocument.Facture, Sens = Sens.Fournisseur, TiersId = 2,
            Numero = "RL-77", Statut = "Reçue", Lignes = [new Ligne { PrixUnitaire = 100m }] };
        try
        {
            DonneesDeTest.Charger(tiers: [new Tiers { Id = 2, Nom = "Reformas Lopez", Fournisseur = true }], documents: [facture]);
            var vue = new OngletDocumentGeneral { DataContext = new DocumentViewModel(facture) };
            var fenetre = new Window { Content = vue };
            fenetre.Show();
            Dispatcher.UIThread.RunJobs();
            var statut = vue.GetLogicalDescendants().OfType<ComboBox>().Single(c => Equals(c.SelectedItem, "Reçue"));

            // Dans l'ordre de Donnees.TransformerEnFactureClient : le sens, puis le statut.
            facture.Sens = Sens.Client;
            facture.Statut = "Émise";
            Dispatcher.UIThread.RunJobs();
            Assert.Equal(("Émise", "Émise"), (facture.Statut, statut.SelectedItem));
            fenetre.Close();
        }
        finally { DonneesDeTest.Charger(); }
    }
}
