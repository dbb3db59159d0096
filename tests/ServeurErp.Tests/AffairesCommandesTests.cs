/*
 * Runs the program's screens, view models and Fenetres against a disposable PostgreSQL server,
 * then checks what reached it by reading it back with Stockage.Charger. Before any test runs, the
 * assembly attributes and the SessionAvalonia fixture start one headless Avalonia session for the
 * whole assembly. Tests that show windows or questions are AvaloniaFact and drive the dispatcher
 * themselves. Each test starts with Donnees.Charger(1) to work on society 1, builds its records
 * with the Donnees factories and saves them, then acts through a view model. SocietesTests adds a
 * second society straight in SQL and switches back and forth between the two.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using DalsaLix;
using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.Tests;
using DalsaLix.ViewModels;
using DalsaLix.Views;
using Npgsql;

[assembly: AvaloniaTestApplication(typeof(ServeurErp.Tests.ApplicationDeTest))]
[assembly: AvaloniaTestIsolation(AvaloniaTestIsolationLevel.PerAssembly)]
[assembly: AssemblyFixture(typeof(ServeurErp.Tests.SessionAvalonia))]

namespace ServeurErp.Tests;

/// <summary>La session sans écran démarre avant le serveur : le fil de l'interface reste le sien (Donnees le consulte).</summary>
public sealed class SessionAvalonia
{
    /// <summary>
    /// Dispatching an empty action and blocking on its task means the constructor returns only once
    /// the session's dispatcher is running.
    /// </summary>
    public SessionAvalonia() => HeadlessUnitTestSession.GetOrStartForAssembly(typeof(SessionAvalonia).Assembly)
        .Dispatch(() => { }, CancellationToken.None).GetAwaiter().GetResult();
}

/// <summary>L'application sans écran des tests qui passent par une question du programme (Fenetres) : sans fenêtre, elle vient dans la sienne.</summary>
public static class ApplicationDeTest
{
    /// <summary>
    /// Configures the base Application class on the headless platform with default options, then
    /// applies AvecBureau to the builder.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<Application>().UseHeadless(new AvaloniaHeadlessPlatformOptions()).AvecBureau();
}

/// <summary>Les affaires, les commandes fournisseur et les contacts, menés par les écrans du programme
/// (SignatureViewModel, PerteViewModel, CommandeViewModel, Fenetres.Fusionner) et enregistrés au serveur.</summary>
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
        // Two units at 500 make 1000, the amount that signing must store as MontantSigne.
        devis.Lignes.Add(new Ligne { Quantite = 2, PrixUnitaire = 500 });
        Assert.True(Donnees.EnregistrerOuAnnuler(client, affaire, devis));
        // Once saved with an open affair and nothing signed, the contact's status code is
        // prospect.
        Assert.Equal("prospect", Relations.CodeStatut(client, Donnees.Affaires));

        // A null Refus means the form has nothing that blocks Signer once the site name is filled
        // in.
        var signature = new SignatureViewModel(affaire, devis) { NomChantier = "Cuisine Martin" };
        Assert.Null(signature.Refus);
        Assert.True(signature.Signer());

        // Stockage.Charger rereads from the server, so these checks see what Signer wrote in its
        // one save, not the objects in memory: the affair at Signee with 1000 and the quote's id,
        // the quote Accepté, and a site with the chosen name.
        var relu = Stockage.Charger(1);
        var a = relu.Affaires.Single(x => x.Id == affaire.Id);
        Assert.Equal((EtapeAffaire.Signee, 1000m, devis.Id), (a.Etape, a.MontantSigne, a.DevisValideId));
        Assert.Equal("Accepté", relu.Documents.Single(d => d.Id == devis.Id).Statut);
        Assert.Equal("Cuisine Martin", relu.Chantiers.Single(c => c.Id == a.ChantierId).Nom);
        // CodeStatut is computed over Donnees.Affaires, where the signed affair now turns the
        // contact into a client.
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

        // A motive of only spaces must leave Refus set, so blank text counts as no motive.
        var perte = new PerteViewModel(affaire) { Motif = "  " };
        Assert.NotNull(perte.Refus);
        perte.Motif = "Trop cher";
        Assert.Null(perte.Refus);
        // Perdre returns the records to save, and the spread turns them into the array that
        // EnregistrerOuAnnuler takes.
        Assert.True(Donnees.EnregistrerOuAnnuler([.. Donnees.Perdre(affaire, perte.Motif)]));
        var perdue = Stockage.Charger(1).Affaires.Single(x => x.Id == affaire.Id);
        Assert.Equal((EtapeAffaire.Perdue, "Trop cher"), (perdue.Etape, perdue.MotifPerte));
        Assert.Equal("perdu", Relations.CodeStatut(client, Donnees.Affaires));

        // Reopening sets the affair back to Nouvelle and empties its motive, while the lost motive
        // survives as the text of a closed note on that affair.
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
        // An order of 1000 against an invoice of 400: linking should leave 1000 − 400 = 600 to
        // invoice, and detaching should restore the full 1000.
        commande.MontantHT = 1000;
        var facture = Donnees.NouveauDocument(TypeDocument.Facture, Sens.Fournisseur, fournisseur.Id);
        facture.Lignes.Add(new Ligne { PrixUnitaire = 400 });
        Assert.True(Donnees.EnregistrerOuAnnuler(fournisseur, commande, facture));

        var vm = new CommandeViewModel(commande);
        // The new supplier invoice must be offered for linking before the command can act on it.
        Assert.Contains(facture, vm.FacturesLiables);
        vm.FactureALier = facture;
        vm.LierFactureCommand.Execute(null);
        Assert.Equal((400m, 600m), (vm.Facture, vm.ResteAFacturer));
        // The link is stored on the invoice, as its CommandeIds list, and is read back from the
        // server.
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
        // The next action created on closing must carry the same contact and this 5-day warning.
        note.JoursAvertissement = 5;
        Assert.True(Donnees.EnregistrerOuAnnuler(client, note));

        // CloturerEtCreer closes the note and returns the next one, and the server copy of the
        // first note must read as closed.
        var suivante = await new NoteSuiviViewModel(note).CloturerEtCreer();

        Assert.True(Stockage.Charger(1).Notes.Single(n => n.Id == note.Id).Cloturee);
        Assert.NotNull(suivante);
        Assert.Equal((client.Id, false, 5), (suivante.TiersId, suivante.Cloturee, suivante.JoursAvertissement));
    }

    [AvaloniaFact]
    public async Task FusionnerReporteLesFichesSurLeContactGardeEtSupprimeLAutre()
    {
        Donnees.Charger(1);
        var garde = Donnees.NouveauTiers(fournisseur: true);
        garde.Societe = "Dupont";
        var absorbe = Donnees.NouveauTiers(fournisseur: true);
        absorbe.Societe = "Brico Depot";
        var commande = Donnees.NouvelleCommande(absorbe.Id);
        var note = Donnees.NouvelleNote(tiersId: absorbe.Id);
        note.Texte = "Relancer";
        Assert.True(Donnees.EnregistrerOuAnnuler(garde, absorbe, commande, note));

        // La question « lequel garder ? » s'ouvre dans sa fenêtre et reçoit la réponse « Garder Dupont ».
        using var reponse = Window.WindowOpenedEvent.AddClassHandler<Window>((w, _) => Dispatcher.UIThread.Post(() => w.GetLogicalDescendants()
            .OfType<Button>().FirstOrDefault(b => b.Content is string s && s.Contains("Dupont"))?.RaiseEvent(new RoutedEventArgs(Button.ClickEvent))));
        // Fusionner waits on its question window. The class handler above finds the button whose
        // text names the contact to keep and clicks it through Post, so the click runs once the
        // opened window can be searched. The merge then goes on with that contact kept.
        await Fenetres.Fusionner(absorbe, garde);

        var relu = Stockage.Charger(1);
        // The order and the note of the absorbed contact must now point at the kept one, and only
        // the kept contact remains.
        Assert.Equal(garde.Id, relu.Commandes.Single(c => c.Id == commande.Id).TiersId);
        Assert.Equal(garde.Id, relu.Notes.Single(n => n.Id == note.Id).TiersId);
        Assert.DoesNotContain(relu.Tiers, t => t.Id == absorbe.Id);
        Assert.Contains(relu.Tiers, t => t.Id == garde.Id);
    }

    /// <summary>« Nouveau » pendant que le volet montre une affaire ou un contact : la fiche vierge s'ouvre dans le
    /// volet et sa ligne, sans que la grille revienne à l'ancienne ligne et demande d'enregistrer la vierge.</summary>
    [AvaloniaFact]
    public void NouveauVoletOuvertOuvreLaFicheViergeSansQuestion()
    {
        Donnees.Charger(1);
        var client = Donnees.NouveauTiers();
        client.Nom = "Roux";
        var affaire = Donnees.NouvelleAffaire(client.Id);
        Assert.True(Donnees.EnregistrerOuAnnuler(client, affaire));
        // Le thème et les ressources du programme, que les vues cherchent à leur chargement.
        using var theme = new ThemeDuProgramme();
        // Both lists are shown in real windows, so their grids and detail panes react as they do
        // in the program.
        var (affaires, contacts) = (new AffairesViewModel(), new ContactsViewModel());
        Window[] fenetres = [new() { Content = new AffairesVue { DataContext = affaires } }, new() { Content = new ContactsVue { DataContext = contacts } }];
        var questions = 0;
        try
        {
            foreach (var f in fenetres) f.Show();
            // Rafraichir fills the lists once the windows are shown, so the selections below can
            // match rows.
            affaires.Rafraichir();
            contacts.Rafraichir();
            (affaires.Selection, contacts.Selection) = (affaire, client);
            // RunJobs empties the dispatcher queue, so the selections reach the grids and panes
            // before Nouveau is pressed.
            Dispatcher.UIThread.RunJobs();
            // Any window opened while the two commands run counts as a question. The handler is
            // removed when this block ends.
            using (Window.WindowOpenedEvent.AddClassHandler<Window>((_, _) => questions++))
            {
                affaires.NouveauCommand.Execute(null);
                contacts.NouveauCommand.Execute(null);
                // Runs the work the commands queued, including any reselection in the grids, while
                // the counting handler is still attached.
                Dispatcher.UIThread.RunJobs();
            }
            Assert.Equal(0, questions);
            // For both the affair and the contact, the blank record must be the pane's filter,
            // appear in its list and be the current selection.
            Assert.True(Donnees.EstNeuve(affaires.AffaireFiltre!) && affaires.Affaires.Contains(affaires.AffaireFiltre!));
            Assert.Same(affaires.AffaireFiltre, affaires.Selection);
            Assert.True(Donnees.EstNeuve(contacts.TiersFiltre!) && contacts.Tiers!.Contains(contacts.TiersFiltre!));
            Assert.Same(contacts.TiersFiltre, contacts.Selection);
        }
        finally { foreach (var f in fenetres) f.Close(); }
    }
}

/// <summary>Le changement de société, mené par Fenetres comme depuis l'en-tête du shell.</summary>
[Collection("Serveur")]
public class SocietesTests(ServeurJetable serveur)
{
    [AvaloniaFact]
    public async Task PasserDeLiraAOtraEtRevenirRendAChacuneSesOnglets()
    {
        // Adds a second society straight in SQL, named Otra and sharing society 1's client_id.
        await using (var c = new NpgsqlConnection(serveur.Chaine + "telvavel"))
        {
            await c.OpenAsync();
            await new NpgsqlCommand("INSERT INTO societe (client_id, nom) SELECT client_id, 'Otra' FROM societe WHERE id = 1", c).ExecuteNonQueryAsync();
        }
        // Session state written while switching goes to a file in a new temporary directory.
        SessionFenetres.Fichier = Path.Combine(Directory.CreateTempSubdirectory().FullName, "session.json");
        var societes = Base.Societes();
        // Society 1 is lira, and the only other row is the one just inserted.
        Societe lira = societes.Single(s => s.Id == 1), otra = societes.Single(s => s.Id != 1);
        // Reads the view models behind the tabs of the single open shell window.
        ViewModelBase[] Onglets() => [.. BureauDeTest.Ouvertes.OfType<ShellWindow>().Single().Shell.Onglets.Select(o => o.Vm)];
        using var theme = new ThemeDuProgramme();
        try
        {
            // Each society gets one tab of its own: Unites while on lira, Categories while on
            // otra.
            await Fenetres.ChangerDeSociete(lira);
            Fenetres.Afficher(new UnitesViewModel());
            await Fenetres.ChangerDeSociete(otra);
            Fenetres.Afficher(new CategoriesViewModel());

            // Switching back must bring back exactly the one tab opened under each society.
            await Fenetres.ChangerDeSociete(lira);
            Assert.IsType<UnitesViewModel>(Assert.Single(Onglets()));
            await Fenetres.ChangerDeSociete(otra);
            Assert.IsType<CategoriesViewModel>(Assert.Single(Onglets()));
        }
        finally
        {
            // Stops Ecoute and closes every open shell window without the closing check.
            Ecoute.Arreter();
            foreach (var shell in BureauDeTest.Ouvertes.OfType<ShellWindow>().ToList())
                shell.FermerSansControle();
        }
    }
}
