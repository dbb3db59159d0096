/*
 * Runs the program's own Base, Api and Stockage against the shared disposable server. It covers
 * refused and accepted logins, a read-only account blocked in the view model and by the database,
 * and version numbers with stale-version conflicts. It also covers reloading server values into an
 * open form after a concurrent edit, consecutive invoice numbers, attachment round-trips and the
 * event stream. The connection in Base is static, so tests that log in as another account switch
 * back to "alice" in a finally block.
 */
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.Tests;
using DalsaLix.ViewModels;
using DalsaLix.Views;
using Npgsql;

namespace ServeurErp.Tests;

/// <summary>Le serveur de remplacement tient le contrat que lit le programme, par son propre code
/// (Base, Api, Stockage).</summary>
[Collection("Serveur")]
public partial class ServeurErpTests(ServeurJetable serveur)
{
    /// Aucune fiche neuve à envoyer avec celles du test.
    static object? SansParent(string table, int id) => null;

    [Fact]
    public void ConnexionRefuseeOuAccordee()
    {
        // 28P01 is PostgreSQL's invalid_password SQLSTATE, so a wrong password surfaces as the
        // server's own authentication error.
        Assert.Equal("28P01", Assert.Throws<PostgresException>(() => Base.Connecter("alice", "faux")).SqlState);
        Base.Connecter("alice", ServeurJetable.MotDePasse);
        Assert.False(Base.LectureSeule);
    }

    [Fact]
    public void UnCompteEnLectureNEcritRien()
    {
        try
        {
            Base.Connecter("lecteur", ServeurJetable.MotDePasse);
            Assert.True(Base.LectureSeule);
            // Read-only mode is already visible in the view model: the save command cannot run,
            // even for a new record.
            Assert.False(new DalsaLix.ViewModels.TiersViewModel(new Tiers()).EnregistrerCommand.CanExecute(null));
            var tiers = new Tiers { Id = Stockage.NouvelId("tiers"), Nom = "Lu seulement" };
            // 42501 is insufficient_privilege: the database itself rejects the write, even when
            // the interface is bypassed.
            Assert.Equal("42501", Assert.Throws<PostgresException>(() => Stockage.Enregistrer(1, [tiers], SansParent)).SqlState);
        }
        finally { Base.Connecter("alice", ServeurJetable.MotDePasse); }
    }

    [Fact]
    public void EnregistrerPuisChargerRendLaNouvelleVersion_UneVersionPerimeeEstEnConflit()
    {
        // Saving the same record twice is expected to leave version 2 with the latest name in
        // storage.
        var tiers = new Tiers { Id = Stockage.NouvelId("tiers"), Nom = "Dupont" };
        Stockage.Enregistrer(1, [tiers], SansParent);
        tiers.Nom = "Dupont SA";
        Stockage.Enregistrer(1, [tiers], SansParent);

        var charge = Stockage.Charger(1).Tiers.Single(t => t.Id == tiers.Id);
        Assert.Equal((2, "Dupont SA"), (charge.Version, charge.Nom));

        // A copy that still claims version 1 after the stored row reached 2 is rejected, and the
        // exception hands back the very instance that was submitted.
        var perime = new Tiers { Id = tiers.Id, Version = 1, Nom = "Périmé" };
        Assert.Same(perime, Assert.Throws<ConflitException>(() => Stockage.Enregistrer(1, [perime], SansParent)).Fiche);
    }

