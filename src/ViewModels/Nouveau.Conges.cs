/*
 * Wraps an absence type so lists show its name from Conges.Nom.
 */
namespace DalsaLix.ViewModels;
using DalsaLix.Models;
using DalsaLix.Services;

public record ChoixTypeAbsence(TypeAbsence Valeur)
{
	public override string ToString() => Conges.Nom(Valeur);
}
