/*
 * Two layouts, Connexion or Shell; Connexion is the default value.
 */
namespace DalsaLix.Views;

public enum DispositionAmbiance { Connexion, Shell }
