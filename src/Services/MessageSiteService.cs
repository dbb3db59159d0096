/*
 * Three positional records with value equality: message fields kept as plain strings, a count with
 * error texts, and saved ids with new-or-existing flags.
 */
using System.Collections.Generic;

namespace DalsaLix.Services;

public record MessageSite(
    string Date,
    string Langue,
    string Email,
    string Telephone,
    string Message);

/// <summary>
/// Erreurs is a mutable List, so two instances compare equal only when they share the same list
/// object.
/// </summary>
public record BilanMessages(
    int Traites,
    List<string> Erreurs);

public record MessageEnregistre(
    int AffaireId,
    string Numero,
    int ContactId,
    bool NouveauContact,
    bool NouvelleAffaire);
