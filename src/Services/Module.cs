/*
 * Seven application modules, Crm through Gestor, numbered 0 to 6.
 */
namespace DalsaLix.Services;

public enum Module { Crm, Clients, Chantiers, Fournisseurs, Salaries, Banque, Gestor }
