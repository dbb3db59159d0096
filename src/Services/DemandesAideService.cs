/*
 * Declares two positional records holding help-request and new-client data, with most fields
 * nullable.
 */
using System;

namespace DalsaLix.Services;

/// <summary>
/// Only Id and CreeeLe are non-nullable; every other field may be null.
/// </summary>
public record DemandeAide(
    int Id,
    string? Client,
    string? Compte,
    DateTime CreeeLe,
    int? Port,
    string? Visualiseur);

public record NouveauClient(
    string? Nom,
    string? Societe,
    string? Nif,
    string? Adresse,
    string? Langue,
    string? Compte,
    string? Role,
    string? MotDePasse);
