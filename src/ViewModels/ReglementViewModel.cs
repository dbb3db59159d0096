namespace DalsaLix.ViewModels;

/// <summary>
/// Vue de saisie d'un règlement vers un tiers, liée à un document cible
/// et à un RIB du tiers. L'enregistrement dépend du type du document :
/// une facture passe par le moteur d'affectation, une commande mémorise
/// le règlement pour la mise à jour de son encaissement.
/// </summary>
public sealed partial class ReglementViewModel : ViewModelBase, IAccepteLesPdf
{
	public ReglementViewModel(Reglement reglement)
	{
		Reglement = reglement;
		_estSalaire = reglement.EstSalaire;
		MajListes();
	}

	public override object Element => Reglement;

	protected override object NouvelleFiche() => EstSalaire
		? Donnees.NouveauReglementSalaire(Reglement.SalarieId ?? 0)
		: Donnees.NouveauReglement(Reglement.Sens, Reglement.TiersId);

	public override string Titre => Reglement.Description;

	private string _nomTiers = "";

	public string NomTiers
	{
		get => _nomTiers;
		set => SetProperty(ref _nomTiers, value);
	}

	private bool _choixTiers = true;

	/// <summary>
	/// <c>true</c> : choisir un tiers existant ; <c>false</c> : en créer
	/// un (saisie d'un nom libre).
	/// </summary>
	public bool ChoixTiers
	{
		get => _choixTiers;
		set => SetProperty(ref _choixTiers, value);
	}

	/// <summary>
	/// <c>true</c> si le nom saisi permet de créer un nouveau tiers.
	/// </summary>
	public bool NouveauTiersPossible
		=> NomTiers != "";

	/// <summary>Le payé d'un salaire est le salarié : le tiers ne se choisit ni ne se crée.</summary>
	public bool TiersModifiable => PeutEcrire && !EstSalaire;

	/// <summary>Le libellé du tiers : client ou fournisseur selon le sens, le salarié pour un salaire.</summary>
	public string LibelleTiers => EstSalaire ? T.Rapp_Salarie
		: Reglement.Sens == Sens.Client ? T.Commun_Client : T.Commun_Fournisseur;

	/// <summary>Les tiers du sens du règlement.</summary>
	public List<Tiers> TiersListe { get; private set; } = [];

	public Tiers? TiersChoisi
	{
		get => Donnees.Tiers(Reglement.TiersId);
		set
		{
			if (value?.Id == Reglement.TiersId) return;
			Reglement.TiersId = value?.Id ?? 0;
			MajListes();
			Donnees.Signaler();
		}
	}

	/// <summary>Un tiers créé ici (fenêtre de modification) finit dans la liste et le choix.</summary>
	public IRelayCommand NouveauTiersCommand => new RelayCommand(() =>
		Fenetres.Creer(Donnees.NouveauTiers(Reglement.Sens == Sens.Fournisseur), (Tiers t) =>
		{
			TiersChoisi = t;
			// Switch back to choosing mode so that the newly created payee appears as the current
			// selection.
			ChoixTiers = true;
		}));

	private bool _estSalaire;

	/// <summary>
	/// <c>true</c> quand la sélection porte sur un document du module
	/// Salaires.
	/// </summary>
	public bool EstSalaire
	{
		get => _estSalaire;
		private set => SetProperty(ref _estSalaire, value);
	}

	/// <summary>
	/// Factures du tiers sélectionné.
	/// </summary>
	public List<Document> Factures { get; private set; } = [];

	/// <summary>
	/// Facture sélectionnée dans le tableau (<c>null</c> si aucune).
	/// </summary>
	public Document? Facture
	{
		get => Reglement.Facture;
		set { if (value?.Id != Reglement.FactureId) { Reglement.FactureId = value?.Id; Lier(); } }
	}

	/// <summary>
	/// <c>true</c> : le règlement peut porter sur une commande (acompte d'un
	/// fournisseur), il est alors mémorisé sur la commande.
	/// </summary>
	public bool CommandePossible
	{
		get;
		private set => SetProperty(ref field, value);
	}

	/// <summary>
	/// Commandes du tiers sélectionné.
	/// </summary>
	public List<Commande> Commandes { get; private set; } = [];

