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
            Assert.False(new DalsaLix.ViewModels.TiersViewModel(new Tiers()).EnregistrerCommand.CanExecute(null));
            var tiers = new Tiers { Id = Stockage.NouvelId("tiers"), Nom = "Lu seulement" };
            Assert.Equal("42501", Assert.Throws<PostgresException>(() => Stockage.Enregistrer(1, [tiers], SansParent)).SqlState);
        }
        finally { Base.Connecter("alice", ServeurJetable.MotDePasse); }
    }

    [Fact]
    public void EnregistrerPuisChargerRendLaNouvelleVersion_UneVersionPerimeeEstEnConflit()
    {
        var tiers = new Tiers { Id = Stockage.NouvelId("tiers"), Nom = "Dupont" };
        Stockage.Enregistrer(1, [tiers], SansParent);
        tiers.Nom = "Dupont SA";
        Stockage.Enregistrer(1, [tiers], SansParent);

        var charge = Stockage.Charger(1).Tiers.Single(t => t.Id == tiers.Id);
        Assert.Equal((2, "Dupont SA"), (charge.Version, charge.Nom));

        var perime = new Tiers { Id = tiers.Id, Version = 1, Nom = "Périmé" };
        Assert.Same(perime, Assert.Throws<ConflitException>(() => Stockage.Enregistrer(1, [perime], SansParent)).Fiche);
    }

    /// <summary>Un autre poste écrit le client pendant la saisie : « Recharger » met ses valeurs dans la fiche ouverte.</summary>
    [AvaloniaFact]
    public async Task RechargerApresUnConflitMontreLesValeursDuServeurDansLaFicheOuverte()
    {
        Donnees.Charger(1);
        var client = Donnees.NouveauTiers();
        (client.Nom, client.NumeroFiscal) = ("Luis Solana", "B11111111");
        Assert.True(Donnees.EnregistrerOuAnnuler(client));
        using var theme = new ThemeDuProgramme();
        var fiche = new TiersViewModel(client);
        var fenetre = Fenetres.AfficherEnFenetre(fiche)!;
        try
        {
            Dispatcher.UIThread.RunJobs();
            var numero = fenetre.GetLogicalDescendants().OfType<TextBox>().First(t => t.Text == "B11111111");
            numero.Focus();
            numero.SelectAll();
            fenetre.KeyTextInput("B33333333");
            Assert.Equal("B33333333", client.NumeroFiscal);
            await using (var c = new NpgsqlConnection(serveur.Chaine + "telvavel"))
            {
                await c.OpenAsync();
                await new NpgsqlCommand("UPDATE tiers SET numero_fiscal = 'B22222222', version = version + 1 WHERE id = @id", c)
                    { Parameters = { new("id", client.Id) } }.ExecuteNonQueryAsync();
            }
            using var recharger = Window.WindowOpenedEvent.AddClassHandler<FenetreDialogue>((w, _) => Dispatcher.UIThread.Post(() => w.GetLogicalDescendants()
                .OfType<Button>().First(o => o.Classes.Contains("accent")).RaiseEvent(new RoutedEventArgs(Button.ClickEvent))));
            await fiche.EnregistrerCommand.ExecuteAsync(null);
            Dispatcher.UIThread.RunJobs();

            Assert.Equal(("B22222222", "B22222222"), (client.NumeroFiscal, numero.Text));
        }
        finally { Fenetres.FermerFiches(client); }
    }

    [Fact]
    public void ValiderFactureNumeroteDeuxFacturesDeSuiteAuMasque()
    {
        var n = Stockage.Charger(1).Societe.CompteurFacture;
        var numeros = new[] { 1, 2 }.Select(_ => Stockage.ValiderFacture(1, new Document
        {
            Id = Stockage.NouvelId("document"), Type = TypeDocument.Facture, Sens = Sens.Client, Provisoire = true,
        }, SansParent)).ToList();
        var annee = DateTime.Today.Year;
        Assert.Equal([($"F{annee}-{n:D4}", n + 1), ($"F{annee}-{n + 1:D4}", n + 2)], numeros.Select(v => (v.Numero, v.Suivant)));
    }

    [Fact]
    public void UnePieceAjouteeSeRelit()
    {
        var commande = new Commande { Id = Stockage.NouvelId("commande"), Numero = "C1" };
        Stockage.Enregistrer(1, [commande], SansParent);
        var nom = $"{commande.Id}-20250301-101010-000-bon.pdf";
        Stockage.AjouterPiece(1, commande, nom, "bon", "%PDF-"u8.ToArray());

        Assert.Equal("%PDF-"u8.ToArray(), Stockage.LirePiece(nom));
        Assert.Equal("bon", Assert.Single(((Commande)Stockage.Relire("commande", commande.Id)!).PiecesJointes).Designation);
    }

    [Fact]
    public async Task UnEnregistrementArriveSurLeFluxOuvert()
    {
        using var delai = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        await using var flux = await Api.OuvrirEvenements(delai.Token);
        using var lecteur = new StreamReader(flux!);
        Assert.NotNull(await lecteur.ReadLineAsync(delai.Token));

        var categorie = new Categorie { Id = Stockage.NouvelId("categorie"), Nom = "Plomberie" };
        Stockage.Enregistrer(1, [categorie], SansParent);
        string? ligne;
        while ((ligne = await lecteur.ReadLineAsync(delai.Token)) is not null && !ligne.StartsWith("data:")) { }
        Assert.Equal($"{{\"table\":\"categorie\",\"id\":{categorie.Id},\"societe_id\":1,\"version\":1}}", ligne![5..].Trim());
    }
}
