/*
 * Exposes the administration database functions (the admin_* calls) as typed C# methods: listing
 * clients with their accounts, companies, password changes and connections, creating clients,
 * accounts and companies, toggling activation and modules, and managing assistance and help
 * requests. Each method opens its own connection from the injected factory, runs one SQL statement
 * through Dapper and disposes the connection, so no state is shared between calls. Methods that
 * take a password turn it into a hash first, and only that hash is sent.
 */
using Dapper;
using Npgsql;

namespace DalsaLix.Services;

// Le navigateur : la liste des clients, les comptes de chacun, leurs sociétés,
// l'état des connexions — et la création d'un client complet. Tout passe par
// des fonctions admin_*.

public sealed class Administration
{
    /// <summary>
    /// Called once per method, and the using declarations dispose each connection when that method
    /// returns, so the factory must hand out a new connection every time.
    /// </summary>
    private readonly Func<NpgsqlConnection> ouvrirConnexion;

    public Administration(Func<NpgsqlConnection> ouvrir) => ouvrirConnexion = ouvrir;

    static Administration()
    {
        // This is a process-wide Dapper setting, so snake_case columns such as derniere_connexion
        // map onto PascalCase properties in every Lire<T> result, not only in this class.
        Dapper.DefaultTypeMap.MatchNamesWithUnderscores = true;
    }

    /// <summary>
    /// Shared path for the typed reads: it materialises the rows with ToArray before the connection
    /// is disposed.
    /// </summary>
    private T[] Lire<T>(string sql, object? p = null)
    {
        using var c = ouvrirConnexion();
        return c.Query<T>(sql, p).ToArray();
    }

    public ClientResume[] Clients()
    {
        using var c = ouvrirConnexion();
        // Rows come back dynamic and are cast field by field, so a column type that differs from
        // its cast throws at runtime; the nullable casts cover columns that can be NULL.
        return c.Query("SELECT * FROM admin_clients()")
            .Select(r => new ClientResume((int)r.id, (string)r.nom, (bool)r.actif, (int)r.comptes,
                (int)r.societes, (DateTime?)r.derniere_connexion, (string?)r.dernier_compte,
                (long?)r.taille_documents, (long?)r.taille_donnees, (DateTime?)r.taille_calculee_le,
                (string[])r.modules))
            .ToArray();
    }

    public string[] Modules(int client)
    {
        using var c = ouvrirConnexion();
        // Reads the same modules column that Clients exposes, filtered to a single id.
        return c.ExecuteScalar<string[]>(
            "SELECT modules FROM admin_clients() WHERE id = @client", new { client })!;
    }

    public void ChangerModules(int client, string[] modules)
    {
        using var c = ouvrirConnexion();
        c.Execute("SELECT admin_modules(@client, @modules)", new { client, modules });
    }

    public SocieteClient[] Societes(int client)
        => Lire<SocieteClient>("SELECT * FROM admin_societes(@client)", new { client });

    public CompteClient[] Comptes(int client)
        => Lire<CompteClient>("SELECT * FROM admin_comptes(@client)", new { client });

    public MotDePasseChange[] MotsDePasse(int client)
        => Lire<MotDePasseChange>("SELECT * FROM admin_mots_de_passe(@client)", new { client });

    public ConnexionClient[] Connexions(int client)
        => Lire<ConnexionClient>("SELECT * FROM admin_connexions(@client)", new { client });

    private static string Empreinte(string motDePasse)
    {
        // A null password or one shorter than 12 characters throws before any connection is
        // opened; an 11-character password fails here.
        if (motDePasse is null || motDePasse.Length < 12)
            throw new ArgumentException("Mot de passe de 12 caractères minimum.", nameof(motDePasse));
        // Only the result of this computation, with 4096 as its second argument, reaches the
        // database; the plain password never does.
        return EmpreinteScram.Calculer(motDePasse, 4096);
    }

    public int CreerClient(NouveauClient n)
    {
        var empreinte = Empreinte(n.MotDePasse);
        using var c = ouvrirConnexion();
        // The anonymous object's property names must match the @ parameters, so Nom binds @Nom;
        // the function's scalar result is returned as an int.
        return c.ExecuteScalar<int>(
            "SELECT admin_creer_client(@Nom, @Societe, @Nif, @Adresse, @Langue, @Compte, @Role, @empreinte)",
            new
            {
                n.Nom, n.Societe, n.Nif, n.Adresse, n.Langue, n.Compte, n.Role,
                empreinte
            });
    }

    public void AjouterCompte(int client, string compte, string role, string motDePasse)
    {
        var empreinte = Empreinte(motDePasse);
        using var c = ouvrirConnexion();
        c.Execute("SELECT admin_ajouter_compte(@client, @compte, @role, @empreinte)",
            new { client, compte, role, empreinte });
    }

    public void ChangerMotDePasse(string compte, string motDePasse)
    {
        var empreinte = Empreinte(motDePasse);
        using var c = ouvrirConnexion();
        c.Execute("SELECT admin_mot_de_passe(@compte, @empreinte)", new { compte, empreinte });
    }

    public int AjouterSociete(int client, string nom, string nif, string adresse, string langue)
    {
        using var c = ouvrirConnexion();
        return c.ExecuteScalar<int>(
            "SELECT admin_ajouter_societe(@client, @nom, @nif, @adresse, @langue)",
            new { client, nom, nif, adresse, langue });
    }

    /// <summary>
    /// Used by the calls whose SQL result is ignored.
    /// </summary>
    private void Appeler(string sql, object? p = null) { using var c = ouvrirConnexion(); c.Execute(sql, p); }

    // Les assistances : qui aide qui.
    public AssistanceCompte[] Assistances() => Lire<AssistanceCompte>("SELECT * FROM admin_assistances()");

    public void Assister(string compte, int client) => Appeler("SELECT admin_assister(@compte, @client)", new { compte, client });

    public void FinAssistance(string compte) => Appeler("SELECT admin_fin_assistance(@compte)", new { compte });

    public void Activer(int client, bool actif) => Appeler("SELECT admin_activer(@client, @actif)", new { client, actif });

    public void CalculerTailles() => Appeler("SELECT admin_calculer_tailles()");

    // Les demandes d'aide.
    public DemandeAide[] Aides() => Lire<DemandeAide>("SELECT * FROM admin_aides()");

    /// <summary>
    /// Returns the int that admin_aide_regarder produces for the given help request id.
    /// </summary>
    public int Regarder(int id) { using var c = ouvrirConnexion(); return c.ExecuteScalar<int>("SELECT admin_aide_regarder(@id)", new { id }); }
}
