using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// L'identité de la société qui lit un PDF : son nom, ses autres noms (séparés par des virgules)
/// et son numéro fiscal. Elle permet de reconnaître, parmi les tiers imprimés, celui qu'elle est
/// elle-même, pour retenir l'autre.
/// </summary>
public record IdentiteSociete(string Nom, string AutresNoms, string NumeroFiscal)
{
    public static IdentiteSociete De(Societe s) => new(s.Nom, s.AutresNoms, s.NumeroFiscal);
}