	/// <summary>
	/// Commande sélectionnée dans le tableau (<c>null</c> si aucune).
	/// </summary>
	public Commande? Commande
	{
		get => Reglement.Commande;
		set { if (value?.Id != Reglement.CommandeId) { Reglement.CommandeId = value?.Id; Lier(); } }
	}

	/// <summary>
	/// Bulletins du tiers sélectionné, mois le plus récent d'abord.
	/// </summary>
	public List<BulletinSalaire> Bulletins { get; private set; } = [];

	/// <summary>
	/// Bulletin sélectionné dans le tableau (<c>null</c> si aucune ligne).
	/// </summary>
	public BulletinSalaire? Bulletin
	{
		get => Reglement.Bulletin;
		set { if (value?.Id != Reglement.BulletinId) { Reglement.BulletinId = value?.Id; Lier(); } }
	}

	public Reglement Reglement { get; }

	/// <summary>Un champ du règlement a changé : le titre le décrit, la fiche est à enregistrer.</summary>
	private void Lier([System.Runtime.CompilerServices.CallerMemberName] string? nom = null)
	{
		OnPropertyChanged(nom);
		OnPropertyChanged(nameof(Titre));
		Donnees.Signaler();
	}

	/// <summary>Les listes du payé : ses factures et commandes, ou les bulletins du salarié.</summary>
	private void MajListes()
	{
		var r = Reglement;
		NomTiers = r.NomTiers;
		TiersListe = Donnees.TiersDuSens(r.Sens);
		Factures = EstSalaire ? [] : [.. Donnees.Documents
			.Where(d => d.Type == TypeDocument.Facture && d.Sens == r.Sens && d.TiersId == r.TiersId && r.TiersId != 0)
			.OrderByDescending(d => d.Date)];
		// Only a supplier payment can be a deposit on an order.
		CommandePossible = !EstSalaire && r.Sens == Sens.Fournisseur;
		Commandes = CommandePossible && r.TiersId != 0
			? [.. Donnees.Commandes.Where(c => c.TiersId == r.TiersId).OrderByDescending(c => c.Date)]
			: [];
		Bulletins = EstSalaire
			? [.. Donnees.Bulletins.Where(b => b.SalarieId == r.SalarieId).OrderByDescending(b => b.Periode)]
			: [];
		foreach (var p in new[] { nameof(TiersListe), nameof(TiersChoisi), nameof(Factures), nameof(Facture),
		                          nameof(Commandes), nameof(Commande), nameof(Bulletins), nameof(Bulletin), nameof(Titre) })
			OnPropertyChanged(p);
	}

	public DateTime? Date
	{
		get => Reglement.Date;
		set { Reglement.Date = value; Lier(); }
	}

	public decimal Montant
	{
		get => Reglement.Montant;
		set { Reglement.Montant = value; Lier(); }
	}

	/// <summary>Payé (fournisseur, salaire) ou reçu (client).</summary>
	public string LibelleMontant => Reglement.Sens == Sens.Client ? T.RVM_MontantRecuCourt : T.RVM_MontantPayeCourt;

	/// <summary>Les modes de règlement proposés.</summary>
	public string[] ModesPaiement => Reglement.Modes;

	/// <summary>La ligne du relevé pointée, le cas échéant.</summary>
	public MouvementBancaire? MouvementRapproche => Fenetres.ReleveDe(Reglement);

	public string LibelleMouvement => MouvementRapproche is { } m
		? $"{Impression.Date(m.Date)} · {m.Libelle} · {Impression.Euro(m.Montant)}"
		: "";

	[RelayCommand]
	private void VoirReleve() { if (MouvementRapproche is { } m) Fenetres.VoirSurReleve(m); }

	private CommunityToolkit.Mvvm.Input.IAsyncRelayCommand<string?>? _ajouterPdfCommand;

