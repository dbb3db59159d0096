namespace DalsaLix.ViewModels;

/// <summary>Une langue proposée au choix : son code et son nom.</summary>
public record ChoixLangue(string Code, string Nom);
