/*
 * Exposes a mutable list of DemandePrix items from DalsaLix.Models.
 */
using System.Collections.Generic;
using DalsaLix.Models;

namespace DalsaLix.ViewModels;

public interface IAvecDemandesPrix
{
    List<DemandePrix> DemandesPrix { get; }
}
