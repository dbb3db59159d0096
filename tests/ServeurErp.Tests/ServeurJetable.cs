using System.Diagnostics;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Mvc.Testing;
using Npgsql;

namespace ServeurErp.Tests;

/// <summary>Le serveur de remplacement en mémoire, sur une grappe PostgreSQL 15 jetable (comme
/// stubs/ServeurErp/demarrer) : une société « Essai », le compte « alice » (éditeur).</summary>
public sealed class ServeurJetable : IAsyncLifetime
{
    public const string MotDePasse = "mot-de-passe-essai";
    readonly string dossier = Directory.CreateTempSubdirectory("serveurerp-tests.").FullName;
    readonly bool root = Environment.UserName == "root";
    WebApplicationFactory<Program>? usine;

    public HttpClient Client { get; private set; } = null!;

    static string Bin(string outil) => Path.Combine("/usr/lib/postgresql/15/bin", outil);

    /// initdb et postgres refusent root : la grappe est alors au compte postgres.
    void Lancer(string outil, params string[] arguments)
    {
        var p = root ? new ProcessStartInfo("runuser", ["-u", "postgres", "--", Bin(outil), .. arguments]) : new ProcessStartInfo(Bin(outil), arguments);
        p.RedirectStandardOutput = p.RedirectStandardError = true;
        using var processus = Process.Start(p)!;
        var erreur = processus.StandardError.ReadToEndAsync();
        processus.StandardOutput.ReadToEnd();
        processus.WaitForExit();
        if (processus.ExitCode != 0) throw new InvalidOperationException($"{outil} : {erreur.Result}");
    }

    public async ValueTask InitializeAsync()
    {
        if (root) Process.Start("chown", ["postgres", dossier])!.WaitForExit();
        var port = 20000 + Random.Shared.Next(20000);
        Lancer("initdb", "-D", dossier + "/donnees", "-U", Environment.UserName, "--auth=trust", "-E", "UTF8", "--locale=C.UTF-8");
        Lancer("pg_ctl", "-D", dossier + "/donnees", "-l", dossier + "/journal", "-w", "-o", $"-p {port} -k {dossier} -c listen_addresses=''", "start");
        var chaine = $"Host={dossier};Port={port};Username={Environment.UserName};Database=";
        await using (var c = new NpgsqlConnection(chaine + "postgres"))
        {
            await c.OpenAsync();
            await new NpgsqlCommand("CREATE DATABASE telvavel", c).ExecuteNonQueryAsync();
        }
        await using (var c = new NpgsqlConnection(chaine + "telvavel"))
        {
            await c.OpenAsync();
            var racine = AppContext.BaseDirectory[..AppContext.BaseDirectory.IndexOf("/tests/", StringComparison.Ordinal)];
            await new NpgsqlCommand(await File.ReadAllTextAsync(racine + "/stubs/ServeurErp/schema.sql"), c).ExecuteNonQueryAsync();
            var cmd = new NpgsqlCommand("""
                WITH c AS (INSERT INTO client (nom) VALUES ('Essai') RETURNING id),
                     s AS (INSERT INTO societe (client_id, nom) SELECT id, 'Essai' FROM c)
                INSERT INTO compte (login, client_id, mot_de_passe, role) SELECT 'alice', id, crypt(@m, gen_salt('bf')), 'editeur' FROM c
                """, c);
            cmd.Parameters.AddWithValue("m", MotDePasse);
            await cmd.ExecuteNonQueryAsync();
        }
        usine = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.UseSetting("ConnectionStrings:Base", chaine + "telvavel"));
        Client = usine.CreateClient();
        var jeton = (await (await Connexion("alice", MotDePasse)).Content.ReadFromJsonAsync<JsonObject>())!["jeton"]!.GetValue<string>();
        Client.DefaultRequestHeaders.Authorization = new("Bearer", jeton);
    }

    public Task<HttpResponseMessage> Connexion(string compte, string motDePasse)
        => usine!.CreateClient().PostAsJsonAsync("auth/connexion", new { compte, motDePasse });

    /// <summary>Appelle une route ; rend son corps JSON (null si vide).</summary>
    public async Task<JsonNode?> Appeler(string route, object corps)
    {
        // Les noms tels qu'écrits, comme FichesJson.Options (sans politique de nommage).
        var texte = await (await Client.PostAsync(route, JsonContent.Create(corps, options: new()))).Content.ReadAsStringAsync();
        return texte == "" ? null : JsonNode.Parse(texte);
    }

    public async ValueTask DisposeAsync()
    {
        if (usine != null) await usine.DisposeAsync();
        NpgsqlConnection.ClearAllPools();
        Lancer("pg_ctl", "-D", dossier + "/donnees", "-m", "fast", "stop");
        Directory.Delete(dossier, true);
    }
}
