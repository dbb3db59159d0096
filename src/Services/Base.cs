using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using Dapper;
using Npgsql;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// État de session de l'appli (lecture seule, chantier, canal, aide, utilisateur),
/// contrôle de la version de schéma et messages d'erreur de la base.
/// </summary>
public static class Base
{
    /// <summary>Version de schéma attendue.</summary>
    public const int VersionSchema = 3;

    /// <summary>Versions de schéma acceptées par l'appli.</summary>
    private static readonly int[] VersionsSchemaAcceptees = [1, 2, 3];

    public static string Serveur { get; set; }

    /// <summary>
    /// Any server other than this host name, compared without regard to case, counts as
    /// development.
    /// </summary>
    public static bool EstDev =>
        !string.Equals(Serveur, "base.telvavel.es", StringComparison.OrdinalIgnoreCase);

    public static string? NomBase { get; set; }

    public static bool LectureSeule { get; private set; }

    public static bool EstChantier { get; private set; }

    /// <summary>Utilisatrice chantier alors que le module Chantiers n'est pas ouvert.</summary>
    public static bool ChantierSansModule => EstChantier && !Modules.Ouvert(Module.Chantiers);

    public static string? Assistance { get; private set; }

    public static bool AideDisponible { get; private set; }

    public static string Canal { get; private set; }

    public static string Utilisateur { get; private set; }

    /// <summary>
    /// Session dérivée de l'API après le login : droits, canal, assistance, modules ouverts,
    /// aide et version de schéma.
    /// </summary>
    public record Session(
        bool LectureSeule,
        bool EstChantier,
        string Canal,
        string? Assistance,
        string[]? Modules,
        bool AideDisponible,
        int? VersionSchema);

    /// <summary>
    /// Lit la session sur la connexion : rôle <c>chantier</c>, modules du client,
    /// verrou LectureSeule (pas de rôle <c>editeur</c>), canal, assistance, aide et version.
    /// </summary>
    public static Session LireSession(NpgsqlConnection c)
    {
        // The chantier role may not exist in every database, so its existence is part of the
        // condition.
        var estChantier = c.ExecuteScalar<bool>(
            @"SELECT EXISTS (SELECT FROM pg_roles WHERE rolname = 'chantier') AND pg_has_role(current_user, 'chantier', 'MEMBER')");

        // Pas de fonction (base non préparée) ou erreur → null.
        string[]? modules = null;
        try
        {
            // to_regprocedure returns null instead of raising an error, so a database without
            // modules_du_client() keeps modules as null, which means the list is unknown.
            if (c.ExecuteScalar<bool>("SELECT to_regprocedure('modules_du_client()') IS NOT NULL"))
                modules = c.ExecuteScalar<string[]?>("SELECT modules_du_client()");
        }
        catch (Exception) { /* session sans rôle : pas de liste */ }

        // Read-only applies unless the current user is a member of editeur, directly or through
        // another role.
        var lectureSeule = !c.ExecuteScalar<bool>("SELECT pg_has_role(current_user, 'editeur', 'MEMBER')");

        // Le canal passe par la fonction quand elle existe ; sinon canal par défaut.
        var canal = c.ExecuteScalar<bool>(
                "SELECT to_regprocedure('canal_notifications()') IS NOT NULL")
            ? c.ExecuteScalar<string>("SELECT canal_notifications()")
            : "telvavel";

        // Only members of the assistance role get a value: the name of the current client.
        // Everyone else gets null.
        var assistance = c.ExecuteScalar<bool>(
            @"SELECT EXISTS (SELECT FROM pg_roles WHERE rolname = 'assistance') AND pg_has_role(current_user, 'assistance', 'MEMBER')")
            ? c.ExecuteScalar<string?>("SELECT nom FROM client WHERE id = client_courant()")
            : null;

        // If aide_demander() does not exist, to_regprocedure gives null, so the privilege check
        // gives null and coalesce turns that into false.
        return new Session(lectureSeule, estChantier, canal, assistance, modules,
            c.ExecuteScalar<bool>(
                "SELECT coalesce(has_function_privilege(to_regprocedure('aide_demander()'), 'EXECUTE'), false)"),
            LireVersionSchema(c, estChantier));
    }

