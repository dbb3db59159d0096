// Stand-in for the ERP server: GET evenements, the change stream relayed from the database's NOTIFY.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using System.Threading.Channels;
using Npgsql;

namespace ServeurErp;

/// <summary>Écoute le canal des notifications de la base (triggers de schema.sql) et rend chaque avis à
/// tous les flux ouverts ; chaque flux ne garde que ceux des sociétés de son client.</summary>
public sealed class Evenements(NpgsqlDataSource source, ILogger<Evenements> journal) : BackgroundService
{
    /// Un signe de vie bien avant les 60 s après lesquelles le programme tient le flux pour mort.
    static readonly TimeSpan Veille = TimeSpan.FromSeconds(20);
    readonly ConcurrentDictionary<Channel<string>, bool> abonnes = new();
    NpgsqlConnection? ecoute;

    /// L'écoute est en place avant que le serveur n'accepte ses premiers appels.
    public override async Task StartAsync(CancellationToken arret)
    {
        ecoute = await Ecouter(arret);
        await base.StartAsync(arret);
    }

    async Task<NpgsqlConnection> Ecouter(CancellationToken arret)
    {
        var c = await source.OpenConnectionAsync(arret);
        c.Notification += (_, e) =>
        {
            foreach (var abonne in abonnes.Keys) abonne.Writer.TryWrite(e.Payload);
        };
        await using var cmd = new NpgsqlCommand("SELECT 'LISTEN ' || quote_ident(canal_notifications())", c);
        await using var listen = new NpgsqlCommand((string)(await cmd.ExecuteScalarAsync(arret))!, c);
        await listen.ExecuteNonQueryAsync(arret);
        return c;
    }

    protected override async Task ExecuteAsync(CancellationToken arret)
    {
        while (!arret.IsCancellationRequested)
        {
            try
            {
                ecoute ??= await Ecouter(arret);
                await ecoute.WaitAsync(arret);
            }
            catch (OperationCanceledException) { break; }
            catch (Exception e)
            {
                journal.LogWarning(e, "Écoute des notifications interrompue");
                if (ecoute != null) await ecoute.DisposeAsync();
                ecoute = null;
                await Task.Delay(1000, arret).ContinueWith(_ => { });
            }
        }
        if (ecoute != null) await ecoute.DisposeAsync();
    }

    /// <summary>GET evenements : une ligne tout de suite, un signe de vie toutes les 20 s, une ligne
    /// <c>data:</c> par fiche écrite ou supprimée, photo ou import.</summary>
    public async Task Servir(HttpContext h, Appel a)
    {
        var canal = Channel.CreateUnbounded<string>();
        abonnes[canal] = true;
        try
        {
            h.Response.ContentType = "text/event-stream";
            h.Response.Headers.CacheControl = "no-cache";
            await Ecrire(h, ": ok\n\n");
            var arret = h.RequestAborted;
            while (!arret.IsCancellationRequested)
            {
                using var veille = CancellationTokenSource.CreateLinkedTokenSource(arret);
                veille.CancelAfter(Veille);
                string avis;
                try { avis = await canal.Reader.ReadAsync(veille.Token); }
                catch (OperationCanceledException) when (!arret.IsCancellationRequested)
                {
                    await Ecrire(h, ": ping\n\n");
                    continue;
                }
                if (JsonNode.Parse(avis)?["societe_id"]?.GetValue<int>() is int societe && a.Societes.Contains(societe))
                    await Ecrire(h, "data: " + JsonNode.Parse(avis)!.ToJsonString() + "\n\n");
            }
        }
        catch (OperationCanceledException) { }
        finally { abonnes.TryRemove(canal, out _); }
    }

    static async Task Ecrire(HttpContext h, string texte)
    {
        await h.Response.WriteAsync(texte, h.RequestAborted);
        await h.Response.Body.FlushAsync(h.RequestAborted);
    }
}
