using System.Text.RegularExpressions;

namespace DalsaLix.Services;

public static partial class LecturePdfLocale
{
    // ==================================================================================
    // 1.  EXTRACTION LIGNE À LIGNE
    // ==================================================================================

    public record Cellule(string Texte, double X)
    {
        public double Fin { get; init; }
    }

    /// <param name="Cellules">Les mots de la ligne, ordonnés de gauche à droite, SANS fusion.</param>
    public record Rangee(List<Cellule> Cellules)
    {
        /// <summary>
        /// Words are joined with single spaces, whatever the gap between them on the page.
        /// </summary>
        public string Texte => string.Join(" ", Cellules.Select(c => c.Texte));
        public int Page { get; init; }
        public double Haut { get; init; }
    }

    // ==================================================================================
    // 2.  TYPES DE DOCUMENTS
    // ==================================================================================

    public record DeclarationLue(string Modele, string Periode, DateTime? Date, decimal? Montant);
    public record OrdreVirementLu(
        DateTime? Date, decimal Montant, string Concept, string Beneficiaire, bool Cargo);
    public record Note(int Page, double Centre, string Texte);

    /// <summary>Premier jour du mois d'une date lue en culture invariante, ou null si la date est illisible.</summary>
    internal static DateTime? DebutDeMois(string iso)
    {
        bool ok = DateTime.TryParse(iso, System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.None, out DateTime d);
        // Time of day and day are dropped, so any date in March 2024 maps to 1 March 2024.
        return ok ? new DateTime(d.Year, d.Month, 1) : null;
    }

    private class Bloc
    {
        public double X;
        public int Debut;
        public int Derniere;
        public List<string> Lignes;
        public bool Emetteur;
        public bool Destinataire;
        public bool ApresTableau;
        public bool Champ;

        public Bloc(double x, int ligne, string texte)
        {
            X = x;
            Debut = ligne;
            Derniere = ligne;
            Lignes = [texte];
        }
    }

    private partial record LigneBloc(string Brut, string Champ, string Valeur);

    // ==================================================================================
    // UTILITAIRES PARTAGÉS
    // ==================================================================================

    /// <summary>Deuxième cellule de la première rangée dont la première cellule commence par le libellé.</summary>
    private static string? ValeurEnTete(string libelle, List<Rangee> rangees) =>
        rangees.Where(r => r.Cellules.Count >= 2
            && r.Cellules[0].Texte.StartsWith(libelle, StringComparison.OrdinalIgnoreCase))
            .Select(r => r.Cellules[1].Texte)
            .FirstOrDefault();

    private static string? ValeurLibelle(string libelle, string valeur, List<string> lignes)
    {
        for (int i = 0; i < lignes.Count; i++)
        {
            // The label is a regular expression, and any match anywhere in the line counts, not
            // only at its start.
            if (!Regex.IsMatch(lignes[i], libelle, RegexOptions.IgnoreCase)) continue;
            // Même ligne : « Taux : 21,00% », « Assiette 21,00 », « Tasa : 21% » — libellé collé à chiffre.
            System.Text.RegularExpressions.Match inline = Regex.Match(lignes[i],
                libelle + @"[\s.]*(" + valeur + @")(?!\S)", RegexOptions.IgnoreCase);
            // A value glued to the label on the same line wins over a value on the following
            // lines.
            if (inline != null && inline.Success) return inline.Groups[1].Value;
            // Sinon, la valeur isolée sur l'une des deux lignes suivantes.
            foreach (string ligne in lignes.Skip(i + 1).Take(2))
                if (Regex.Match(ligne, @"(?<!\S)(" + valeur + @")(?!\S)") is { Success: true } m)
                    return m.Groups[1].Value;
        }
        // Null means no line matched the label, or none of the matching lines had a value on it or
        // on the two lines after it.
        return null;
    }

    /// <summary>Début de texte, sans tenir compte de la casse.</summary>
    internal static bool CommencePar(string x, string debut) =>
        x.StartsWith(debut, StringComparison.OrdinalIgnoreCase);

    /// <summary>Tolérance de 2 cents pour les comparaisons de montants.</summary>
    internal static bool MontantsEgaux(decimal a, decimal b) => Math.Abs(a - b) <= 0.02m;

    /// <summary>Ligne reconnue comme un champ dont le libellé n'est pas celui d'un nom.</summary>
    internal static bool EstChampHorsNom(string l) =>
        ReChamp().Match(l) is { Success: true } d && !ReChampNom().IsMatch(d.Groups[1].Value);

    /// <summary>Forme canonique d'un identifiant fiscal : majuscules, alphanumérique.</summary>
    internal static string Canonique(string t) =>
        new(t.Where(char.IsLetterOrDigit).Select(char.ToUpperInvariant).ToArray());

    /// <summary>Lignes du bloc qui ne peuvent PAS être le nom du fournisseur : valeur vide,
    /// SIRET/SIREN/NIF, e-mail, site, téléphone ou juste le pays en fin d'adresse.</summary>
    private static bool LigneHorsNom(LigneBloc l) =>
        l.Valeur == ""
        || ReNif().IsMatch(l.Brut) || ReNifSeul().IsMatch(l.Brut) || ReEmail().IsMatch(l.Brut) || ReSiteWeb().IsMatch(l.Brut)
        || ReTelephone().IsMatch(l.Brut) || RePays().IsMatch(l.Valeur) || l.Champ.StartsWith("tel") || l.Champ.StartsWith("tél");

    /// <summary>Valeur collée au libellé après le premier libellé reconnu par <paramref name="libelle"/> :
    /// le reste de la cellule et les cellules suivantes de la même rangée, sinon la rangée suivante
    /// entière s'il n'y a rien d'autre sur cette ligne et que la suivante ne commence pas par un libellé « … : ».</summary>
    private static (string valeur, int ligne) ValeurSuivante(Regex libelle, List<Rangee> rangees, int depuis = 0)
    {
        // A negative starting row is clamped to zero rather than failing.
        for (int i = Math.Max(depuis, 0); i < rangees.Count; i++)
        {
            List<Cellule> c = rangees[i].Cellules;
            for (int j = 0; j < c.Count; j++)
            {
                System.Text.RegularExpressions.Match m = libelle.Match(c[j].Texte);
                if (!m.Success) continue;
                // The value is what follows the matched label inside this cell, joined with the
                // rest of the row's cells, so "Total:" followed by the amount in the next cell
                // gives the amount.
                string v = string.Join(" ", new[] { c[j].Texte[m.Length..] }
                    .Concat(c.Skip(j + 1).Select(x => x.Texte))).Trim();
                // The next row is used only when nothing follows the label on this row and that
                // next row does not itself end its first cell with a colon, so a label on the line
                // below is never taken as a value.
                if (v == "" && i + 1 < rangees.Count
                    && !rangees[i + 1].Cellules[0].Texte.TrimEnd().EndsWith(':'))
                    v = rangees[i + 1].Texte.Trim();
                // Only the first label match is returned; the row index lets a caller resume the
                // search past it with depuis.
                return (v, i);
            }
        }
        // A -1 row with an empty value means no cell matched the label anywhere from depuis
        // onward.
        return ("", -1);
    }
}