    /// <summary>
    /// Vrai si l'utilisatrice est chantier ET que la liste des modules connue n'ouvre PAS
    /// les chantiers. Liste inconnue : faux.
    /// </summary>
    public static bool SansModuleChantiers(Session s)
        => s.EstChantier
           && s.Modules is { } modules
           && !modules.Any(x => Enum.TryParse<Module>(x, ignoreCase: true, out var m)
                                && m == Module.Chantiers);

    /// <summary>Pose l'état session (lecture seule, chantier, canal, aide) + l'utilisateur affiché.</summary>
    private static void Appliquer(Session s, string utilisateur)
    {
        // Avant tout état exposé à l'affichage.
        VerifierVersion(s.VersionSchema);
        // The state is only set after VerifierVersion has passed. A refused schema throws first
        // and leaves the earlier session state as it was.
        LectureSeule = s.LectureSeule;
        EstChantier = s.EstChantier;
        Canal = s.Canal;
        Assistance = s.Assistance;
        AideDisponible = s.AideDisponible;
        Modules.Poser(s.Modules);
        Utilisateur = utilisateur;
    }

    /// <summary>Version de l'appli (assembly d'entrée), au format Major.Minor.Build.</summary>
    public static string VersionAppli => System.Reflection.Assembly
        .GetEntryAssembly()?.GetName().Version is { } v
        ? $"{v.Major}.{v.Minor}.{v.Build}"
        : "0.0.0";

    /// <summary>
    /// Ouvre la session : l'API reçoit les identifiants, puis l'état de session est appliqué.
    /// </summary>
    public static void Connecter(string utilisateur, string motDePasse,
        int port = 5432)
    {
        Api.Connecter(utilisateur, motDePasse);
        var version = VersionAppli;
        // The app and its version are sent with each session call, so every login records the
        // version in use.
        Appliquer(Api.Appeler<Session>("session",
            new { appli = Appli, version }), utilisateur);
    }

    /// <summary>
    /// NomBase must be set before this call, because the builder reads it as non-null.
    /// </summary>
    public static NpgsqlConnectionStringBuilder Chaine(string serveur, string utilisateur,
        string motDePasse, int port = 5432)
        => new()
        {
            Host = serveur,
            Port = port,
            Database = NomBase!,
            Username = utilisateur,
            Password = motDePasse,
            Timeout = 10,
            KeepAlive = 30,
            // Hors local : TLS avec vérification complète du certificat. En local : en clair.
            SslMode = serveur is "localhost" or "127.0.0.1" ? SslMode.Disable : SslMode.VerifyFull
        };

    /// <summary>Identifiant de l'OS, posé dans la table connexion.</summary>
    public static string Appli => OperatingSystem.IsIOS() ? "ios" : OperatingSystem.IsAndroid() ? "android"
        : OperatingSystem.IsWindows() ? "windows" : "mac";

    /// <summary>
    /// Note la connexion (appli, version) dans la table connexion.
    /// Best-effort : un échec n'empêche pas d'utiliser l'application.
    /// </summary>
    public static void NoterConnexion(NpgsqlConnection c, string appli, string version)
    {
        // Any failure here, including a missing client_courant() or a rights error, is swallowed,
        // so the login still goes through.
        try
        {
            // Table absente : rien à noter.
            if (c.ExecuteScalar<string?>("SELECT to_regclass('public.connexion')::text") is null)
                return;
            // client_courant() decides which client is recorded, not a value sent by the app.
            c.Execute(
                "INSERT INTO connexion (client_id, appli, version) VALUES (client_courant(), @appli, @version)",
                new { appli, version });
        }
        catch (Exception) { /* non bloquant : la connexion a réussi */ }
    }

    /// <summary>Relit la version de schéma sur la connexion existante et la vérifie.</summary>
    public static void VerifierSchema(NpgsqlConnection c) => VerifierVersion(LireVersionSchema(c, EstChantier));

