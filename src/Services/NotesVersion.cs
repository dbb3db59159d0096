using System.Collections.Generic;

namespace DalsaLix.Services;

/// <summary>
/// Une version annoncée : son numéro, sa date et ses lignes de nouveautés.
/// </summary>
public record NotesVersion(System.Version Numero, string Date,
    System.Collections.Generic.IReadOnlyList<string> Lignes)
{
    public string Titre => $"{Numero} · {Date}";
}
