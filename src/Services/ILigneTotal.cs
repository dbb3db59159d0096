/*
 * Lets a row report whether it is a total line.
 */
namespace DalsaLix.Services;

public interface ILigneTotal
{
    bool EstTotal { get; }
}
