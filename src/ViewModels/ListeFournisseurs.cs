/*
 * Four supplier list filters; Tous is the default, with value 0.
 */
namespace DalsaLix.ViewModels;

public enum ListeFournisseurs { Tous, APayer, AJour, Potentiels }
