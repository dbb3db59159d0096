using System.Collections.Generic;

namespace DalsaLix.Services;

/// <summary>Un contact du sujet, pour le bloc « Informations Générales ».</summary>
public sealed record ContactEmail(string Nom, string? Role, string? Telephone, string? Email);

/// <summary>
/// Les données d’un message : le sujet avec ses contacts et son
/// genre.
/// </summary>
public sealed record SujetEmail(
    string Libelle,
    string? Etape,
    string? Telephone,
    string? Email,
    List<ContactEmail> Contacts,
    GenreSujet Genre = GenreSujet.Affaire);

/// <summary>Un responsable à notifier ; sans email, non notifiable.
/// <c>Langue</c> choisit le modèle de son jeu ; « fr » par défaut.</summary>
public sealed record ResponsableEmail(string Nom, string? Email, string Langue = "fr");

/// <summary>Une action candidate avec son sujet : le jeu d’un bloc, le
/// sujet d’un message. <c>Responsables</c> : les responsables de fiche du sujet, part du jeu
/// fixe de ses envois.</summary>
public sealed record ActionCandidate(
    int Id,
    int Version,
    int SocieteId,
    System.DateTime DateAction,
    int JoursAvertissement,
    System.DateTime? AvertiLe,
    string? Texte,
    SujetEmail Sujet,
    List<string> Destinataires,
    List<ResponsableEmail>? Responsables = null);
