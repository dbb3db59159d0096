using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels;

// État des factures fournisseurs reçues.
// Deux usages : - la liste du menu Factures fournisseurs (état par défaut « Toutes ») ;
//               - la fiche d'onglet Catégorie > Factures fournisseurs, avec son état initial (Non reçues, En retard…),
//                 partageant le même modèle (menus, liste et totaux par état).
public partial class FacturesFournisseursViewModel : ViewModelBase
{
	public const string Toutes = "Toutes";                  // la vue sans filtre, le menu Factures fournisseurs
	public const string ErreursLecture = "Erreurs de lecture";   // le menu : factures que le logiciel n'a pas su lire
	public const string EcartsArrondi = "Écarts d'arrondi"; // le menu : lus sur un montant au centime près
	private const string NonRapprochees = "Non rapprochées"; // état du menu ; absent de la liste commune (qui ne range que les états écrits en base)

	private string etatInitial;  // "Toutes" en mode liste, l'état de la fiche sinon
	private Document gardee;     // la dernière facture choisie, reprise au rafraîchissement
	private bool rafraichissement;  // le tableau rafraîchit la sélection, pas l'inverse

	public FacturesFournisseursViewModel(string etat = Toutes)
	{
		etatInitial = etat;
		// The order of Etats is the order of the menu: the unfiltered view, the two reconciliation
		// groups, then the reading checks.
		Etats = [Toutes, NonRapprochees, .. Donnees.EtatsRapprochement, ErreursLecture, EcartsArrondi];
		this.etat = etatInitial;
		recherche = "";
		factures  = [];
		resume    = "";
	}

	// Menu déroulant placé au-dessus du tableau (le modèle est commun avec l'onglet de catégorie,
	// qui n'a pas ce menu : sa vue ne le montre pas)
	public string[] Etats { get; }
	/// <summary>
	/// The state menu is offered only in list mode. The category tab keeps its fixed state.
	/// </summary>
	public override IEnumerable<string> Filtres => etatInitial == Toutes ? ["Etat"] : [];

	[ObservableProperty] private string etat;                                          // laisser en haut
	[ObservableProperty] private string recherche;                                     // laisser en haut
	public IReadOnlyList<ChoixEtatFactures> Listes => field ??= [.. Etats.Select(e => new ChoixEtatFactures(e, Langues.Affichage(e)))];
	[ObservableProperty] private List<Models.Document> factures;                       // laisser en haut
	[ObservableProperty, NotifyCanExecuteChangedFor(nameof(VerifieOkCommand)), NotifyCanExecuteChangedFor(nameof(PayePersoCommand)), NotifyPropertyChangedFor(nameof(PeutPayerPerso))]
	private Models.Document selection;                                                 // laisser en haut
	[ObservableProperty, NotifyPropertyChangedFor(nameof(EstVoletOuvert)), NotifyPropertyChangedFor(nameof(Titre))]
	private Models.Document factureFiltre;                                             // laisser en haut (la fiche : document du côté fournisseur)
	public bool EstVoletOuvert => FactureFiltre != null;
	protected override ViewModelBase FicheIntegree => Fiche;
	public override bool AvecFicheIntegree => true;
	[ObservableProperty] private DocumentViewModel fiche;                              // laisser en haut

	[RelayCommand]
	private async Task FermerVolet()
	{
		if (!await FicheQuittable()) return;
		SansQuestionDeLigne(() => FactureFiltre = null);
	}

	[RelayCommand]
	private async Task FicheComplete()
	{
		var f = FactureFiltre;
		if (f != null && await FicheQuittable()) Fenetres.Ouvrir(f, Portee);
	}

	// La vue du document est partagée : changer de document, c'est d'abord enregistrer ou abandonner.
	private async Task<bool> FicheQuittable()
	{
		var f = Fiche;
		if (f == null) return true;
		f.VerifierModifie();
		return !f.Modifie || await f.PeutFermer();
	}

	public bool ModeErreurs => Etat == ErreursLecture;
	/// <summary>
	/// The check is offered only when ImportPdf.Erreurs reports something. The line-detail message
	/// is passed only for a non-zero TTC total.
	/// </summary>
	bool PeutVerifier => PeutEcrire && Selection is { } s && ImportPdf.Erreurs(s.Notes, s.TotalTTC != 0 ? "détail des lignes non lu" : null) != "";
	[RelayCommand(CanExecute = nameof(PeutVerifier))]
	private void VerifieOk()
	{
		var f = Selection;
		if (f == null) return;
		var avant = f.Notes;
		// Removes every earlier "⚠ Lecture du PDF « " warning line and adds a dated check line.
		// The Trim removes empty edges when Notes held only warnings.
		f.Notes = string.Join('\n', f.Notes.Split('\n').Where(l => !l.StartsWith("⚠ Lecture du PDF « "))
			.Append($"✓ Lecture du PDF vérifiée le {DateTime.Today:dd/MM/yyyy}")).Trim('\n');
		// If saving fails or is cancelled, the notes go back to their text from before the change,
		// so memory and the base stay alike.
		if (Donnees.EnregistrerOuAnnuler(f)) Rafraichir(); else f.Notes = avant;
	}

