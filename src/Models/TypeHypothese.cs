/*
 * Seven hypothesis kinds, numbered 0 to 6 in declaration order.
 */
namespace DalsaLix.Models;

public enum TypeHypothese { Ponctuelle, Recurrente, Embauche, Decaler, DevisGagne, DevisPerdu, AutreDebut }
