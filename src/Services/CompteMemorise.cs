using System.Text.Json;

namespace DalsaLix.Services;

/// <summary>
/// Les comptes retenus sur ce poste : les identifiants déjà utilisés, celui qui se reconnecte tout
/// seul au démarrage, et la dernière société ouverte. Les mots de passe vont au trousseau du
/// système (Plateforme) ; là où il n'y en a pas (Linux), ils restent dans le fichier des comptes,
/// que seul l'utilisateur peut lire.
/// </summary>
public static class CompteMemorise
{
    private static string Fichier => Path.Combine(Plateforme.DossierReglages, "comptes.json");

    /// <summary>Vrai là où Plateforme sait garder un secret : le trousseau de macOS, les identifiants de Windows.</summary>
    private static bool Trousseau => OperatingSystem.IsWindows() || OperatingSystem.IsMacOS();

    /// <summary>Le service du trousseau pour un compte : un par identifiant.</summary>
    private static string Service(string identifiant) => "DalsaLix " + identifiant;

    private sealed class Etat
    {
        public List<string> Comptes { get; set; } = [];
        /// <summary>Le compte qui se reconnecte au démarrage ; null après une déconnexion.</summary>
        public string? Courant { get; set; }
        public int? Societe { get; set; }
        /// <summary>Les mots de passe, hors trousseau seulement.</summary>
        public Dictionary<string, string> MotsDePasse { get; set; } = [];
    }

    /// <summary>Un fichier absent ou illisible vaut aucun compte retenu.</summary>
    private static Etat Charger()
    {
        try { return JsonSerializer.Deserialize<Etat>(File.ReadAllText(Fichier)) ?? new(); }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or JsonException) { return new(); }
    }

    private static void Enregistrer(Etat etat)
    {
        try
        {
            File.WriteAllText(Fichier, JsonSerializer.Serialize(etat));
            // Hors trousseau, le fichier porte des mots de passe : lui seul peut le lire.
            if (!OperatingSystem.IsWindows())
                File.SetUnixFileMode(Fichier, UnixFileMode.UserRead | UnixFileMode.UserWrite);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException) { }
    }

    private static void Modifier(Action<Etat> changer)
    {
        var etat = Charger();
        changer(etat);
        Enregistrer(etat);
    }

    /// <summary>Le compte de la reconnexion automatique et son mot de passe ; null s'il n'y en a pas.</summary>
    public static (string Identifiant, string MotDePasse)? Lire()
        => Charger().Courant is { } identifiant && MotDePasse(identifiant) is { } motDePasse ? (identifiant, motDePasse) : null;

    /// <summary>Les comptes déjà utilisés sur ce poste, dans l'ordre de leur premier usage.</summary>
    public static IReadOnlyList<string> Comptes() => Charger().Comptes;

    /// <summary>Le mot de passe retenu pour ce compte ; null s'il ne l'a pas été.</summary>
    public static string? MotDePasse(string identifiant)
        => Trousseau ? Plateforme.LireSecret(Service(identifiant), identifiant)
            : Charger().MotsDePasse.GetValueOrDefault(identifiant);

    /// <summary>
    /// Retient le compte, son mot de passe, et en fait celui qui se reconnecte au démarrage. Un
    /// trousseau qui refuse l'écriture laisse le compte connu, sans mot de passe.
    /// </summary>
    public static void Ecrire(string identifiant, string motDePasse) => Modifier(etat =>
    {
        if (!etat.Comptes.Contains(identifiant)) etat.Comptes.Add(identifiant);
        etat.Courant = identifiant;
        if (!Trousseau) { etat.MotsDePasse[identifiant] = motDePasse; return; }
        try { Plateforme.EcrireSecret(Service(identifiant), identifiant, motDePasse); }
        catch (InvalidOperationException) { etat.Courant = null; }
    });

    /// <summary>Retire le compte de la liste, avec son mot de passe.</summary>
    public static void OublierCompte(string identifiant) => Modifier(etat =>
    {
        etat.Comptes.Remove(identifiant);
        etat.MotsDePasse.Remove(identifiant);
        if (etat.Courant == identifiant) etat.Courant = null;
        if (Trousseau) Plateforme.EffacerSecret(Service(identifiant), identifiant);
    });

    /// <summary>Plus de reconnexion automatique ; les comptes restent proposés.</summary>
    public static void Oublier() => Modifier(etat => etat.Courant = null);

    /// <summary>Se déconnecter, c'est ne plus se reconnecter tout seul au prochain démarrage.</summary>
    public static void Deconnecter() => Oublier();

    /// <summary>La dernière société ouverte sur ce poste.</summary>
    public static int? Societe() => Charger().Societe;

    public static void EcrireSociete(int id) => Modifier(etat => etat.Societe = id);
}
