namespace DalsaLix.Services;

/// <summary>
/// Envoi d'un courriel par le serveur ERP, selon la configuration SMTP de la société.
/// </summary>
public static class CourrielServeur
{
    /// <summary>
    /// Sends through the server, which uses the company's SMTP settings. Mail failures come back as
    /// SmtpException types from Api.
    /// </summary>
    public static void Envoyer(int societeId, string? expediteur, IReadOnlyList<string> a, string objet, string corps,
        IReadOnlyList<PieceJointe>? pieces = null, byte[]? logo = null, string? repondreA = null)
        => Api.Appeler("courriel/envoyer", new { societeId, expediteur, a, objet, corps, pieces, logo, repondreA });
}
