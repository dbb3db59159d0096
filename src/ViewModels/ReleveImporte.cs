namespace DalsaLix.ViewModels;

/// <summary>
/// Relevé importé et ses mouvements rapprochés.
/// </summary>
public sealed class ReleveImporte
{
	/// <summary>
	/// Empty rather than null, so the summary line in RelevesImportesViewModel always has text to
	/// show.
	/// </summary>
	public string Type { get; set; }       = "";
	public string Compte { get; set; }     = "";
	/// <summary>
	/// Nullable, so an import may carry no source file name.
	/// </summary>
	public string? Fichier { get; set; }

	/// <summary>
	/// Mouvements de cet import ayant trouvé une cible.
	/// </summary>
	public List<MouvementBancaire> Trouvees { get; set; } = [];
}
