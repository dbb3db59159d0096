// Stand-in for the ERP server the program signs in to: every route the program calls (Api,
// Stockage, Ecoute and their callers), over the PostgreSQL database of schema.sql.
using System.Text.Json;
using System.Text.Json.Nodes;
using Npgsql;
using ServeurErp;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSingleton(sp => NpgsqlDataSource.Create(sp.GetRequiredService<IConfiguration>().GetConnectionString("Base")
    ?? throw new InvalidOperationException("ConnectionStrings:Base manque (voir stubs/ServeurErp/demarrer)")));
builder.Services.AddSingleton(sp => Fiches.Lire(sp.GetRequiredService<NpgsqlDataSource>()).GetAwaiter().GetResult());
builder.Services.AddSingleton<Evenements>();
builder.Services.AddHostedService(sp => sp.GetRequiredService<Evenements>());
builder.Services.AddHostedService<Relais>();
builder.Services.AddHostedService<Rappels>();
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = 200_000_000);

var app = builder.Build();
app.Use(async (h, suivant) =>
{
    try { await suivant(h); }
    catch (Exception e) when (!h.Response.HasStarted)
    {
        var erreur = e switch
        {
            ErreurApi a => a,
            PostgresException p => ErreurApi.Base(p),
            JsonException => ErreurApi.Argument("Corps illisible : " + e.Message),
            _ => null,
        };
        if (erreur is null) app.Logger.LogError(e, "{Route}", h.Request.Path);
        h.Response.StatusCode = erreur?.Statut ?? 500;
        if (erreur?.Corps is { } corps) await h.Response.WriteAsync(corps.ToJsonString(Corps.Sortie));
    }
});

app.MapPost("auth/connexion", Comptes.Connexion);
app.MapGet("evenements", async (HttpContext h, NpgsqlDataSource source, Evenements e) =>
{
    Appel a;
    await using (var c = await source.OpenConnectionAsync()) a = await Comptes.Authentifier(h, c);
    await e.Servir(h, a);
});

Route("session", Comptes.Session);
Route("base/societes", Comptes.Societes);
Route("stockage/charger", Chargement.Charger);
Route("stockage/charger-chantier", (a, _, c, f) => Chargement.VueChantier(a, c, f));
Route("stockage/relire", Chargement.Relire);
Route("stockage/nouvel-id", Chargement.NouvelId);
Route("stockage/nouveaux-ids", Chargement.NouveauxIds);
Route("stockage/enregistrer", Ecriture.Enregistrer, true);
Route("stockage/supprimer", Ecriture.Supprimer, true);
Route("stockage/valider-facture", Ecriture.ValiderFacture, true);
Route("stockage/marquer-export-gestor", Ecriture.MarquerExportGestor, true);
Route("stockage/effacer-numeros-gestor", Ecriture.EffacerNumerosGestor, true);
Route("stockage/noter-organismes", Ecriture.NoterOrganismes, true);
Route("stockage/ajouter-piece", Pieces.Ajouter, true);
Route("stockage/renommer-piece", Pieces.Renommer, true);
Route("stockage/retirer-piece", Pieces.Retirer, true);
Route("stockage/modifier-piece", Pieces.Modifier, true);
Route("stockage/lire-piece", Pieces.Lire);
Route("stockage/deplacer-vers-impot", Pieces.DeplacerVersImpot, true);
Route("stockage/garder-releve-pdf", Pieces.GarderReleve, true);
Route("stockage/modifier-releve-pdf", Pieces.ModifierReleve, true);
Route("stockage/lire-releve-pdf", Pieces.LireReleve);
Route("stockage/nom-releve-pdf", Pieces.NomReleve);
Route("stockage/releves-pdf", Pieces.Releves);
Route("stockage/noms-releves-pdf", Pieces.NomsReleves);
Route("stockage/ajouter-photo", Photos.Ajouter, true);
Route("stockage/lire-photos", Photos.Lire);
Route("stockage/compter-photos", Photos.Compter);
Route("stockage/lire-original", Photos.LireOriginal);
Route("stockage/annoter-photo", Photos.Annoter, true);
Route("stockage/supprimer-photo", Photos.Supprimer, true);
Route("stockage/documents-imprimant", Photos.DocumentsImprimant);
Route("stockage/photos-a-imprimer", Photos.AImprimer);
Route("stockage/photos-document", Photos.DuDocument);
Route("stockage/deplacer-photos-client", Photos.DeplacerClient, true);
Route("stockage/import-par-message", Imports.ParMessage);
Route("stockage/enregistrer-import", Imports.Enregistrer, true);
Route("stockage/imports-non-vus", Imports.NonVus);
Route("stockage/marquer-vus", Imports.MarquerVus);
Route("stockage/noter-solde", Reglages.NoterSolde, true);
Route("stockage/secret-defini", Reglages.Defini);
Route("stockage/ecrire-secret", Reglages.EcrireSecret, true);
Route("traduction/textes", Reglages.Traduire);
Route("import/adresse", Imports.Adresse);
Route("aide/demander", Aide.Demander);
Route("aide/terminer", Aide.Terminer);
Route("courriel/envoyer", Courriels.Envoyer);
Programme.Routes(Route);

app.Run();

/// Une route POST du programme : le compte du jeton, le corps JSON, une connexion ; la réponse en
/// JSON, ou vide (204) pour rien. <c>ecrit</c> : refusée (42501) à un compte en lecture seule.
void Route(string chemin, Traitement faire, bool ecrit = false)
    => app.MapPost(chemin, async (HttpContext h, NpgsqlDataSource source, Fiches fiches) =>
    {
        await using var c = await source.OpenConnectionAsync();
        var a = await Comptes.Authentifier(h, c);
        if (ecrit) a.Ecriture();
        using var lecteur = new StreamReader(h.Request.Body);
        var texte = await lecteur.ReadToEndAsync();
        var corps = (texte == "" ? null : JsonNode.Parse(texte)) as JsonObject ?? [];
        return await faire(a, corps, c, fiches) is { } r
            ? Results.Text(r.ToJsonString(Corps.Sortie), "application/json")
            : Results.NoContent();
    });

namespace ServeurErp
{
    public delegate Task<JsonNode?> Traitement(Appel a, JsonObject corps, NpgsqlConnection c, Fiches fiches);
}

public partial class Program;
