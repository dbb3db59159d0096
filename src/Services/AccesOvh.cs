namespace DalsaLix.Services;

/// <summary>
/// Accès OVH : hôte, identifiants, empreinte SSH éventuelle et dossier.
/// </summary>
public record AccesOvh(string Hote, string Utilisateur, string MotDePasse,
                       string? EmpreinteSsh, string Dossier);
