/*
 * Three site categories, Client, Interne and FraisGeneraux, valued 0 to 2.
 */
namespace DalsaLix.Models;

public enum TypeChantier { Client, Interne, FraisGeneraux }
