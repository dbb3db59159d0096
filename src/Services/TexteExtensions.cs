namespace DalsaLix.Services;

/// <summary>Les textes de <see cref="Langues"/> appelés sur la chaîne elle-même :
/// <c>T.Cle.F(x)</c>, <c>statut.Affichage()</c>.</summary>
public static class TexteExtensions
{
    /// <summary>Le modèle composé avec ses valeurs, comme <see cref="Langues.F"/>.</summary>
    public static string F(this string modele, params object[] valeurs) => Langues.F(modele, valeurs);

    /// <summary>Le libellé codé dans la langue de l'interface, comme <see cref="Langues.Affichage"/>.</summary>
    public static string Affichage(this string? code) => Langues.Affichage(code);
}
