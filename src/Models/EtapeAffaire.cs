/*
 * Five stages, Nouvelle through Cloturee, with implicit values 0 to 4.
 */
namespace DalsaLix.Models;

public enum EtapeAffaire
{
    Nouvelle, DevisEnvoye, Signee, Perdue, Cloturee
}
