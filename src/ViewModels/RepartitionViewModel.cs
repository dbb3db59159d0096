namespace DalsaLix.ViewModels;

/// <summary>
/// Vue d'un vecteur répartition×client à valider.
/// </summary>
public sealed partial class RepartitionViewModel : ObservableObject
{
	/// <summary>
	/// Résumé du bilan : taille du recouvrement et rejets éventuels.
	/// </summary>
	public string Bilan
		=> $"{Vecteur.EcrituresRecouvrement.Count} écriture(s) · " +
		   $"{Vecteur.RejetsRepartition.Count} répartition / " +
		   $"{Vecteur.RejetsOperations.Count} opération rejetée(s)";

	/// <summary>
	/// Set by a failed validation check or a failed save; a null value means no refusal is pending.
	/// </summary>
	private string? _erreur;

	/// <summary>
	/// Motif d'un refus de validation (contrôle ou erreur d'enregistrement).
	/// </summary>
	public string? Erreur
	{
		// Validation reads PeutValider instead, so clearing this value doesn't decide whether the
		// vector can be recorded.
		get => _erreur;
		set => SetProperty(ref _erreur, value);
	}

	/// <summary>
	/// <c>true</c> si le vecteur peut être validé : aucun rejet de répartition
	/// et au moins une écriture transformable.
	/// </summary>
	public bool PeutValider => Vecteur.EcrituresRecouvrement.Count > 0
							   && Vecteur.RejetsRepartition.Count == 0;
}
