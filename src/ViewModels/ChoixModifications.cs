/*
 * Three answers for pending changes: Annuler, EnregistrerTout or Abandonner.
 */
namespace DalsaLix.ViewModels;

public enum ChoixModifications { Annuler, EnregistrerTout, Abandonner }
