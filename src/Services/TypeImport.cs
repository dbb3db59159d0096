/*
 * Five import kinds; Automatique comes first and is the default.
 */
namespace DalsaLix.Services;

public enum TypeImport { Automatique, Impot, CompteCourant, Releve, Commande }
