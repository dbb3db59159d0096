/*
 * Static client for the ERP server that opens a session with stored credentials and sends JSON
 * requests carrying its bearer token. Connecter saves the account and password, then OuvrirSession
 * swaps them for a token kept in jeton. Appeler and OuvrirEvenements reopen the session when no
 * token is held. On a first 401 they clear the token and retry once. Envoyer bounds each
 * synchronous request with a per-route delay and turns network failures into NpgsqlException.
 * Erreur turns a failed reply into a typed exception. Adresse must be set before any call.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.Mail;
using System.Text.Json.Nodes;
using Npgsql;

namespace DalsaLix.Services;

/// <summary>
/// Client du serveur ERP : authentification, session et appel des routes.
/// </summary>
public static class Api
{
    /// <summary>
    /// No client-wide timeout: Envoyer bounds each request with a cancellation token sized by
    /// Delai, so the PDF reading route can outlast the 120-second default.
    /// </summary>
    private static readonly HttpClient http = new(Gestionnaire()) { Timeout = Timeout.InfiniteTimeSpan };
    private static string? jeton;
    private static (string Compte, string MotDePasse)? identifiants;
    /// <summary>
    /// The event stream has its own client, also without a timeout, because its body stays open for
    /// as long as the caller reads it. Only the caller's token stops it.
    /// </summary>
    private static readonly HttpClient flux = new(Gestionnaire()) { Timeout = Timeout.InfiniteTimeSpan };

    /// <summary>Adresse du serveur ERP.</summary>
    public static Uri? Adresse { get; set; }

    /// <summary>
    /// Each call builds a new handler, so the two clients never share a connection pool.
    /// </summary>
    private static HttpMessageHandler Gestionnaire() => new SocketsHttpHandler
    {
        AutomaticDecompression = DecompressionMethods.All
    };

    /// <summary>Délai alloué à une route : la lecture du PDF se mesure à part.</summary>
    public static TimeSpan Delai(string route) => route == "lecture/pdf"
        ? 3 * AttenteLecture
        : TimeSpan.FromSeconds(120);

    /// <summary>Délai de référence de la lecture du PDF.</summary>
    public static TimeSpan AttenteLecture { get; set; }

    public static void Connecter(string compte, string motDePasse)
    {
        // Credentials are stored before the session opens, so they remain stored even if
        // OuvrirSession throws, and later calls can retry with them.
        identifiants = (compte, motDePasse);
        jeton = OuvrirSession();
    }

    /// <summary>Échange l'identité contre le jeton de la session. Le mot de passe lui-même n'est gardé qu'en
    /// mémoire, pour rouvrir la session quand le jeton expire.</summary>
    private static string OuvrirSession()
    {
        // Fails when Connecter was never called.
        var (compte, motDePasse) = identifiants ?? throw new InvalidOperationException("Pas encore connecté au serveur ERP.");
        using var req = new HttpRequestMessage(HttpMethod.Post, new Uri(Adresse!, "auth/connexion"))
        {
            Content = JsonContent.Create(new { compte, motDePasse })
        };
        using var reponse = Envoyer(req, Delai("auth/connexion"));
        if (reponse.StatusCode == HttpStatusCode.OK)
        {
            // A 200 reply must carry a string field named jeton.
            return JsonNode.Parse(reponse.Content.ReadAsStringAsync().GetAwaiter().GetResult())!["jeton"]!.GetValue<string>();
        }
        // A 401 becomes a PostgresException with SQLSTATE 28P01, so callers treat a refused login
        // like a refused database password. A 429 means too many attempts. A status of 500 or
        // above gives ServeurErreurException, and any other status gives NpgsqlException.
        throw reponse.StatusCode switch
        {
            HttpStatusCode.Unauthorized => new PostgresException("identifiants refusés", "FATAL", "FATAL", "28P01"),
            HttpStatusCode.TooManyRequests => new InvalidOperationException(T.Err_TropEssais),
            >= HttpStatusCode.InternalServerError => new ServeurErreurException((int)reponse.StatusCode),
            _ => new NpgsqlException($"Serveur ERP indisponible ({(int)reponse.StatusCode})")
        };
    }

    /// <summary>Envoie une requête en bornant son délai, et traduit une coupure réseau en
    /// `NpgsqlException` : sans borne, un serveur qui ne répond pas bloquait l'interface à jamais.</summary>
    private static HttpResponseMessage Envoyer(HttpRequestMessage req, TimeSpan delai)
    {
        // The source cancels itself once delai elapses. For example, with AttenteLecture at 40
        // seconds, lecture/pdf is cancelled after 120 seconds.
        using var borne = new CancellationTokenSource(delai);
        try
        {
            // Synchronous send: the calling thread blocks until the reply headers arrive or the
            // delay runs out.
            return http.Send(req, borne.Token);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or IOException)
        {
            // Both an elapsed delay and a connection failure end up here, with the original
            // exception kept as the inner one.
            throw new NpgsqlException("Serveur ERP injoignable : " + ex.Message, ex);
        }
    }

    /// <summary>Route non typée, qui renvoie une arborescence JSON. Une erreur 401 réouvre la session une
    /// fois : un jeton expiré ne détruit pas une opération en cours.</summary>
    /// <param name="fiche">Pour un conflit, la fiche actuelle de l'enregistrement concerné.</param>
    public static JsonNode? Appeler(string route, object corps, Func<string, int, object?>? fiche = null)
    {
        // The loop runs at most twice, because only the first attempt may retry.
        for (var essai = 0; ; essai++)
        {
            // Opens a session lazily, including right after a 401 has cleared the token.
            jeton ??= OuvrirSession();
            using var req = new HttpRequestMessage(HttpMethod.Post, new Uri(Adresse!, route));
            req.Headers.Authorization = new("Bearer", jeton);
            // Uses the same FichesJson options as the typed overload uses for deserialization.
            req.Content = JsonContent.Create(corps, options: FichesJson.Options);
            using var reponse = Envoyer(req, Delai(route));
            // The retry needs stored credentials. A second 401 goes on to Erreur, which gives
            // "session refusée" unless the body names a known error.
            if (reponse.StatusCode == HttpStatusCode.Unauthorized && essai == 0 && identifiants is not null)
            {
                jeton = null;
                continue;
            }
            // The body is read even on failure, because Erreur needs it.
            var texte = reponse.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            if (reponse.IsSuccessStatusCode)
            {
                // An empty success body yields null, and Appeler<T> then returns default.
                return string.IsNullOrEmpty(texte) ? null : JsonNode.Parse(texte)!;
            }
            throw Erreur(reponse.StatusCode, texte, fiche);
        }
    }

    /// <summary>Ouvre le flux des événements poussés par le serveur, sur un client à part. Renvoie le corps du
    /// flux, que l'appelant lit jusqu'à sa fin ; `null` quand le serveur n'a rien à dire (204). Un jeton de
    /// session expiré est renouvelé une fois.</summary>
    public static async Task<Stream?> OuvrirEvenements(CancellationToken arret)
    {
        for (var essai = 0; ; essai++)
        {
            jeton ??= OuvrirSession();
            using var req = new HttpRequestMessage(HttpMethod.Get, new Uri(Adresse!, "evenements"));
            req.Headers.Authorization = new("Bearer", jeton);
            HttpResponseMessage reponse;
            try
            {
                // Returns as soon as the headers arrive, so the body can be read as a live stream.
                reponse = await flux.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, arret);
            }
            catch (Exception ex) when (ex is HttpRequestException or IOException
                || ex is TaskCanceledException && !arret.IsCancellationRequested)
            {
                // When the caller's own token is cancelled, the TaskCanceledException passes
                // through unchanged. Only other cancellations, such as dropped connections, are
                // wrapped.
                throw new NpgsqlException("Serveur ERP injoignable : " + ex.Message, ex);
            }
            if (reponse.StatusCode == HttpStatusCode.Unauthorized && essai == 0 && identifiants is not null)
            {
                // The response has no using, so each early exit disposes it explicitly.
                reponse.Dispose();
                jeton = null;
                continue;
            }
            if (reponse.StatusCode == HttpStatusCode.NoContent)
            {
                reponse.Dispose();
                return null;
            }
            if (!reponse.IsSuccessStatusCode)
            {
                reponse.Dispose();
                throw (int)reponse.StatusCode >= 500
                    ? new ServeurErreurException((int)reponse.StatusCode)
                    : new NpgsqlException($"Erreur du serveur ERP ({(int)reponse.StatusCode})");
            }
            // The response is not disposed here: the returned stream belongs to the caller until
            // it reaches the end.
            return await reponse.Content.ReadAsStreamAsync(arret);
        }
    }

    /// <summary>Route typée : désérialise la réponse.</summary>
    public static T? Appeler<T>(string route, object corps, Func<string, int, object?>? fiche = null)
        => Appeler(route, corps, fiche) is { } noeud ? System.Text.Json.JsonSerializer.Deserialize<T>(noeud, FichesJson.Options) : default;

    /// <summary>
    /// Builds the exception without throwing it. The caller throws it, and fiche lets a conflict
    /// carry the current record.
    /// </summary>
    private static Exception Erreur(HttpStatusCode code, string texte, Func<string, int, object?>? fiche)
    {
        JsonNode? reponse = null;
        // An empty or non-JSON body leaves reponse null, so every field lookup returns null and
        // only the status-code branches at the end apply.
        try { reponse = string.IsNullOrEmpty(texte) ? null : JsonNode.Parse(texte); }
        catch (System.Text.Json.JsonException) { /* Corps non JSON : le message courant s'applique. */ }
        // Returns a field only when it is a JSON string. A number or a missing field gives null.
        var chaine = (string nom) => reponse?[nom] is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;
        // The "code" field is checked before the "erreur" field, and the first match wins.
        if (chaine("code") == "deepl_absent") return new HttpRequestException(T.Trad_SansCle);
        if (chaine("code") == "import_absent") return new FileNotFoundException("import_absent");
        if (chaine("code") == "bulletin") return new BulletinException();
        if (chaine("code") == "illisible") return new InvalidOperationException(T.Iem_Illisible);
        if (chaine("code") == "deepl") return new HttpRequestException(chaine("message"));
        if (chaine("code") == "deepl_cle_refusee") return new InvalidOperationException(T.Trad_CleRefusee);
        if (chaine("code") == "deepl_quota") return new InvalidOperationException(T.Trad_Quota);
        // This code needs an integer "http" field, which goes into the translated message.
        if (chaine("code") == "deepl_erreur") return new InvalidOperationException(Langues.F(T.Trad_Erreur, reponse!["http"]!.GetValue<int>()));
        if (chaine("code") == "deepl_illisible") return new InvalidOperationException(T.Err_ReponseIllisible);

        if (chaine("code") is "smtp_absent" or "smtp" or "destinataires" or "argument")
        {
            // If "refusees" holds one address, the result is a single
            // SmtpFailedRecipientException; two addresses give an SmtpFailedRecipientsException
            // wrapping one per address. The code "argument" gives a FormatException here, unlike
            // "erreur": "argument" below. A bare "smtp" falls back to the message text or "SMTP".
            return chaine("code") switch
            {
                "smtp_absent" => new SmtpException(T.Soc_SmtpManque),
                "destinataires" => reponse!["refusees"]!.AsArray().Select(x => x!.GetValue<string>()).ToList() is { Count: 1 } refus
                    ? new SmtpFailedRecipientException(SmtpStatusCode.MailboxUnavailable, refus[0])
                    : new SmtpFailedRecipientsException("Destinataires refusés",
                        reponse!["refusees"]!.AsArray().Select(x => new SmtpFailedRecipientException(SmtpStatusCode.MailboxUnavailable, x!.GetValue<string>())).ToArray()),
                "argument" => new FormatException(chaine("message")),
                _ => new SmtpException(chaine("message") ?? "SMTP")
            };
        }

        // A conflict asks fiche for the current record using the reply's table and id, and uses a
        // plain object when there is no callback or it returns null. For "schema", "attendue" is
        // required and "trouvee" may be absent. For "base", a PostgresException is rebuilt with
        // XX000 as the default SQLSTATE, keeping the table and constraint. An unrecognised error
        // falls back on the status: 401, 413, 500 and above, or else NpgsqlException.
        return chaine("erreur") switch
        {
            "conflit" => new ConflitException(fiche?.Invoke(chaine("table")!, reponse!["id"]!.GetValue<int>()) ?? new object()),
            "schema" => new SchemaIncompatibleException(reponse!["attendue"]!.GetValue<int>(),
                reponse["trouvee"] is { } t ? t.GetValue<int?>() : null),
            "base" => new PostgresException(chaine("message") ?? "", chaine("severity") ?? "ERROR",
                chaine("invariantSeverity") ?? "ERROR", chaine("sqlState") ?? "XX000", default, default, default,
                default, default, default, default, chaine("table"), default, default, chaine("constraint"), default, default, default),
            "introuvable" => new FileNotFoundException(chaine("message")),
            "chantier_sans_salarie" => new ChantierSansSalarieException(),
            "argument" => new ArgumentException(chaine("message")),
            _ when code == HttpStatusCode.Unauthorized => new PostgresException("session refusée", "FATAL", "FATAL", "28P01"),
            _ when code == HttpStatusCode.RequestEntityTooLarge => new InvalidOperationException(T.Err_PdfVolumineux),
            _ when code >= HttpStatusCode.InternalServerError => new ServeurErreurException((int)code),
            _ => new NpgsqlException($"Erreur du serveur ERP ({(int)code})")
        };
    }
}
