/*
 * Three send kinds, Confirmation, Annulation and Rappel, numbered 0 to 2.
 */
namespace DalsaLix.Services;

public enum TypeEnvoiRdv { Confirmation, Annulation, Rappel }
