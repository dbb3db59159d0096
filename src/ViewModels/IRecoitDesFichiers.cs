/*
 * One method that receives a read-only list of path strings to add.
 */
using System.Collections.Generic;

namespace DalsaLix.ViewModels;

public interface IRecoitDesFichiers
{
    void Ajouter(IReadOnlyList<string> chemins);
}
