using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>Les congés des salariés.</summary>
public static partial class Conges
{
    /// <summary>Le nom d'un type d'absence, dans la langue donnée, celle de l'interface à défaut.</summary>
    public static string Nom(TypeAbsence type, string? langue = null) => Langues.Texte("Abs_" + type, langue ?? Langues.Courante);
}
