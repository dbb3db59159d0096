namespace DalsaLix.Models;

/// <summary>Un morceau de texte libre et sa mise en forme (voir <see cref="MiseEnForme"/>).</summary>
public sealed record MorceauTexte(string Texte, bool Gras, bool Italique, bool Souligne);
