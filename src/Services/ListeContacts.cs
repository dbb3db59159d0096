/*
 * Seven contact list filters; Tous comes first and is the default.
 */
namespace DalsaLix.Services;

public enum ListeContacts { Tous, Prospects, Clients, Perdus, SansAffaire, Fournisseurs, Apporteurs }
