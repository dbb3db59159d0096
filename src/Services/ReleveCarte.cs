using System.Globalization;
using System.Text.RegularExpressions;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// Le relevé mensuel de la carte bancaire : les <b>achats</b>, en largeurs fixes, lus
/// comme mouvements bancaires.
/// </summary>
public static partial class ReleveCarte
{
    /// <summary>
    /// Reconnaît un relevé : première ligne en <c>0010</c> et marquée RELACI.
    /// </summary>
    public static bool Reconnait(string premiereLigne)
        => premiereLigne.StartsWith("0010") && premiereLigne.Contains("RELACI");

    public record Lecture(List<MouvementBancaire> Achats, int PaiementsCarte);

    public static Lecture Lire(IEnumerable<string> lignesFichier)
    {
        var achats = new List<MouvementBancaire>();
        var paiements = 0;
        var ligne = 0;
        foreach (var brut in lignesFichier)
        {
            ligne++;
            if (!brut.StartsWith("10"))
                continue;

            // Every fixed-width field read below ends by column 187, so a shorter detail line is
            // rejected with its line number instead of failing on a substring.
            if (brut.Length < 200)
                throw new FormatException(Langues.F(T.Ban_CarteCourte, ligne));

            // Runs of two or more spaces collapse to one, so a padded label such as "SHOP
            // PARIS" reads "SHOP PARIS".
            var libelle = ReEspaces().Replace(brut.Substring(106, 40).Trim(), " ");

            // Une avance d'espèces est comptée, pas enregistrée en mouvement.
            if (libelle.StartsWith("AVANCE DE PAGO", StringComparison.OrdinalIgnoreCase))
            {
                paiements++;
                continue;
            }

            // A minus at column 187 marks a credit, so it becomes positive; any other character
            // makes the purchase a debit.
            var signe = brut[187] == '-' ? 1 : -1;
            var euros = signe * Montant(brut.Substring(175, 12), ligne);

            var operation = Date(brut.Substring(89, 8), ligne);
            var valeur = Date(brut.Substring(4, 8), ligne);
            var lieu = brut.Substring(64, 23).Trim();
            var devise = brut.Substring(146, 25).Trim();

            achats.Add(new MouvementBancaire
            {
                Compte = "Carte bancaire",
                Date = operation, DateValeur = valeur, Montant = euros,
                Libelle = libelle + (devise == "" ? "" : " (" + devise + ")")
                                  + " ••" + brut.Substring(54, 4),
                Reference = lieu,
                Cle = "CB|" + lieu + "|" + operation.ToString("yyyyMMdd")
                           + "|" + euros.ToString(CultureInfo.InvariantCulture),
            });
        }
        return new Lecture(achats, paiements);
    }

    /// <summary>
    /// Importe les achats encore inconnus. Un achat qui correspond à un mouvement déjà
    /// enregistré en reprend le classement, le tiers, l'annotation et les règlements ;
    /// l'ancien mouvement est ensuite supprimé.
    /// </summary>
    public static (List<MouvementBancaire> Neufs, int Reconnus)?
        Importer(Lecture lecture)
    {
        var connus = Donnees.Mouvements.Select(m => m.Cle).ToHashSet();
        // HashSet.Add returns false for a key already stored or already seen earlier in this
        // statement, so a purchase is kept only once, whether it repeats a saved movement or an
        // earlier line of the same file.
        var neufs = lecture.Achats.Where(m => connus.Add(m.Cle)).ToList();

        // Only movements not already from a card statement are candidates, so one statement's
        // purchases never absorb another's.
        var apparies = Correspondances(neufs,
            Donnees.Mouvements.Where(m => !VientDuReleveCarte(m)));

        // Ids are assigned before the pairs are processed, because each reassigned payment below
        // needs the new movement's Id.
        foreach (var (mouvement, id) in neufs.Zip(Stockage.NouveauxIds("mouvement_bancaire", neufs.Count)))
        {
            mouvement.Id = id;
            Donnees.Mouvements.Add(mouvement);
        }

        var lignes = new List<object>();
        foreach (var (mouvement, existant) in apparies)
        {
            mouvement.Classement = existant.Classement;
            mouvement.TiersId = existant.TiersId;
            ReprendreAnnotation(mouvement, existant);
            foreach (var r in existant.Reglements)
            {
                r.MouvementId = mouvement.Id;
                mouvement.AccorderMode(r);
                lignes.Add(r);
            }
        }
        // The old movements are deleted only after the new rows and moved payments are saved; on
        // failure null is returned and nothing is deleted.
        if (!Donnees.EnregistrerOuAnnuler([.. neufs, .. lignes]))
            return null;
        foreach (var (_, existant) in apparies)
            Donnees.Supprimer(existant);
        return (neufs, apparies.Count);
    }