    /// <summary>Un autre poste écrit la fiche pendant la saisie : « Recharger » met ses valeurs dans la fiche ouverte,
    /// celle d'un client comme celle d'un salarié (champs du modèle et champs de la fiche).</summary>
    [AvaloniaFact]
    public async Task RechargerApresUnConflitMontreLesValeursDuServeurDansLaFicheOuverte()
    {
        Donnees.Charger(1);
        var client = Donnees.NouveauTiers();
        (client.Nom, client.NumeroFiscal) = ("Luis Solana", "B11111111");
        var salarie = Donnees.NouveauSalarie();
        (salarie.Nom, salarie.Poste) = ("Ana Ruiz", "Peón");
        Assert.True(Donnees.EnregistrerOuAnnuler(client) && Donnees.EnregistrerOuAnnuler(salarie));
        using var theme = new ThemeDuProgramme();
        // Every dialog window that opens gets a posted click on its first "accent" button, which
        // answers the conflict prompt without a user.
        using var recharger = Window.WindowOpenedEvent.AddClassHandler<FenetreDialogue>((w, _) => Dispatcher.UIThread.Post(() => w.GetLogicalDescendants()
            .OfType<Button>().First(o => o.Classes.Contains("accent")).RaiseEvent(new RoutedEventArgs(Button.ClickEvent))));

        // Opens the record in its own window and types over the box showing the old value. It then
        // changes the same row directly in the database, bumping the version, and saves, so the
        // save meets a conflict that the auto-click answers.
        async Task<(TextBox, Window)> Recharger(ViewModelBase fiche, string avant, string saisie, string modification, int id)
        {
            var fenetre = Fenetres.AfficherEnFenetre(fiche)!;
            // Flushes pending UI work so the window's controls exist before they are searched.
            Dispatcher.UIThread.RunJobs();
            var boite = fenetre.GetLogicalDescendants().OfType<TextBox>().First(t => t.Text == avant);
            boite.Focus();
            boite.SelectAll();
            fenetre.KeyTextInput(saisie);
            await using (var c = new NpgsqlConnection(serveur.Chaine + "telvavel"))
            {
                await c.OpenAsync();
                // The direct UPDATE raises the version itself, which makes the version held by the
                // open form stale.
                await new NpgsqlCommand(modification, c) { Parameters = { new("id", id) } }.ExecuteNonQueryAsync();
            }
            await fiche.EnregistrerCommand.ExecuteAsync(null);
            Dispatcher.UIThread.RunJobs();
            return (boite, fenetre);
        }
        try
        {
            var (numero, _) = await Recharger(new TiersViewModel(client), "B11111111", "B33333333",
                "UPDATE tiers SET numero_fiscal = 'B22222222', version = version + 1 WHERE id = @id", client.Id);
            // Both the model and the text box show the server's B22222222, not the typed
            // B33333333.
            Assert.Equal(("B22222222", "B22222222"), (client.NumeroFiscal, numero.Text));

            var (poste, fenetre) = await Recharger(new SalarieViewModel(salarie), "Peón", "Capataz",
                "UPDATE salarie SET poste = 'Encargado de obra', taux_horaire = 21.50, version = version + 1 WHERE id = @id", salarie.Id);
            Assert.Equal(("Encargado de obra", 21.50m), (poste.Text, fenetre.GetLogicalDescendants().OfType<NumericUpDown>().First().Value));
        }
        finally { Fenetres.FermerFiches(client); Fenetres.FermerFiches(salarie); }
    }

    [Fact]
    public void ValiderFactureNumeroteDeuxFacturesDeSuiteAuMasque()
    {
        // The counter is read first because earlier tests may already have validated invoices.
        var n = Stockage.Charger(1).Societe.CompteurFacture;
        var numeros = new[] { 1, 2 }.Select(_ => Stockage.ValiderFacture(1, new Document
        {
            Id = Stockage.NouvelId("document"), Type = TypeDocument.Facture, Sens = Sens.Client, Provisoire = true,
        }, SansParent)).ToList();
        var annee = DateTime.Today.Year;
        // For example, with counter 7 in 2025 the expected results are F2025-0007 with next 8,
        // then F2025-0008 with next 9.
        Assert.Equal([($"F{annee}-{n:D4}", n + 1), ($"F{annee}-{n + 1:D4}", n + 2)], numeros.Select(v => (v.Numero, v.Suivant)));
    }

    [Fact]
    public void UnePieceAjouteeSeRelit()
    {
        var commande = new Commande { Id = Stockage.NouvelId("commande"), Numero = "C1" };
        Stockage.Enregistrer(1, [commande], SansParent);
        // The stored name starts with the order id, and LirePiece later finds the content by this
        // name alone.
        var nom = $"{commande.Id}-20250301-101010-000-bon.pdf";
        Stockage.AjouterPiece(1, commande, nom, "bon", "%PDF-"u8.ToArray());

        Assert.Equal("%PDF-"u8.ToArray(), Stockage.LirePiece(nom));
        // Relire fetches the order again, and its single attachment must keep the designation
        // given when it was added.
        Assert.Equal("bon", Assert.Single(((Commande)Stockage.Relire("commande", commande.Id)!).PiecesJointes).Designation);
    }

    [Fact]
    public async Task UnEnregistrementArriveSurLeFluxOuvert()
    {
        // The ten-second token bounds opening the stream and every read, so a silent stream fails
        // instead of hanging.
        using var delai = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        await using var flux = await Api.OuvrirEvenements(delai.Token);
        using var lecteur = new StreamReader(flux!);
        // A first line is awaited before saving, which shows the stream is live when the change is
        // made.
        Assert.NotNull(await lecteur.ReadLineAsync(delai.Token));

        var categorie = new Categorie { Id = Stockage.NouvelId("categorie"), Nom = "Plomberie" };
        Stockage.Enregistrer(1, [categorie], SansParent);
        string? ligne;
        // Skips lines until one starting with "data:", or until the stream ends and leaves null.
        while ((ligne = await lecteur.ReadLineAsync(delai.Token)) is not null && !ligne.StartsWith("data:")) { }
        // [5..] drops the "data:" prefix; a new record arrives with its table, id, company 1 and
        // version 1.
        Assert.Equal($"{{\"table\":\"categorie\",\"id\":{categorie.Id},\"societe_id\":1,\"version\":1}}", ligne![5..].Trim());
    }
}
