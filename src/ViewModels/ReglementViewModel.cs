namespace DalsaLix.ViewModels;

/// <summary>
/// Vue de saisie d'un règlement vers un tiers, liée à un document cible
/// et à un RIB du tiers. L'enregistrement dépend du type du document :
/// une facture passe par le moteur d'affectation, une commande mémorise
/// le règlement pour la mise à jour de son encaissement.
/// </summary>
public sealed partial class ReglementViewModel : ObservableObject
{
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
		=> NomTiers != "" && !DemandeCommercialeInfos.EstDemande(NomTiers);

	public IRelayCommand NouveauTiersCommand => CommandeSync(() =>
	{
		EnCours = true;

		try
		{
			// The guard repeats NouveauTiersPossible here because the command can run even when
			// the button state is out of date.
			if (!NouveauTiersPossible)
				throw new Exception("Nom de tiers invalide.");

			(long id, string _) = db.Repository.CreeTiers(NomTiers, false);

			// The payee cache must be reloaded before MajListes so that the new id can be found in
			// the lists.
			db.LoadTiers();

			MajListes(id);

			// Switch back to choosing mode so that the newly created payee appears as the current
			// selection.
			ChoixTiers = true;

			AjouteEtat(direction.NAMEROW);
		}
		catch (Exception ex)
		{
			reponse.execute(ex);
		}
		finally
		{
			// Cleared in finally so the form is unlocked even when creation fails.
			EnCours = false;
		}
	});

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

	private Document? _facture;

	/// <summary>
	/// Facture sélectionnée dans le tableau (<c>null</c> si aucune).
	/// </summary>
	public Document? Facture
	{
		get => _facture;
		set
		{
			// The row and cell refreshes only fire for payroll selections; other document types
			// need no cell refresh.
			if (SetProperty(ref _facture, value) && EstSalaire)
			{
				AjouteEtat(direction.NAMEROW);
				AjouteEtat(direction.NAMECELL);
			}
		}
	}

	/// <summary>
	/// <c>true</c> : la sélection porte sur une commande, le règlement est
	/// mémorisé sur la commande.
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
		get;
		set => SetProperty(ref field, value);
	}

	public IRelayCommand CalculDuTotalCommand => CommandeSync(() =>
	{
		// This assumes a payslip is selected and throws otherwise. The result is rounded to 2
		// decimals: for example, a rate of 10 on a gross of 2 345.67 gives 234.57.
		montant = Fonctions.Round(taux * Bulletin!.Brut_R / 100, 2);

		AjouteEtat(direction.NAMECELL);
	});

	/// <summary>
	/// Bulletins du tiers sélectionné, mois le plus récent d'abord.
	/// </summary>
	public List<BulletinSalaire> Bulletins { get; private set; } = [];

	/// <summary>
	/// Bulletin sélectionné dans le tableau (<c>null</c> si aucune ligne).
	/// </summary>
	public BulletinSalaire? Bulletin
	{
		get;
		set => SetProperty(ref field, value);
	}

	public Reglement? Reglement { get; private set; }

	private CommunityToolkit.Mvvm.Input.IAsyncRelayCommand<string?>? _ajouterPdfCommand;

	/// <summary>
	/// Saisie des paramètres d'un PDF, puis ajout au règlement en cours.
	/// </summary>
	public CommunityToolkit.Mvvm.Input.IAsyncRelayCommand<string?> AjouterPdfCommand => _ajouterPdfCommand ??=
		new AsyncRelayCommand<string?>(async _ =>
		{
			PdfJointSaisieViewModel saisie = new();

			// A cancelled dialog adds nothing; once confirmed, the path and the target are read as
			// non-null.
			if (!await reponse.confirmeAsync("PdfSaisie", saisie))
				return;

			View?.Ajoute_Pdf(Agate.Raison, Agate.Liaison.Id, saisie.Path!,
				saisie.Brulage, saisie.SousType, saisie.Agate!);
		});

	private CommunityToolkit.Mvvm.Input.IRelayCommand? _ouvrirPdfCommand;

	/// <summary>
	/// Ouvre la pièce sélectionnée dans le lecteur natif.
	/// </summary>
	public CommunityToolkit.Mvvm.Input.IRelayCommand OuvrirPdfCommand => _ouvrirPdfCommand ??=
		CommandeSync(() => PieceSelectionnee?.Ouvre());

	private CommunityToolkit.Mvvm.Input.IAsyncRelayCommand? _enregistrerPdfCommand;

	/// <summary>
	/// Extrait la pièce sélectionnée vers un PDF choisi par l'utilisateur.
	/// </summary>
	public CommunityToolkit.Mvvm.Input.IAsyncRelayCommand EnregistrerPdfCommand => _enregistrerPdfCommand ??=
		new AsyncRelayCommand(async () =>
		{
			if (PieceSelectionnee is not { } piece)
				return;

			IStorageFile? file = await pageSystem.Enregistrer_pdf_DialogueAsync(piece.NomFichierSuggere);
			// A cancelled save dialog returns null and does nothing.
			if (file is null) return;

			// Failure is reported through Erreur rather than by throwing.
			if (!piece.Extrait(file.Path.LocalPath))
				Erreur = "Extraction du PDF impossible (entrée absente ou corrompue).";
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
			if (!await Demande(TypeQuestion.OuiNon,
				"Retirer cette pièce ?",
				"La pièce jointe et l'entrée PDF seront supprimées."))
				return;

			View?.Retire_pdf(piece);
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
		set
		{
			// The form and row states are refreshed, and execution is re-evaluated, only when the
			// busy flag actually changes.
			if (SetProperty(ref _encours, value))
			{
				AjouteEtat(direction.NAMEFORM);
				AjouteEtat(direction.NAMEROW);

				direction.MajExcution();
			}
		}
	}

	private string _etat;

	public string Etat
	{
		get => _etat;
		set
		{
			if (SetProperty(ref _etat, value))
				AjouteEtat(Fonctions.AItem(value, direction.NacSelect));

			// Runs on every assignment, even when the value is unchanged, so execution is always
			// re-evaluated.
			direction.MajExcution();
		}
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
}