    /// <summary>
    /// Reprend l'annotation du mouvement écarté sur celui qu'on garde, avec la trace de
    /// son relevé si le gardé n'avait pas encore d'annotation.
    /// </summary>
    public static bool ReprendreAnnotation(MouvementBancaire garde, MouvementBancaire ecarte)
    {
        var note = ecarte.ReferenceGestor.Trim();
        // Returns false when there is nothing to add or the note is already present, which avoids
        // duplicating it.
        if (note == "" || garde.ReferenceGestor.Contains(note))
            return false;

        // The statement position is copied only when the kept movement had no annotation, so an
        // existing trace is never overwritten.
        if (garde.ReferenceGestor.Trim() == ""
            && ecarte.RelevePdfId is not null)
            (garde.RelevePdfId, garde.RelevePage, garde.ReleveHaut)
                = (ecarte.RelevePdfId, ecarte.RelevePage, ecarte.ReleveHaut);
        garde.ReferenceGestor = (garde.ReferenceGestor + " " + note).Trim();
        return true;
    }

    public static bool VientDuReleveCarte(MouvementBancaire m) => m.Cle.StartsWith("CB|");

    /// <summary>
    /// Joint chaque mouvement au plus proche des autres de même montant, à quatre jours
    /// près ; un mouvement déjà joint ne l'est plus une seconde fois.
    /// </summary>
    public static List<(MouvementBancaire De, MouvementBancaire Vers)> Correspondances(
        IEnumerable<MouvementBancaire> de, IEnumerable<MouvementBancaire> vers)
    {
        var candidats = vers
            .Where(v => v.Date is not null).ToList();
        var pairs = new List<(MouvementBancaire, MouvementBancaire)>();
        foreach (var nouveau in de.Where(v => v.Date is not null))
        {
            // Among same-amount movements within four days, the nearest in date wins; one dated
            // three days away loses to one a day away.
            var existant = candidats
                .Where(m => m.Montant == nouveau.Montant
                         && Math.Abs((m.Date!.Value - nouveau.Date!.Value).TotalDays) <= 4)
                .MinBy(m => Math.Abs((m.Date!.Value - nouveau.Date!.Value).TotalDays));
            if (existant is not null)
            {
                pairs.Add((nouveau, existant));
                // Removing the match means an existing movement is paired at most once, even with
                // identical new purchases.
                candidats.Remove(existant);
            }
        }
        return pairs;
    }

    [GeneratedRegex(@"\s{2,}")]
    private static partial Regex ReEspaces();
    /// <summary>
    /// NumberStyles.None rejects signs and spaces, so the field must be digits only; it holds
    /// cents, so "000000001250" gives 12.50.
    /// </summary>
    private static decimal Montant(string texte, int ligne)
        => long.TryParse(texte, NumberStyles.None, CultureInfo.InvariantCulture, out var c)
            ? c / 100m
            : throw new FormatException(Langues.F(T.Ban_CarteMontant, ligne, texte));

    private static DateTime Date(string texte, int ligne)
        => DateTime.TryParseExact(texte, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None,
                                  out var d)
            ? d
            : throw new FormatException(Langues.F(T.Ban_CarteDate, ligne, texte));
}
