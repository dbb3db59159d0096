using DalsaLix.Models;

namespace DalsaLix.ViewModels;

/// <summary>Version d'un devis proposée à la signature.</summary>
/// <param name="Devis">Document du devis.</param>
/// <param name="Libelle">Libellé affiché dans la liste.</param>
public record VersionASigner(Document Devis, string Libelle)
{
    /// <summary>
    /// The list shows the label directly.
    /// </summary>
    public override string ToString() => Libelle;
}
