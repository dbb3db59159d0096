/*
 * Carries an operation's outcome as a success flag plus the ordered list of step messages.
 */
namespace DalsaLix.Services;

public record BilanOrbites(bool Reussi, List<string> Etapes);
