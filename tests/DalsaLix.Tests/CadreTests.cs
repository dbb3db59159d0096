/*
 * Headless Avalonia tests of the shell. They cover the sidebar entries left by each set of
 * modules, closing a modified tab and moving through tab history, dropping a PDF onto a record,
 * and records shown in their own windows. Tests that change module or data state restore it in
 * finally, and ThemeDuProgramme supplies the resources the views look up while loading.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Input.Raw;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using DalsaLix.Views;
using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Tests;

/// <summary>La barre latérale selon les modules ouverts.</summary>
[Collection("Modules")]
public class CadreTests
{
    /// <summary>
    /// Single fails unless exactly one rubric has the key, so an emptied rubric such as "salaries"
    /// must still be listed; only EntreeMenu items are kept.
    /// </summary>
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

            // Null opens every module again, and banque then lists 8 entries.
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
        // The change comes after the tab opened, so the tab counts as modified.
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
        // Abandonner puts the company back to "Durand SA", closes the tab and makes the list
        // active again.
        shell.Repondre(ChoixModifications.Abandonner);
        Assert.True(await fermeture);
        Assert.DoesNotContain(onglet, shell.Onglets);
        Assert.Equal("Durand SA", tiers.Societe);
        Assert.Same(liste, shell.Actif);

        // Fermé pendant qu'une feuille s'y montre, l'onglet la rend : qui l'attendait reprend.
        var feuille = shell.MontrerFeuille(liste, "question");
        Assert.True(await shell.Fermer(liste));
        Assert.True(feuille.IsCompleted);

        // Remplacé par le même écran recréé, l'onglet rend aussi sa feuille.
        feuille = shell.MontrerFeuille(shell.Ouvrir(new DevisClientsViewModel()), "question");
        shell.Ouvrir(new DevisClientsViewModel());
        Assert.True(feuille.IsCompleted);
    }
}

/// <summary>Un PDF déposé sur une fiche lui est joint, sous l'onglet de ses pièces.</summary>
[Collection("Donnees")]
public class DepotTests
{
    [AvaloniaFact]
    public async Task UnPdfDeposeSurUnReglementLuiEstJoint()
    {
        var pdf = Path.Combine(Directory.CreateTempSubdirectory().FullName, "facture.pdf");
        File.WriteAllText(pdf, "%PDF-1.4");
        var r = new Reglement { Id = 42, Montant = 100 };
        // Le thème et les ressources du programme (icônes…) que la vue cherche à son chargement.
        using var theme = new ThemeDuProgramme();
        try
        {
            DonneesDeTest.Charger(reglements: [r]);
            var vue = new ReglementVue { DataContext = new ReglementViewModel(r) };
            var fenetre = new Window { Content = vue, Width = 900, Height = 600 };
            fenetre.Show();
            // RunJobs flushes the dispatcher so the view is loaded and laid out before the drop.
            Dispatcher.UIThread.RunJobs();
            var fichier = await fenetre.StorageProvider.TryGetFileFromPathAsync(pdf);
            var depot = new DataTransfer();
            depot.Add(DataTransferItem.CreateFile(fichier!));
            // Enter, over and drop are raised in turn at the centre of the 900 × 600 window, with
            // Copy as the allowed effect.
            foreach (var etape in new[] { RawDragEventType.DragEnter, RawDragEventType.DragOver, RawDragEventType.Drop })
                fenetre.DragDrop(new Point(450, 300), etape, depot, DragDropEffects.Copy, RawInputModifiers.None);
            Dispatcher.UIThread.RunJobs();
            fenetre.Close();

            // The stored name keeps the file name after a prefix, hence EndsWith.
            Assert.EndsWith("-facture.pdf", r.PiecesJointes.Single().Nom);
            Assert.True(vue.GetLogicalDescendants().OfType<OngletLie>().Single(o => o.Tag is not null).IsSelected);
        }
        finally { Donnees.Abandonner(r); DonneesDeTest.Charger(); File.Delete(pdf); }
    }
}

/// <summary>Les fiches dans leur propre fenêtre : la navigation, la suppression depuis une liste.</summary>
[Collection("Donnees")]
public class FichesEnFenetreTests
{
    [AvaloniaFact]
    public void LeSuivantDUneFicheDetacheeSeMontreEtSeModifieDansSaPropreVue()
    {
        using var theme = new ThemeDuProgramme();
        Tiers a = new() { Id = 1, Version = 1, Societe = "Alpha" }, b = new() { Id = 2, Version = 1, Societe = "Beta" };
        DonneesDeTest.Charger(tiers: [a, b]);
        try
        {
            // Voisins gives the fiche its neighbours, so SuivantCommand can move from Alpha to
            // Beta inside the detached window.
            var fiche = new TiersViewModel(a) { Voisins = [a, b] };
            Fenetres.AfficherEnFenetre(fiche);
            Dispatcher.UIThread.RunJobs();
            fiche.SuivantCommand.Execute(null);
            Dispatcher.UIThread.RunJobs();

            // Exactly one FenetreEcran must be open; its first TextBox shows the company, and
            // editing it changes b while a keeps "Alpha".
            var societe = BureauDeTest.Ouvertes.OfType<FenetreEcran>().Single().GetLogicalDescendants().OfType<TextBox>().First();
            Assert.Equal("Beta", societe.Text);
            societe.Text = "Beta SA";
            Assert.Equal(("Alpha", "Beta SA"), (a.Societe, b.Societe));
        }
        finally { Fenetres.FermerFiches(b); DonneesDeTest.Charger(); }
    }

    [AvaloniaFact]
    public async Task SupprimerDeuxClientsDeLaListeLaLaisseOuverte()
    {
        using var theme = new ThemeDuProgramme();
        Tiers a = new() { Id = 1, Societe = "Alpha" }, b = new() { Id = 2, Societe = "Beta" };
        DonneesDeTest.Charger(tiers: [a, b]);
        var liste = new ListesViewModel(Sens.Client);
        var fenetre = Fenetres.AfficherEnFenetre(liste)!;
        try
        {
            Dispatcher.UIThread.RunJobs();
            // Le volet montre Beta ; les deux lignes sont choisies, et la question reçoit « OK ».
            liste.Selection = b;
            liste.Selections = [a, b];
            // Any FenetreDialogue that opens while this handler lives gets its "accent" button
            // clicked; Post defers the click until the dialog is shown, and disposing the handler
            // removes it.
            using var oui = Window.WindowOpenedEvent.AddClassHandler<FenetreDialogue>((w, _) => Dispatcher.UIThread.Post(() => w.GetLogicalDescendants()
                .OfType<Button>().First(o => o.Classes.Contains("accent")).RaiseEvent(new RoutedEventArgs(Button.ClickEvent))));
            // Both selected rows are deleted, the preview fiche clears, and the same list window
            // stays open.
            await liste.SupprimerCommand.ExecuteAsync(null);

            Assert.Empty(Donnees.TousLesTiers);
            Assert.Null(liste.Fiche);
            Assert.Same(fenetre, BureauDeTest.Ouvertes.OfType<FenetreEcran>().Single());
        }
        finally { fenetre.Close(); DonneesDeTest.Charger(); }
    }
}
