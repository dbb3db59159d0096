using System.Globalization;
using System.Text.RegularExpressions;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// Lecture du fichier Norma 43 — le format des extraits bancaires
/// d'Espagne (AEB).
///
/// Format à largeur fixe : chaque ligne = 80 caractères, montants sans
/// séparateurs et au centime près.
///
/// Enregistrements :
///   11 compte
///   22 mouvement
///   23 complément de libellé
///   33 total du compte (contrôle)
///   24 portefeuille présenté en recouvrement
///   88 fin de fichier
///
/// Le 33 sert de contrôle : les mouvements sont additionnés et comparés
/// aux totaux imprimés par la banque.
///
/// L'identifiant d'un mouvement n'existe pas dans le fichier : clé
/// composite (compte, date, montant, libellé, référence), et s'il reste
/// des doublons — deux prélèvements identiques le même jour —, on
/// numérote les occurrences.
/// </summary>
public static partial class Norma43
{
	/// <summary>
	/// Lit un fichier. Lève <see cref="FormatException"/> si le fichier
	/// est incohérent ou illisible.
	/// </summary>
	public static List<Releve> Lire(IEnumerable<string> lignesFichier)
	{
		var comptes = new List<Releve>();
		string? compte = null;
		DateTime? debut = null, fin = null;
		var mouvements = new List<MouvementBancaire>();
		MouvementBancaire? courant = null;
		var occurrences = new Dictionary<string, int>();
		int ligne = 0;

		foreach (var brut in lignesFichier)
		{
			ligne++;
			if (brut.Trim() == "")
				continue;

			// Padding to 80 lets every fixed slice below run without range checks on short lines;
			// the trailing carriage return is dropped so a CRLF file reads like an LF file.
			var l = brut.TrimEnd('\r').PadRight(80);
			switch (l[0], l[1])
			{
				case ('1', '1'):  // en-tête du compte
					// Account shown as four, four and ten characters separated by spaces; this
					// string is also the first part of every movement key.
					compte = $"{l[2..6]} {l[6..10]} {l[10..20]}";
					// An unreadable date gives null rather than an error, so the statement period
					// may be missing.
					debut = Date(l[20..26]);
					fin = Date(l[26..32]);
					mouvements = new List<MouvementBancaire>();
					courant = null;
					break;

				case ('2', '2'):  // mouvement
					if (compte == null)
						throw Erreur(ligne, T.Ban_AvantEntete);
					courant = new MouvementBancaire
					{
						Compte = compte,
						Date = Date(l[10..16]),
						DateValeur = Date(l[16..22]),
						// Col 28 : 1 = débit, 2 = crédit.
						Montant = (l[27] == '1' ? -1m : 1m) * Montant(l[28..42], ligne),
						Reference = string.Join(" ", new[] { l[42..52], l[52..64], l[64..80] }
							.Select(s => s.Trim().TrimStart('0'))
							.Where(s => s != "")),
					};
					mouvements.Add(courant);
					break;

				case ('2', '3'):  // complément de libellé (codé 38x2)
					if (courant == null)
						throw Erreur(ligne, T.Ban_LibelleSans);
					// Each 23 record appends its two 38-character halves to the last 22 movement,
					// in file order.
					courant.Libelle = $"{courant.Libelle} {l[4..42].Trim()} {l[42..80].Trim()}".Trim();
					break;

				case ('3', '3'):  // total du compte — le contrôle
					if (compte == null)
						throw Erreur(ligne, T.Ban_TotauxSans);
					// Counts and totals must match exactly; debits are the negative movements,
					// credits the zero and positive ones, so a zero amount counts as a credit.
					var nbDebits = int.Parse(l[20..25]);
					var totalDebits = Montant(l[25..39], ligne);
					var nbCredits = int.Parse(l[39..44]);
					var totalCredits = Montant(l[44..58], ligne);
					if (nbDebits != mouvements.Count(m => m.Montant < 0)
						|| totalDebits != -mouvements.Where(m => m.Montant < 0).Sum(m => m.Montant)
						|| nbCredits != mouvements.Count(m => m.Montant >= 0)
						|| totalCredits != mouvements.Where(m => m.Montant >= 0).Sum(m => m.Montant))
						throw Erreur(ligne, Langues.F(T.Ban_TotauxFaux, compte));
					// Keys are built only once the totals check has passed; the occurrence
					// dictionary is shared across accounts but keys start with the account, so
					// numbering stays per account.
					Terminer(mouvements, occurrences);
					comptes.Add(new Releve(compte, debut, fin, (l[58] == '1' ? -1m : 1m) * Montant(l[59..73], ligne), mouvements));
					// Clearing the account makes a later 22 or 33 without a new 11 an error, and
					// lets the end check spot an account with no totals.
					compte = null;
					courant = null;
					break;

				case ('2', '4'):  // portefeuille présenté en recouvrement — on l'ignore
				case ('8', '8'):  // fin de fichier
					// These records are skipped without touching the current movement, so a 23
					// after a 24 still extends the previous 22.
					continue;

				default:
					throw Erreur(ligne, Langues.F(T.Ban_TypeInconnu, l[..2]));
			}
		}

		// An 11 with no closing 33 rejects the whole file, even if earlier accounts were complete.
		if (compte != null)
			throw new FormatException(Langues.F(T.Ban_SansTotaux, compte));
		if (comptes.Count == 0)
			throw new FormatException(T.Ban_AucunCompte);
		return comptes;
	}