	// Une facture promise payée hors banque (espèces, de la main à la main…) : elle sort du reste dû.
	public bool PeutPayerPerso => PeutPayerPersoFacture(Selection);

	[RelayCommand(CanExecute = nameof(PeutPayerPerso))]
	private async Task PayePerso()
	{
		if (Selection is { } f && await PayerPerso(f)) Rafraichir();
	}

	public static bool PeutPayerPersoFacture(Document f) =>
		PeutEcrire && f is { Type: TypeDocument.Facture, Regle: > 0, Reste: > 0 };

	public static async Task<bool> PayerPerso(Document f)
	{
		var reste = f.Reste;
		if (!await Fenetres.Confirmer(Langues.F(T.FF_PayePersoConfirmer, Impression.Euro(reste), f.Numero, f.NomTiers), T.FF_PayePerso)) return false;
		return Donnees.EnregistrerOuAnnuler(ImportPdf.ReglementHorsBanque(f, "Payé perso", reste));
	}

	[ObservableProperty] private string resume;                                        // laisser en haut

	// Nouvelle analyse du PDF de chaque facture ; les factures changées sont enregistrées.
	public async Task AnalyserPdfs(IReadOnlyList<Document> factures)
	{
		// Le dernier PDF joint à la facture
		var avecPdf = factures.Select(f => (f, dernier: f.PiecesJointes.OrderBy(p => p.DateAjout).LastOrDefault())).Where(x => x.dernier != null).ToList();
		if (avecPdf.Count == 0) return;
		var avancement = new ProgressionViewModel { Titre = T.FF_AnalyseEnCours, Total = avecPdf.Count };
		var fenetre = Fenetres.Progresser(avancement);
		int modifiees = 0, inchangees = 0;
		var erreurs = new List<string>();
		try
		{
			foreach (var (f, dernier) in avecPdf)
			{
				avancement.Texte = f.NomTiers + " " + f.Numero;
				var fiche = new DocumentViewModel(f) { EnSerie = true };
				// The snapshot is taken before the analysis so VerifierModifie can tell whether
				// the analysis changed anything.
				fiche.Photographier();
				if (!await fiche.Analyser(dernier.Nom, true)) erreurs.Add(f.Numero);
				else
				{
					fiche.VerifierModifie();
					if (!fiche.Modifie) inchangees++;
					else if (await fiche.EnregistrerSansQuestion()) modifiees++;
					else
					{
						// A failed save leaves the in-memory invoice as it was, and it is counted
						// among the errors.
						fiche.AbandonnerModifications();   // tiers et totaux restent tels qu'ils sont
						erreurs.Add(f.Numero);
					}
				}
				avancement.Fait++;
			}
		}
		finally { fenetre.Terminer(); }
		// Other views are signalled only once, after the whole run.
		Donnees.Signaler();
		await Fenetres.Informer(Langues.F(T.FF_AnalyseBilan, avecPdf.Count, modifiees, inchangees) +
			(erreurs.Count == 0 ? "" : Langues.F(T.FF_AnalyseErreurs, string.Join(", ", erreurs))));
	}

	protected override object ASupprimer => Selection;

	// Les pièces jointes de la catégorie sont les PDF des factures affichées dans l'onglet
	public override Func<object, bool> Portee => o => o is Document f && Factures.Contains(f);

	public override string Titre => Langues.F(T.Tit_FacturesFournisseurs, Etat == Toutes ? "" : " — " + Langues.Affichage(Etat).ToLowerInvariant(), Donnees.Societe.Nom) +
		(FactureFiltre is { } f ? " — " + f.NomTiers + " " + f.Numero : "");

	// Les cases d'un état : l'état de chaque facture vient de la base. Les états
	// locaux (ErreursLecture, EcartsArrondi, NonRapprochees) passent par les
	// propriétés de la facture elles-mêmes.
	public static bool DansEtat(Document d, string etat) => etat switch
	{
		Toutes          => true,
		NonRapprochees  => d.EtatRapprochement != Donnees.EtatsRapprochement[^1],
		ErreursLecture  => d.ErreursLecture != "",
		EcartsArrondi   => d.EcartArrondi,
		_               => d.EtatRapprochement == etat
	};

