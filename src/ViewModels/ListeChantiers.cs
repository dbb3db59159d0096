/*
 * Five site list filters; Ouverts is the default and Tous is last, at 4.
 */
namespace DalsaLix.ViewModels;

public enum ListeChantiers { Ouverts, Fermes, Internes, FraisGeneraux, Tous }
