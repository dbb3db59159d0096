/*
 * Keeps a payment schedule's percentage total current while its steps are edited. The constructor
 * subscribes to each step's PropertyChanged and to the collection's changes. Any of these events
 * calls Recalculer, which raises change notices for Total, TotalFaux and TexteTotal. Ajouter
 * appends a step that fills the gap to 100, and Supprimer removes the selected step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels
{
	/// <summary>Le modèle d'échéancier affiché dans la boîte d'édition (pourcentages + progression).
	/// Les échéances sont rattachées à des événements du chantier ; les dates ne s'affichent que sur demande.</summary>
	public partial class EcheancierEdition : ObservableObject
	{
		/// <summary>Les événements qui déclenchent une échéance.</summary>
		public static IReadOnlyList<ChoixEvenement> Evenements =>
			[ new ChoixEvenement(EvenementPaiement.Signature, T.Ech_Signature),
			  new ChoixEvenement(EvenementPaiement.DebutTravaux, T.Ech_DebutTravaux),
			  new ChoixEvenement(EvenementPaiement.FinTravaux, T.Ech_FinTravaux) ];

		/// <summary>Un événement d'échéancier : la valeur stockée et son libellé.</summary>
		public record ChoixEvenement(EvenementPaiement Valeur, string Nom);

		public ObservableCollection<EtapePaiement> Etapes { get; }
		/// <summary>
		/// Changing the selection re-evaluates whether SupprimerCommand can run.
		/// </summary>
		[ObservableProperty, NotifyCanExecuteChangedFor(nameof(SupprimerCommand))] private EtapePaiement? _choisie;
		public decimal Total => Etapes.Sum(e => e.Pourcentage);
		/// <summary>
		/// An empty schedule is never flagged; steps of 30 and 60 give a Total of 90, so TotalFaux
		/// is true.
		/// </summary>
		public bool TotalFaux => Etapes.Count > 0 && Total != 100;
		public string TexteTotal => Langues.F(T.Ech_Total, Total.ToString("0.##"));
		public bool AvecDates { get; }

		public EcheancierEdition(ObservableCollection<EtapePaiement> etapes, bool avecDates = false)
		{ Etapes = etapes; AvecDates = avecDates;
			// Steps present at construction are hooked here, since CollectionChanged only reports
			// later additions.
			foreach (var e in etapes) e.PropertyChanged += EtapeChangee;
			etapes.CollectionChanged += (_, a) =>
			{
				foreach (var e in a.NewItems?.OfType<EtapePaiement>() ?? Array.Empty<EtapePaiement>()) e.PropertyChanged += EtapeChangee;
				// Removed steps are unhooked so that later edits to them no longer refresh the
				// totals.
				foreach (var e in a.OldItems?.OfType<EtapePaiement>() ?? Array.Empty<EtapePaiement>()) e.PropertyChanged -= EtapeChangee;
				Recalculer();
			};
		}

		private void EtapeChangee(object? sender, System.ComponentModel.PropertyChangedEventArgs e) => Recalculer();
		private void Recalculer() { OnPropertyChanged(nameof(Total)); OnPropertyChanged(nameof(TotalFaux)); OnPropertyChanged(nameof(TexteTotal)); }

		[RelayCommand] private void Ajouter()
			=> Etapes.Add(new EtapePaiement { Pourcentage = Math.Max(0m, 100 - Total), Evenement = EvenementPaiement.FinTravaux });
		[RelayCommand(CanExecute = nameof(PeutSupprimer))] private void Supprimer() { if (Choisie is { } e) Etapes.Remove(e); }
		private bool PeutSupprimer => Choisie is not null;
	}
}
