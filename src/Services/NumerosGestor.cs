using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// Numérotation gestion des pièces.
///
/// Format SAAMMNNN :
///   SAAMM : série (1 lettre majuscule) + année (2 chiffres)
///           + mois (2 chiffres) — ex. B2605 pour la série B en mai 2026.
///   NNN   : compteur sur 3 chiffres, décimal seul, indépendant
///           par série.
///
/// Les séries sont alimentées par le code (Serie, en fonction de la pièce) :
///   A = facture fournisseur, F = facture client, B = bulletin de salaire,
///   C = ligne de compte courant, I = impôt et G = impôt de l'organisme Banque.
///
/// Le compteur repart à 001 à chaque nouvelle série (lettre, année ou mois).
/// </summary>
public static class NumerosGestor
{
    /// <summary>La série d'une pièce.</summary>
    public static char Serie(Document d) => d.Sens == Sens.Client
        ? 'F' : 'A';

    /// <summary>La série d'une échéance d'impôt.</summary>
    public static char Serie(Impot i) => i.Organisme == "Banque"
        ? 'G' : 'I';

    /// <summary>
    /// Remet la pièce à zéro : retire ses numéros gestor et son marquage
    /// d'export.
    /// </summary>
    public static void Retirer(object piece)
    {
        switch (piece)
        {
            // Documents also lose their other gestor numbers.
            case Document d:
                d.NumeroGestor = null;
                d.AutresNumerosGestor = null;
                d.ExportGestor = false;
                break;
            case BulletinSalaire b:
                b.NumeroGestor = null;
                b.ExportGestor = false;
                break;
            case LigneCompteCourant l:
                l.NumeroGestor = null;
                l.ExportGestor = false;
                break;
            case Impot i:
                i.NumeroGestor = null;
                i.ExportGestor = false;
                break;
        }
    }

    /// <summary>
    /// Numéros gestor présents dans les données — pour éviter une
    /// réutilisation par deux pièces différentes.
    /// </summary>
    public static IEnumerable<string> Utilises() =>
        Donnees.Documents.SelectMany(d => d.NumerosGestorFacture)
            .Concat(Donnees.Mouvements.SelectMany(m => m.NumerosGestor))
            .Concat(Donnees.Bulletins.Select(b => b.NumeroGestor?.ToUpperInvariant()).OfType<string>())
            .Concat(Donnees.ComptesCourants.Select(l => l.NumeroGestor?.ToUpperInvariant()).OfType<string>())
            .Concat(Donnees.Impots.Select(i => i.NumeroGestor?.ToUpperInvariant()).OfType<string>());

    /// <summary>Récapitulatif des séries pour la page Paramètres.</summary>
    public static List<LigneSerie> Recap()
    {
        // Collected once because every series line reads the same list.
        var utilises = Utilises().ToList();

        // Factures définitives
        var factures = Donnees.Documents
            .Where(d => d is { Type: TypeDocument.Facture, Provisoire: false }).ToList();

        // Exported and unnumbered counts come from each piece's flags, while the next number
        // always uses today's date.
        static LigneSerie Ligne(char l, string libelle, IReadOnlyCollection<(bool Attribue, bool Export)> pieces, List<string> utilises) => new(
            l.ToString(), libelle, Dernier(l, utilises), Suivant(l, DateTime.Today),
            pieces.Count(p => p.Export), pieces.Count(p => !p.Attribue));

        return
        [
            Ligne('A', T.Soc_SerieA, factures.Where(d => d.Sens is Sens.Fournisseur)
                .Select(d => (!string.IsNullOrEmpty(d.NumeroGestor), d.ExportGestor)).ToList(), utilises),
            Ligne('F', T.Soc_SerieF, factures.Where(d => d.Sens is Sens.Client)
                .Select(d => (!string.IsNullOrEmpty(d.NumeroGestor), d.ExportGestor)).ToList(), utilises),
            Ligne('B', T.Soc_SerieB, Donnees.Bulletins
                .Select(b => (!string.IsNullOrEmpty(b.NumeroGestor), b.ExportGestor)).ToList(), utilises),
            Ligne('C', T.Soc_SerieC, Donnees.ComptesCourants
                .Where(l => !l.Report)
                .Select(l => (!string.IsNullOrEmpty(l.NumeroGestor), l.ExportGestor)).ToList(), utilises),
            Ligne('I', T.Soc_SerieI, Donnees.Impots.Where(i => Serie(i) == 'I')
                .Select(i => (!string.IsNullOrEmpty(i.NumeroGestor), i.ExportGestor)).ToList(), utilises),
            Ligne('G', T.Soc_SerieG, Donnees.Impots.Where(i => Serie(i) == 'G')
                .Select(i => (!string.IsNullOrEmpty(i.NumeroGestor), i.ExportGestor)).ToList(), utilises)
        ];
    }