	/// <summary>
	/// Saisie des paramètres d'un PDF, puis ajout au règlement en cours.
	/// </summary>
	public CommunityToolkit.Mvvm.Input.IAsyncRelayCommand<string?> AjouterPdfCommand => _ajouterPdfCommand ??=
		new AsyncRelayCommand<string?>(async depose =>
		{
			// A dropped file skips the file picker; a cancelled picker adds nothing.
			var chemin = depose ?? await Fenetres.ChoisirPdf();
			if (chemin is null)
				return;

			PieceSelectionnee = Donnees.AttacherPdf(Reglement, chemin);
		});


	private CommunityToolkit.Mvvm.Input.IRelayCommand? _ouvrirPdfCommand;

	/// <summary>
	/// Ouvre la pièce sélectionnée dans le lecteur natif.
	/// </summary>
	public CommunityToolkit.Mvvm.Input.IRelayCommand OuvrirPdfCommand => _ouvrirPdfCommand ??=
		new RelayCommand(() => { if (PieceSelectionnee?.Nom is { } nom) Fenetres.OuvrirPiece(nom); });

	private CommunityToolkit.Mvvm.Input.IAsyncRelayCommand? _enregistrerPdfCommand;

	/// <summary>
	/// Extrait la pièce sélectionnée vers un PDF choisi par l'utilisateur.
	/// </summary>
	public CommunityToolkit.Mvvm.Input.IAsyncRelayCommand EnregistrerPdfCommand => _enregistrerPdfCommand ??=
		new AsyncRelayCommand(async () =>
		{
			if (PieceSelectionnee is not { } piece)
				return;

			await Fenetres.EnregistrerPdf(piece.Nom);
		});

	private CommunityToolkit.Mvvm.Input.IAsyncRelayCommand? _retirerPdfCommand;

	/// <summary>
	/// Confirme puis retire la pièce sélectionnée.
	/// </summary>
	public CommunityToolkit.Mvvm.Input.IAsyncRelayCommand RetirerPdfCommand => _retirerPdfCommand ??=
		new AsyncRelayCommand(async () =>
		{
			if (PieceSelectionnee is not { } piece)
				return;

			// Nothing is removed unless the user answers yes.
			if (!await Fenetres.Confirmer(Langues.F(T.DocVM_RetirerPdf, piece.Designation), T.Commun_Retirer))
				return;

			Donnees.RetirerPdf(Reglement, Reglement.PiecesJointes, piece);
		});

	/// <summary>
	/// <c>true</c> quand une pièce jointe est sélectionnée.
	/// </summary>
	public bool PdfPossible => PieceSelectionnee is not null;

	/// <summary>
	/// Relevés importés proposés au rapprochement.
	/// </summary>
	public RelevesImportesViewModel Releves { get; } = new();

	private bool _encours;

	public bool EnCours
	{
		get => _encours;
		set => SetProperty(ref _encours, value);
	}

	private string _etat = "";

	public string Etat
	{
		get => _etat;
		set => SetProperty(ref _etat, value);
	}

	public DateTimeOffset? Datp { get; set; } = DateTimeOffset.Now;

	private PdfJoint? _pieceSelectionnee;

	/// <summary>
	/// Pièce jointe sélectionnée dans le volet (<c>null</c> si aucune).
	/// </summary>
	public PdfJoint? PieceSelectionnee
	{
		get => _pieceSelectionnee;
		set
		{
			// PdfPossible is computed, so it is raised by hand to refresh the PDF buttons.
			if (SetProperty(ref _pieceSelectionnee, value))
				OnPropertyChanged(nameof(PdfPossible));
		}
	}

	/// <summary>Le reçu du règlement : payé ou reçu, le payé et ce qui est réglé.</summary>
	protected override string HtmlImpression() =>
		$"<h1>{(EstSalaire ? T.RVM_PaiementSalaire : Reglement.Sens == Sens.Client ? T.RVM_RecuReglement : T.RVM_PaiementFournisseur)}</h1>" +
		$"<p class=discret>{Impression.Date(Reglement.Date)} — {Impression.E(Langues.Affichage(Reglement.Mode))} {Impression.E(Reglement.Reference)}</p>\n" +
		$"<p>{Impression.E(LibelleTiers)} : {Impression.E(NomTiers)}<br>{Impression.E(Reglement.Regle)}</p>\n" +
		$"<p><b>{LibelleMontant} {Impression.Euro(Reglement.Montant)}</b></p>";
}
