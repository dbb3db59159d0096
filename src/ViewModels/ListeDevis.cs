/*
 * Six quote list filters, from EnCours (0) to Tous (5).
 */
namespace DalsaLix.ViewModels;

public enum ListeDevis { EnCours, Envoyes, AFacturer, Factures, Refuses, Tous }
