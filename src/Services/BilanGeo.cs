using System.Collections.Generic;

namespace DalsaLix.Services;

/// <summary>
/// Bilan d'une installation géo : réussite, remplacement, version et étapes.
/// </summary>
public record BilanGeo(bool Reussi, bool Remplacee, string? Version,
                       List<string> Etapes);
