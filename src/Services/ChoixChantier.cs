/*
 * Three choices, Creer, Rattacher or Aucun; the default value is Creer.
 */
namespace DalsaLix.Services;

public enum ChoixChantier
{
    Creer,
    Rattacher,
    Aucun
}
