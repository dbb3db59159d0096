/*
 * Starts a throwaway PostgreSQL 15 cluster in a temporary folder on a random port, reached only
 * through a Unix socket in that folder. It creates the database telvavel from schema.sql and seeds
 * one client and company with two accounts that share MotDePasse. It then hosts the replacement
 * server on a real Kestrel port, points Api at it and logs the program in as alice. DisposeAsync
 * undoes this in reverse: web host, pooled connections, cluster, then the folder.
 */
using System.Diagnostics;
using DalsaLix.Services;
using Microsoft.AspNetCore.Mvc.Testing;
using Npgsql;

namespace ServeurErp.Tests;

/// <summary>Le serveur de remplacement, sur une grappe PostgreSQL 15 jetable (comme
/// stubs/ServeurErp/demarrer) : une société « Essai », les comptes « alice » (éditeur) et « lecteur » (lecture), le programme
/// connecté (Api.Adresse, Base.Connecter).</summary>
/// <summary>Un seul serveur pour toutes les classes : Api et Donnees sont statiques.</summary>
[CollectionDefinition("Serveur")]
public sealed class CollectionServeur : ICollectionFixture<ServeurJetable>;

public sealed class ServeurJetable : IAsyncLifetime
{
    public const string MotDePasse = "mot-de-passe-essai";
    readonly string dossier = Directory.CreateTempSubdirectory("serveurerp-tests.").FullName;
    /// <summary>
    /// Running as root changes two steps: the folder is handed to postgres, and each tool runs
    /// through runuser.
    /// </summary>
    readonly bool root = Environment.UserName == "root";
    WebApplicationFactory<Program>? usine;

    static string Bin(string outil) => Path.Combine("/usr/lib/postgresql/15/bin", outil);

    /// initdb et postgres refusent root : la grappe est alors au compte postgres.
    void Lancer(string outil, params string[] arguments)
    {
        var p = root ? new ProcessStartInfo("runuser", ["-u", "postgres", "--", Bin(outil), .. arguments]) : new ProcessStartInfo(Bin(outil), arguments);
        p.RedirectStandardOutput = p.RedirectStandardError = true;
        using var processus = Process.Start(p)!;
        // Stderr is read asynchronously while stdout is drained, so neither full pipe can block
        // the child process.
        var erreur = processus.StandardError.ReadToEndAsync();
        processus.StandardOutput.ReadToEnd();
        processus.WaitForExit();
        if (processus.ExitCode != 0) throw new InvalidOperationException($"{outil} : {erreur.Result}");
    }

    /// <summary>La chaîne de connexion au cluster, sans sa base.</summary>
    public string Chaine { get; private set; } = "";

    public async ValueTask InitializeAsync()
    {
        if (root) Process.Start("chown", ["postgres", dossier])!.WaitForExit();
        // The port falls between 20000 and 39999.
        var port = 20000 + Random.Shared.Next(20000);
        Lancer("initdb", "-D", dossier + "/donnees", "-U", Environment.UserName, "--auth=trust", "-E", "UTF8", "--locale=C.UTF-8");
        // listen_addresses='' turns off TCP and -k puts the socket in the folder, which is why
        // Host below is a directory; -w waits until the server accepts connections.
        Lancer("pg_ctl", "-D", dossier + "/donnees", "-l", dossier + "/journal", "-w", "-o", $"-p {port} -k {dossier} -c listen_addresses=''", "start");
        // Database= is left empty so callers append a name, as with "postgres" and "telvavel".
        Chaine = $"Host={dossier};Port={port};Username={Environment.UserName};Database=";
        await using (var c = new NpgsqlConnection(Chaine + "postgres"))
        {
            await c.OpenAsync();
            await new NpgsqlCommand("CREATE DATABASE telvavel", c).ExecuteNonQueryAsync();
        }
        await using (var c = new NpgsqlConnection(Chaine + "telvavel"))
        {
            await c.OpenAsync();
            // The repository root is the base directory cut at "/tests/"; without that segment
            // IndexOf returns -1 and the slice throws.
            var racine = AppContext.BaseDirectory[..AppContext.BaseDirectory.IndexOf("/tests/", StringComparison.Ordinal)];
            await new NpgsqlCommand(await File.ReadAllTextAsync(racine + "/stubs/ServeurErp/schema.sql"), c).ExecuteNonQueryAsync();
            // A single statement creates client Essai, its company and the accounts alice
            // (editeur) and lecteur (lecture), with passwords hashed by pgcrypto's crypt and a bf
            // salt.
            var cmd = new NpgsqlCommand("""
                WITH c AS (INSERT INTO client (nom) VALUES ('Essai') RETURNING id),
                     s AS (INSERT INTO societe (client_id, nom) SELECT id, 'Essai' FROM c)
                INSERT INTO compte (login, client_id, mot_de_passe, role)
                SELECT login, id, crypt(@m, gen_salt('bf')), role FROM c, (VALUES ('alice', 'editeur'), ('lecteur', 'lecture')) AS r(login, role)
                """, c);
            cmd.Parameters.AddWithValue("m", MotDePasse);
            await cmd.ExecuteNonQueryAsync();
        }
        // Un vrai port : le programme joint le serveur par son propre client (Api).
        usine = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.UseSetting("ConnectionStrings:Base", Chaine + "telvavel"));
        // Port 0 lets Kestrel pick a free port, so the program's own HTTP client reaches a real
        // socket.
        usine.UseKestrel(0);
        usine.StartServer();
        Api.Adresse = usine.CreateClient().BaseAddress;
        LectureServeur.AttenteMax = TimeSpan.FromSeconds(60);
        // Every test starts from this editor login, which tests that switch accounts restore.
        Base.Connecter("alice", MotDePasse);
    }

    public async ValueTask DisposeAsync()
    {
        if (usine != null) await usine.DisposeAsync();
        // Pooled connections are dropped before the cluster is stopped in fast mode.
        NpgsqlConnection.ClearAllPools();
        Lancer("pg_ctl", "-D", dossier + "/donnees", "-m", "fast", "stop");
        Directory.Delete(dossier, true);
    }
}
