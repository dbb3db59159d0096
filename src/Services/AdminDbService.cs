using System;

namespace DalsaLix.Services;

/// <summary>
/// Résumé d'un client.
/// </summary>
/// <param name="TailleDocuments">Octets cumulés des documents ; <c>null</c> = pas encore calculé.</param>
public record ClientResume(int Id, string Nom, bool Actif, int Comptes, int Societes, DateTime? DerniereConnexion, string DernierCompte,
    long? TailleDocuments, long? TailleDonnees, DateTime? TailleCalculeeLe, string[] Modules);

/// <summary>Une société d'un client.</summary>
public record SocieteClient(int Id, string Nom, string Nif);

/// <summary>Un compte utilisateur d'un client.</summary>
public record CompteClient(string Compte, string Role, bool Actif);

/// <summary>Une connexion enregistrée pour un client (compte, application, version).</summary>
public record ConnexionClient(DateTime Quand, string Compte, string Appli, string Version);

/// <summary>Un changement de mot de passe enregistré pour un client (auteur, compte visé).</summary>
public record MotDePasseChange(DateTime Quand, string Auteur, string Compte);

/// <summary>Identité d'un compte : compte + client correspondant (null si aucun).</summary>
public record AssistanceCompte(string Compte, int? ClientId, string ClientNom);
