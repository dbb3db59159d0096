/*
 * Four owner kinds; Affaire is the default, with value 0.
 */
namespace DalsaLix.Models;

public enum Proprietaire { Affaire, Contact, Document, Chantier }