    /// <summary>
    /// Refuse une version de schéma absente ou hors de la liste acceptée
    /// (<paramref name="acceptees"/>, par défaut celle de l'appli).
    /// </summary>
    internal static void VerifierVersion(int? trouvee, int[]? acceptees = null)
    {
        // For example, found 4 with accepted [1, 2, 3] throws with Attendue 3, and BasePlusRecente
        // is true, so the user is asked to update the app. Found null throws too, and reports that
        // the database is not up to date.
        acceptees ??= VersionsSchemaAcceptees;
        if (!trouvee.HasValue || !acceptees.Contains(trouvee.Value))
            throw new SchemaIncompatibleException(acceptees.Max(), trouvee);
    }

    /// <summary>
    /// Chantier : version via version_schema_chantier() ; sinon table schema_version.
    /// </summary>
    private static int? LireVersionSchema(NpgsqlConnection c, bool chantier)
    {
        try
        {
            // Databases that use the chantier role read their version from a function; the others
            // read it from the schema_version table. An undefined table (42P01) or function
            // (42883) gives null, and VerifierVersion then refuses that null.
            return c.ExecuteScalar<int?>(chantier
                ? "SELECT version_schema_chantier()" : "SELECT numero FROM schema_version");
        }
        catch (Npgsql.PostgresException e) when (e.SqlState is "42P01" or "42883")
        {
            return null; // base pas encore préparée pour le contrôle
        }
    }

    /// <summary>
    /// The list of companies comes from the server API, not from a direct database query.
    /// </summary>
    public static List<Societe> Societes() =>
        Api.Appeler<List<Societe>>("base/societes", new());

    /// <summary>
    /// Order matters: PostgresException derives from NpgsqlException, so the SQL-state cases must
    /// come before the "unreachable" case. The photo_ foreign-key case must also come before the
    /// general 23503 case.
    /// </summary>
    public static string Message(Exception e) => e switch
    {
        SchemaIncompatibleException s when s.BasePlusRecente => T.Err_MiseAJourRequise,
        SchemaIncompatibleException                          => T.Err_BaseNonAJour,
        Npgsql.PostgresException { SqlState: "28P01" }       => T.Err_Identifiants,
        Npgsql.PostgresException { SqlState: "42501" }       => T.Err_LectureSeule,
        Npgsql.PostgresException { SqlState: "23505" }       => T.Err_NumeroExiste,
        Npgsql.PostgresException { SqlState: "22003" }       => T.Err_TropGrand,
        Npgsql.PostgresException { SqlState: "23503", ConstraintName: { } c }
            when c.StartsWith("photo_")                      => T.Photo_FicheAvecPhotos,
        Npgsql.PostgresException { SqlState: "23503" }       => T.Err_Utilise,
        Npgsql.PostgresException pe                          => pe.MessageText,
        ServeurErreurException                               => T.Err_Serveur,
        Npgsql.NpgsqlException or System.Net.Sockets.SocketException or TimeoutException
                                                             => T.Err_Injoignable,
        _                                                    => e.Message
    };
}

/// <summary>Schéma de la base différent des versions acceptées par l'appli.</summary>
public sealed partial class SchemaIncompatibleException : InvalidOperationException
{
    public SchemaIncompatibleException(int attendue, int? trouvee)
        : base(trouvee > attendue ? T.Err_MiseAJourRequise : T.Err_BaseNonAJour) => (Attendue, Trouvee) = (attendue, trouvee);

    /// <summary>Version la plus haute acceptée par l'appli.</summary>
    public int Attendue { get; }

    /// <summary>Version trouvée dans la base (null : version introuvable).</summary>
    public int? Trouvee { get; }

    /// <summary>
    /// Vrai quand la base a avancé plus que cette appli : l'appli est trop ancienne.
    /// Null : pas plus récente.
    /// </summary>
    public bool BasePlusRecente => Trouvee is { } v && v > Attendue;
}
