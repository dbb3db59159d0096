/*
 * Four subject kinds; Affaire comes first and is the default.
 */
namespace DalsaLix.Services;

public enum GenreSujet { Affaire, Contact, Chantier, Responsable }
