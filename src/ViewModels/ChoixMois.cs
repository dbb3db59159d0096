using System;

namespace DalsaLix.ViewModels
{
	/// <summary>Un mois proposé, avec sa borne de début pour le filtre (nulle pour « tous »).</summary>
	public record ChoixMois(string Nom, DateTime? Debut)
	{
		/// <summary>
		/// Lets a combo box display the name without a template.
		/// </summary>
		public override string ToString() => Nom;
	}
}
