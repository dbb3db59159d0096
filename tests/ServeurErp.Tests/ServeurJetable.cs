using System.Diagnostics;
using DalsaLix.Services;
using Microsoft.AspNetCore.Mvc.Testing;
using Npgsql;

namespace ServeurErp.Tests;

/// <summary>Le serveur de remplacement, sur une grappe PostgreSQL 15 jetable (comme
/// stubs/ServeurErp/demarrer) : une société « Essai », le compte « alice » (éditeur), le programme
/// connecté (Api.Adresse, Base.Connecter).</summary>
public sealed class ServeurJetable : IAsyncLifetime
{
    public const string MotDePasse = "mot-de-passe-essai";
    readonly string dossier = Directory.CreateTempSubdirectory("serveurerp-tests.").FullName;
    readonly bool root = Environment.UserName == "root";
    WebApplicationFactory<Program>? usine;
    /// La base du serveur, pour les tâches du programme qui la lisent directement (Avertissements, MessagesSite).
    public string Chaine { get; private set; } = "";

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
        Chaine = chaine + "telvavel";
        // Un vrai port : le programme joint le serveur par son propre client (Api).
        usine = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.UseSetting("ConnectionStrings:Base", chaine + "telvavel"));
        usine.UseKestrel(0);
        usine.StartServer();
        Api.Adresse = usine.CreateClient().BaseAddress;
        Base.Connecter("alice", MotDePasse);
    }

    public async ValueTask DisposeAsync()
    {
        if (usine != null) await usine.DisposeAsync();
        NpgsqlConnection.ClearAllPools();
        Lancer("pg_ctl", "-D", dossier + "/donnees", "-m", "fast", "stop");
        Directory.Delete(dossier, true);
    }
}
