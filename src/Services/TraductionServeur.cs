namespace DalsaLix.Services;

/// <summary>
/// Traduction par le serveur, qui détient la clé DeepL : l'appel passe par la route `traduction/textes`.
/// </summary>
public static class TraductionServeur
{
    /// <summary>
    /// The call runs on a worker thread, because Api.Appeler blocks until the reply or its
    /// 120-second limit.
    /// </summary>
    public static async Task<List<string>> Textes(int societeId, IReadOnlyList<string> textes, string? source, string langue)
        => await Task.Run(() => Api.Appeler<List<string>>("traduction/textes", new { societeId, textes, source, langue })!);
}