    public record LigneSerie(string Lettre, string Libelle, string Dernier, string Prochain,
        int Exportees, int SansNumero)
    {
        /// <summary>
        /// Display label, for example "B · " followed by the series wording.
        /// </summary>
        public string Nom => Lettre + " · " + Libelle;
    }

    /// <summary>
    /// Dernier numéro émis dans la série (le plus fort par période puis par
    /// compteur), d'après les noms déjà utilisés.
    /// </summary>
    private static string Dernier(char l, List<string> utilises) =>
        utilises.Where(n => n.Length is 7 or 8 && n[0] == l && n[1..].All(char.IsDigit))
            .OrderBy(n => n[1..5]).ThenBy(n => int.Parse(n[5..]))
            .LastOrDefault() ?? "";

    /// <summary>
    /// Calcule le suivant sans enregistrer. <paramref name="pris"/> liste les
    /// noms déjà donnés pour rester unique.
    /// </summary>
    public static string Suivant(BulletinSalaire b, IEnumerable<string>? pris = null) =>
        Suivant('B', b.Periode ?? DateTime.Today, pris);

    /// <summary>
    /// Without a date the current day decides the year and month.
    /// </summary>
    public static string Suivant(Impot i, IEnumerable<string>? pris = null) =>
        Suivant(Serie(i), i.Date ?? DateTime.Today, pris);
    public static string Suivant(LigneCompteCourant l, IEnumerable<string>? pris = null) =>
        Suivant('C', l.Date ?? DateTime.Today, pris);

    /// <summary>
    /// A fresh counter set is built on every call, so pass names already handed out but not yet
    /// saved in pris to avoid giving them twice.
    /// </summary>
    public static string Suivant(char serie, DateTime date, IEnumerable<string>? pris = null) =>
        new Compteurs(Utilises().Concat(pris ?? [])).Suivant(serie, date);

    /// <summary>
    /// Compteurs par série alimentés par les noms déjà utilisés — NNN repart
    /// à 001 à chaque nouvelle série (lettre, année ou mois).
    /// </summary>
    public sealed class Compteurs
    {
        /// <summary>
        /// Keyed by the five-character prefix (letter, year, month), holding the highest counter
        /// seen.
        /// </summary>
        private readonly Dictionary<string, int> derniers = [];

        public Compteurs(IEnumerable<string> pris)
        {
            foreach (var nom in pris) Noter(nom);
        }

        private void Noter(string n)
        {
            // Only eight-character names with digits after the five-character prefix are counted;
            // any other length is ignored, and the letter itself is not checked.
            if (n.Length != 8 || !n[5..].All(char.IsDigit)) return;
            var seq = int.Parse(n[5..]);
            // Only the highest counter per prefix is kept, so duplicate or out-of-order names
            // change nothing.
            if (seq > derniers.GetValueOrDefault(n[..5])) derniers[n[..5]] = seq;
        }

        /// <summary>
        /// Premier numéro libre de la série pour la date : alimente la
        /// mémoire du compteur.
        /// </summary>
        public string Suivant(char serie, DateTime date)
        {
            // The prefix is the series letter plus two-digit year and month, so 'B' on a May 2026
            // date gives "B2605"; if the highest noted counter there is 3, the result is
            // "B2605004".
            var amm = serie + $"{date:yyMM}";
            // A prefix with no noted counter starts at 001, because the missing key reads as zero.
            var nom = amm + $"{derniers.GetValueOrDefault(amm) + 1:000}";
            // Recording the returned name makes a second call on the same instance give the next
            // counter instead of the same number again.
            Noter(nom);
            return nom;
        }

        public string Suivant(BulletinSalaire b) =>
            Suivant('B', b.Periode ?? DateTime.Today);
        public string Suivant(Impot i) =>
            Suivant(Serie(i), i.Date ?? DateTime.Today);
        public string Suivant(LigneCompteCourant l) =>
            Suivant('C', l.Date ?? DateTime.Today);
    }
}
