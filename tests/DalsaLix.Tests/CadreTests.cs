using Avalonia.Headless.XUnit;
using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Tests;

/// <summary>La barre latérale selon les modules ouverts.</summary>
[Collection("Modules")]
public class CadreTests
{
    private static string[] Cles(string rubrique) =>
        [.. Fenetres.RubriquesMenu().Single(r => r.Cle == rubrique).Menu!.Items.OfType<Fenetres.EntreeMenu>().Select(e => e.Cle!)];

    [AvaloniaFact]
    public void LaBarreNeMontreQueLesModulesOuverts()
    {
        try
        {
            Modules.Poser(["clients", "banque"]);
            Assert.Equal(["clients.devis", "clients.tiers", "clients.importerdevis"], Cles("clients"));
            // Sans CRM, les contacts et les responsables restent : ils servent aux clients.
            Assert.Equal(["crm.contacts", "crm.responsables"], Cles("crm"));
            Assert.Empty(Cles("salaries"));
            Assert.Equal(["outils.tresorerie", "outils.scenarios", "accueil"], Cles("outils"));

            Modules.Poser(null);
            Assert.Equal(8, Cles("banque").Length);
        }
        finally { Modules.Poser(null); }
    }
}

/// <summary>Les onglets du shell : fermer une fiche modifiée, l'historique.</summary>
[Collection("Donnees")]
public class OngletsTests
{
    [AvaloniaFact]
    public async Task FermerUnOngletModifieDemandeQuoiFaire()
    {
        var shell = new ShellViewModel();
        var tiers = new Tiers { Id = 9001, Version = 3, Societe = "Durand SA" };
        var fiche = new TiersViewModel(tiers);
        var liste = shell.Ouvrir(new DevisClientsViewModel());
        var onglet = shell.Ouvrir(fiche);
        Assert.Same(onglet, shell.Actif);
        tiers.Societe = "Durand Frères";

        // Annuler : l'onglet reste, modifié.
        var fermeture = shell.Fermer(onglet);
        Assert.Equal([fiche.Titre], shell.Boite!.Titres);
        shell.Repondre(ChoixModifications.Annuler);
        Assert.False(await fermeture);
        Assert.Contains(onglet, shell.Onglets);
        Assert.True(onglet.Modifie);

        // L'historique revient à la liste, puis à la fiche.
        shell.Reculer();
        Assert.Same(liste, shell.Actif);
        shell.Avancer();
        Assert.Same(onglet, shell.Actif);

        // Abandonner : la fiche reprend son état photographié et l'onglet se ferme.
        fermeture = shell.Fermer(onglet);
        shell.Repondre(ChoixModifications.Abandonner);
        Assert.True(await fermeture);
        Assert.DoesNotContain(onglet, shell.Onglets);
        Assert.Equal("Durand SA", tiers.Societe);
        Assert.Same(liste, shell.Actif);
    }
}