	/// <summary>
	/// Libellé complet, clé, numérotation des doublons.
	/// </summary>
	internal static void Terminer(List<MouvementBancaire> mouvements, Dictionary<string, int> occurrences)
	{
		foreach (var m in mouvements)
		{
			// Un mouvement sans libellé prend la référence à la place.
			if (m.Libelle == "")
				m.Libelle = m.Reference;

			// The key uses the raw label, before the company name and double spaces are removed,
			// so the cleanup below does not change keys. Example: two identical debits of 12.50 on
			// the same day get keys ending in |1 and |2.
			var cle = $"{m.Compte}|{m.Date:yyyyMMdd}|{m.Montant.ToString(CultureInfo.InvariantCulture)}|{m.Libelle}|{m.Reference}";
			occurrences[cle] = occurrences.GetValueOrDefault(cle) + 1;
			// Le numéro d'occurrence distingue les doublons.
			m.Cle = $"{cle}|{occurrences[cle]}";
			// The company name is replaced by a space and the leftover runs of spaces are
			// collapsed.
			m.Libelle = ReEspaces().Replace(ReNous().Replace(m.Libelle, " "), " ").Trim();
			MouvementBancaire.FaireAchatCarte(m);
		}
	}

	/// <summary>
	/// La raison sociale de la société, retirée des libellés.
	/// </summary>
	[GeneratedRegex(@"telvavel\s+invest\s*,?\s*s\.?\s?l\.?", RegexOptions.IgnoreCase)]
	private static partial Regex ReNous();

	[GeneratedRegex(@"\s{2,}")]
	private static partial Regex ReEspaces();

	private static FormatException Erreur(int ligne, string message) =>
		new(Langues.F(T.Ban_Illisible, ligne, message));

	/// <summary>
	/// NumberStyles.None rejects signs and separators; the field is in cents, so 00000000012345
	/// gives 123.45.
	/// </summary>
	private static decimal Montant(string texte, int ligne) =>
		long.TryParse(texte, NumberStyles.None, CultureInfo.InvariantCulture, out var v)
			? v / 100m
			: throw Erreur(ligne, Langues.F(T.Ban_MontantInvalide, texte));

	private static DateTime? Date(string texte) =>
		DateTime.TryParseExact(texte, "yyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
			? d
			: null;

	/// <param name="SoldeFinal">Solde imprimé par la banque.</param>
	public record Releve(string Compte, DateTime? Debut, DateTime? Fin, decimal SoldeFinal, List<MouvementBancaire> Mouvements);
}
