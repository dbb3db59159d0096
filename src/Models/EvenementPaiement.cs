/*
 * Three payment events, numbered 0 to 2 in declaration order.
 */
namespace DalsaLix.Models;

public enum EvenementPaiement { Signature, DebutTravaux, FinTravaux }
