namespace DalsaLix.ViewModels;

/// <summary>
/// Relevés importés : types proposés, liste des relevés,
/// résumé et relevé sélectionné.
/// </summary>
public sealed partial class RelevesImportesViewModel : ObservableObject
{
	/// <summary>Types de relevé disponibles pour l'import.</summary>
	public string[] Types { get; } = ["Principal", "Épargne medicale", "CCP"];

	/// <summary>
	/// Must be one of the entries in Types, so the selector opens on a valid value.
	/// </summary>
	private string _type = "Principal";

	/// <summary>
	/// Type de relevé à venir.
	/// </summary>
	public string Type
	{
		get => _type;
		set => SetProperty(ref _type, value);
	}

	/// <summary>
	/// For example, one statement of type Principal with three movements gives a single line ending
	/// in "(3 mouvement(s))" and a newline.
	/// </summary>
	private string _resume = "";

	/// <summary>
	/// Résumé ligne à ligne des relevés de la liste.
	/// </summary>
	public string Resume
	{
		get => _resume;
		set => SetProperty(ref _resume, value);
	}

	private List<ReleveImporte> _releves = [];

	/// <summary>
	/// Relevés affichés côté rapprochement ; changer la liste recalcule
	/// le résumé.
	/// </summary>
	public List<ReleveImporte> Releves
	{
		get => _releves;
		set
		{
			// The summary is rebuilt only when the whole list is replaced; adding movements to an
			// existing statement leaves Resume stale.
			if (SetProperty(ref _releves, value))
				Resume = string.Concat(value.Select(r =>
					$"{r.Type} — {r.Compte} ({r.Trouvees.Count} mouvement(s))\n"));
		}
	}

	private ReleveImporte? _selection;

	/// <summary>
	/// Relevé sélectionné dans la liste.
	/// </summary>
	public ReleveImporte? Selection
	{
		get => _selection;
		set => SetProperty(ref _selection, value);
	}
}
