namespace DalsaLix.Services
{
    /// <summary>Comment joindre le serveur mail.</summary>
    public record ReglagesSmtp(string Serveur, int Port, string Identifiant, string Expediteur);
}
