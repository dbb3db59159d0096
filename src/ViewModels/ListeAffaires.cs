/*
 * Four deal list views; ASuivre comes first and is the default.
 */
namespace DalsaLix.ViewModels;

public enum ListeAffaires { ASuivre, Signees, Perdues, Toutes }