	public override void Rafraichir()
	{
		// While the list is rebuilt, Selection is reassigned from the new list. The flag stops
		// OnSelectionChanged from turning that into FactureFiltre, which would reopen or swap the
		// side panel on every refresh.
		rafraichissement = true;   // le tableau suit la sélection (RafraichirListe), pas l'inverse
		try { RafraichirListe(); }
		finally { rafraichissement = false; }
		var sources = Donnees.Documents.Where(d => d != null && d.Type == TypeDocument.Facture && d.Sens == Sens.Fournisseur).ToList();
		// Counts run over all supplier invoices, not the searched list, so each menu entry shows
		// its full size.
		foreach (var choix in Listes) choix.Nombre = sources.Count(d => DansEtat(d, choix.Valeur));
		// Closes the panel when its invoice has left the current filter or search, so the panel
		// never shows a row the table lacks.
		if (FactureFiltre != null && Factures.FirstOrDefault(d => d.Id == FactureFiltre.Id) == null)
			FactureFiltre = null;
		// Runs after the list is rebuilt, so the embedded document view picks up data that the
		// list refresh may have just reloaded.
		Fiche?.Rafraichir();
		OnPropertyChanged(nameof(Fiche));
		base.Rafraichir();
	}

	private void RafraichirListe()
	{
		// gardee keeps the last chosen invoice when Selection went null, for example after a
		// filter hid it. It comes back by Id, because the rebuilt list holds fresh objects rather
		// than the old ones.
		var choisie = Selection ?? gardee;
		Factures = [.. Donnees.Documents.Where(d => d != null && d.Type == TypeDocument.Facture && d.Sens == Sens.Fournisseur && DansEtat(d, Etat)
			&& ListesViewModel.Correspond(Recherche, d.Numero, d.NumerosGestorTexte, d.NomTiers, d.Objet, d.EtatPaiement, Langues.Affichage(d.EtatRapprochement), ListesViewModel.NomsPdf(d)))
			.OrderBy(d => d.NomTiers).ThenByDescending(d => d.Date)];
		// Matched by Id, not by reference. If the invoice is no longer in the filtered list, the
		// selection becomes null.
		Selection = choisie == null ? null : Factures.FirstOrDefault(d => d.Id == choisie.Id);
		Resume = Langues.F(T.Res_Factures, Factures.Count, Impression.Euro(Factures.Sum(f => f.TotalTTC)), Impression.Euro(Factures.Sum(f => f.Reste)));
	}
	protected override string HtmlImpression() =>
		$"<h1>{Langues.F(T.Res_FacturesImprime, Impression.E(Langues.Affichage(Etat)))}</h1><p class=discret>{Impression.Date(DateTime.Today)} — {Impression.E(Resume)}</p>" +
		Impression.Tableau([T.Commun_Fournisseur, T.Commun_Numero, T.Commun_Date, T.Commun_Paiement, T.Doc_Rapprochement, T.Commun_TotalHT, T.Commun_TotalTTC, T.Commun_ResteDu, T.Doc_ErreurLecture],
			Factures.Select(f => new[] { Impression.E(f.NomTiers), Impression.E(f.Numero), Impression.Date(f.Date), Impression.E(f.EtatPaiement), Impression.E(Langues.Affichage(f.EtatRapprochement)), Impression.Euro(f.TotalHT), Impression.Euro(f.TotalTTC), Impression.Euro(f.Reste), Impression.E(f.ErreursLecture) }));
	partial void OnEtatChanged(string value) { OnPropertyChanged(nameof(ModeErreurs)); Rafraichir(); }
	partial void OnRechercheChanged(string value) => Rafraichir();
	/// <summary>
	/// A null selection is ignored so that clearing the table never closes the panel. Only a user's
	/// choice, outside a refresh, opens it.
	/// </summary>
	partial void OnSelectionChanged(Document value) { if (value == null) return; gardee = value; if (!rafraichissement) FactureFiltre = value; }
	partial void OnFactureFiltreChanged(Document oldValue, Document newValue)
	{
		// Quitter la fiche ouverte d'abord ; sinon la facture précédente est remise.
		if (!QuitterFicheIntegree(oldValue, newValue, f => { FactureFiltre = f; Selection = f; })) return;
		Fiche = Integrer(Fiche, newValue, () => new DocumentViewModel(newValue!));
		Fiche?.Rafraichir();
		// Closing the panel also forgets the kept invoice, otherwise the next refresh would select
		// it again.
		if (newValue == null) { gardee = null; Selection = null; }
	}
}
