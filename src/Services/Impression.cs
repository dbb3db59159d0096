using System.Runtime.CompilerServices;

namespace DalsaLix.Services;

/// <summary>Une photo jointe à un document, avec sa légende.</summary>
public record PhotoContenu(byte[] Jpeg, string Legende);

/// <summary>Une ligne d'un document, telle qu'elle doit paraître, dans la langue du document.</summary>
public record LigneContenu(string Designation, string Quantite, string PrixUnitaire, string Tva,
                           string TotalHT, IReadOnlyList<byte[]>? Photos = null);
