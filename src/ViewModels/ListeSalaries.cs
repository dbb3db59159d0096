/*
 * Three employee list filters, Presents, Sortis and Tous, numbered 0 to 2.
 */
namespace DalsaLix.ViewModels;

public enum ListeSalaries { Presents, Sortis, Tous }
