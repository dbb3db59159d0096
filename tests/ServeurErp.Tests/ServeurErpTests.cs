using System.Net;
using System.Text.Json.Nodes;

namespace ServeurErp.Tests;

/// <summary>Le serveur de remplacement tient le contrat que le programme lit (Api, Stockage, Ecoute).</summary>
public class ServeurErpTests(ServeurJetable serveur) : IClassFixture<ServeurJetable>
{
    static object Enveloppe(string table, object fiche) => new { table, fiche };

    async Task<int> NouvelId(string table) => (int)(await serveur.Appeler("stockage/nouvel-id", new { table }))!;

    Task<JsonNode?> Enregistrer(params object[] fiches)
        => serveur.Appeler("stockage/enregistrer", new { societeId = 1, fiches, parentsNeufs = Array.Empty<object>(),
            pieces = Array.Empty<object>(), aSupprimer = Array.Empty<object>() });

    [Fact]
    public async Task ConnexionRefuseeOuAccordee()
    {
        Assert.Equal(HttpStatusCode.Unauthorized, (await serveur.Connexion("alice", "faux")).StatusCode);
        var bonne = await serveur.Connexion("alice", ServeurJetable.MotDePasse);
        Assert.Equal(HttpStatusCode.OK, bonne.StatusCode);
        Assert.False(string.IsNullOrEmpty(JsonNode.Parse(await bonne.Content.ReadAsStringAsync())!["jeton"]!.GetValue<string>()));
    }

    [Fact]
    public async Task EnregistrerPuisChargerRendLaNouvelleVersion_UneVersionPerimeeEstEnConflit()
    {
        var id = await NouvelId("tiers");
        Assert.Equal(1, (int)(await Enregistrer(Enveloppe("tiers", new { Id = id, Version = 0, Nom = "Dupont" })))!["versions"]![0]!);
        Assert.Equal(2, (int)(await Enregistrer(Enveloppe("tiers", new { Id = id, Version = 1, Nom = "Dupont SA" })))!["versions"]![0]!);

        var tiers = (await serveur.Appeler("stockage/charger", new { societeId = 1 }))!["Tiers"]!.AsArray().Single(t => (int)t!["Id"]! == id)!;
        Assert.Equal((2, "Dupont SA"), ((int)tiers["Version"]!, (string)tiers["Nom"]!));

        var conflit = await Enregistrer(Enveloppe("tiers", new { Id = id, Version = 1, Nom = "Périmé" }));
        Assert.Equal("conflit", (string)conflit!["erreur"]!);
        Assert.Equal(("tiers", id), ((string)conflit["table"]!, (int)conflit["id"]!));
    }

    [Fact]
    public async Task ValiderFactureNumeroteDeuxFacturesDeSuiteAuMasque()
    {
        var numeros = new List<string>();
        foreach (var _ in new[] { 1, 2 })
        {
            var facture = new { Id = await NouvelId("document"), Version = 0, Type = "Facture", Sens = "Client", Numero = "", TiersId = 0 };
            var r = await serveur.Appeler("stockage/valider-facture",
                new { societeId = 1, fiche = Enveloppe("document", facture), parentsNeufs = Array.Empty<object>() });
            numeros.Add((string)r!["numero"]!);
        }
        var annee = DateTime.Today.Year;
        Assert.Equal([$"F{annee}-0001", $"F{annee}-0002"], numeros);
    }

    [Fact]
    public async Task UnePieceAjouteeSeRelit()
    {
        var id = await NouvelId("commande");
        await Enregistrer(Enveloppe("commande", new { Id = id, Version = 0, Numero = "C1" }));
        await serveur.Appeler("stockage/ajouter-piece", new { societeId = 1, proprietaire = Enveloppe("commande", new { Id = id, Version = 1 }),
            nom = $"{id}-20250301-101010-000-bon.pdf", designation = "bon", contenu = "JVBERi0=" });

        Assert.Equal("JVBERi0=", (string)(await serveur.Appeler("stockage/lire-piece", new { nom = $"{id}-20250301-101010-000-bon.pdf" }))!);
        var commande = (await serveur.Appeler("stockage/relire", new { table = "commande", id }))!["fiche"]!;
        Assert.Equal("bon", (string)commande["PiecesJointes"]![0]!["Designation"]!);
    }

    [Fact]
    public async Task UnEnregistrementArriveSurLeFluxOuvert()
    {
        using var flux = await serveur.Client.GetAsync("evenements", HttpCompletionOption.ResponseHeadersRead);
        using var lecteur = new StreamReader(await flux.Content.ReadAsStreamAsync());
        using var delai = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        Assert.NotNull(await lecteur.ReadLineAsync(delai.Token));

        var id = await NouvelId("categorie");
        await Enregistrer(Enveloppe("categorie", new { Id = id, Version = 0, Nom = "Plomberie" }));
        string? ligne;
        while ((ligne = await lecteur.ReadLineAsync(delai.Token)) is not null && !ligne.StartsWith("data:")) { }
        var avis = JsonNode.Parse(ligne![5..])!;
        Assert.Equal(("categorie", id, 1, 1), ((string)avis["table"]!, (int)avis["id"]!, (int)avis["societe_id"]!, (int)avis["version"]!));
    }
}
