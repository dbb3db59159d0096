/*
 * Two document kinds, Devis or Facture; an unset value reads as Devis.
 */
namespace DalsaLix.Models;

public enum TypeDocument { Devis, Facture }
