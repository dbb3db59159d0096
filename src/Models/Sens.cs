/*
 * Two directions, Fournisseur or Client; default(Sens) gives Fournisseur.
 */
namespace DalsaLix.Models;

public enum Sens { Fournisseur, Client }
