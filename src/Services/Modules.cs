using System;
using System.Collections.Generic;
using System.Linq;

namespace DalsaLix.Services;

/// <summary>
/// Les modules ouverts au poste. Tant qu'aucune liste n'est posée, tout est ouvert.
/// </summary>
public static class Modules
{
    private static volatile HashSet<Module>? ouverts;

    /// <summary>
    /// Pose les modules ouverts à partir de leurs codes. Les codes inconnus sont ignorés ;
    /// sans liste, tout redevient ouvert.
    /// </summary>
    public static void Poser(IReadOnlyCollection<string>? codes)
    {
        ouverts = codes?
            .Select(c => Enum.TryParse<Module>(c, true, out var module) && Enum.IsDefined(module) ? module : (Module?)null)
            .OfType<Module>()
            .ToHashSet();
    }

    public static bool Ouvert(Module m) => ouverts?.Contains(m) ?? true;

    public static bool ChantiersVisibles => Ouvert(Module.Chantiers);

    public static bool SalariesVisibles => Ouvert(Module.Salaries);

    public static bool ContactsVisibles
        => Ouvert(Module.Crm) || Ouvert(Module.Clients) || Ouvert(Module.Fournisseurs) || Ouvert(Module.Chantiers);

    public static bool EmailsVisibles
        => Ouvert(Module.Crm) || Ouvert(Module.Clients) || Ouvert(Module.Fournisseurs);

    /// <summary>
    /// Le module dont dépend une entrée du menu, d'après sa clé. Null si elle n'en dépend d'aucun.
    /// </summary>
    public static Module? DeCle(string cleMenu) => cleMenu switch
    {
        "clients.chantiers" or "clients.planning" or "outils.affectations" => Module.Chantiers,
        "crm.demandesprix" => Module.Fournisseurs,
        "crm.responsables" or "crm.contacts" => null,
        "outils.joursferies" => Module.Salaries,
        "outils.tresorerie" or "outils.scenarios" => Module.Banque,
        "outils.exportgestor" or "outils.supprimergestor" => Module.Gestor,
        _ when cleMenu.StartsWith("crm.") => Module.Crm,
        _ when cleMenu.StartsWith("clients.") => Module.Clients,
        _ when cleMenu.StartsWith("chantiers.") => Module.Chantiers,
        _ when cleMenu.StartsWith("fournisseurs.") => Module.Fournisseurs,
        _ when cleMenu.StartsWith("salaries.") => Module.Salaries,
        _ when cleMenu.StartsWith("banque.") => Module.Banque,
        _ => null,
    };

    /// <summary>
    /// Si une entrée du menu se montre. Les contacts et les responsables servent
    /// à plusieurs modules : il suffit que l'un d'eux soit ouvert.
    /// </summary>
    public static bool Visible(string cleMenu)
    {
        if (cleMenu == "crm.contacts" || cleMenu == "crm.responsables")
            return ContactsVisibles;

        return DeCle(cleMenu) is { } module ? Ouvert(module) : true;
    }
}
