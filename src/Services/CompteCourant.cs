using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// § Compte courant bancaire. Deux sources, une seule vue :
/// les lignes écrites à la main (Donnees.ComptesCourants) et les
/// règlements "Payé perso", montés dans l'ordre des dates avec un solde
/// cumulé. Les mouvements du relevé y sont RAPPROCHÉS.
///
/// TROIS ÉTATS D'UNE LIGNE :
///  - rapprochée : un règlement "Payé en banque" dessus ;
///  - non rapprochée : aucun règlement "Payé en banque" ;
///  - hors banque : un règlement payé perso, ou une ligne de report,
///    sans état de rapprochement.
/// </summary>
public static class CompteCourant
{
    /// <summary>
    /// Fenêtre, en jours, de part et d'autre de la date d'une ligne, dans
    /// laquelle un mouvement du relevé peut lui être rapproché.
    /// </summary>
    private const int JoursMontant = 5;

    /// <summary>
    /// § Rapprochement automatique : un mouvement libre s'accroche à une
    /// ligne du même sens s'ils ont dit la même chose, MAIS seulement s'il
    /// n'y a qu'un seul candidat de chaque côté — aucun moyen de départager
    /// autrement. "Dit la même chose" vaut montant au demi-centime près
    /// et une date dans une fenêtre FIXE de cinq jours de part et d'autre.
    /// </summary>
    public static List<Lien> Rapprochements(IReadOnlyList<MouvementBancaire> libres)
    {
        // Lines and movements without a date are dropped here because Correspond reads both dates
        // with no null check.
        var lignes = Donnees.ComptesCourants.Where(l => !l.Report && l.Date is not null).ToList();
        var liens = new List<Lien>();
        var libresEncore = lignes.Where(l => !liens.Any(x => x.Ligne == l)).ToList();
        var mouvementsEncore = libres.Where(m => m.Date is not null && !liens.Any(x => x.Mouvement == m)).ToList();
        foreach (var l in libresEncore)
        {
            // Candidats de MÊME SENS et de MÊME MONTANT RESTANT À AFFECTER —
            // pas le montant brut : un mouvement rattaché à plusieurs fiches
            // voit son montant amputé de chaque part, et la part qu'il reste
            // pour le compte est un débit comme un autre pour un rapprochement —
            // inscrits dans la MÊME FENÊTRE DE CINQ JOURS et pas seulement
            // la même date.
            var candidates = mouvementsEncore.Where(m => Correspond(m, l)).ToList();
            // With no candidate or several, nothing separates them, so the line is left for manual
            // matching.
            if (candidates.Count != 1) continue;
            var cible = candidates[0];
            // The check runs the other way too: the movement must fit this line alone, so two
            // lines sharing one candidate both stay unlinked.
            if (libresEncore.Count(x => Correspond(cible, x)) == 1)
                liens.Add(new Lien(cible, l));
        }
        return liens;
    }

    /// <summary>
    /// Un mouvement du relevé devient une LIGNE de compte courant au montant
    /// du mouvement, rapprochée de ce qu'il lui reste à affecter. Rend null
    /// si l'enregistrement n'a pas abouti.
    /// </summary>
    public static LigneCompteCourant DepuisReleve(MouvementBancaire m)
    {
        var l = Donnees.NouvelleLigneCompteCourant();
        l.Date = m.Date;
        l.Montant = m.Montant;
        l.Libelle = m.Libelle;
        // The movement's whole remaining amount is spread over this single new line.
        var ecritures = RapprochementManuel.Appliquer(RapprochementManuel.Repartir([RapprochementManuel.Decrire(l)], [(m, m.ResteAAffecter)]));
        // On a failed save nothing is signalled and null is returned to the caller.
        if (!Donnees.EnregistrerOuAnnuler([l, .. ecritures])) return null;
        Donnees.Signaler();
        return l;
    }

    public static bool Rapprochee(LigneCompteCourant l)
        => Donnees.ReglementsPar.CompteCourant[l.Id].Any(r => r.Mode == "Payé en banque");

    public static List<Ligne> Lignes()
    {
        // A report line gets a null Rapprochee, which shows an empty state instead of reconciled
        // or not.
        var lignes = Donnees.ComptesCourants.Select(l => (
            l.Report,
            new Ligne(l, l.Date, l.Libelle, l.NumeroGestor ?? "", l.ExportGestor, l.Montant,
                l.Report ? null : Rapprochee(l), false, l.Contrepartie)))
            .Concat(Donnees.Reglements.Where(r => r.Mode == "Payé perso")
                .Select(r =>
                {
                    // When the settlement has an invoice, the row points at the document.
                    // Otherwise it points at the settlement itself.
                    Document f = r.FactureId is int fid ? Donnees.Documents.FirstOrDefault(d => d.Id == fid) : null;
                    return ((false, new Ligne((object)f ?? (object)r, r.Date,
                        Langues.F(T.CC_PayePerso, r.NomTiers), f?.NumerosGestorFacture.FirstOrDefault() ?? "",
                        f?.ExportGestor ?? false, r.Montant, null, true, r.NomTiers)));
                }))
            .OrderBy(x => x.Item2.Date ?? DateTime.MinValue).ThenByDescending(x => x.Item1).ThenBy(x => x.Item2.Libelle)
            .Select(x => x.Item2);
        // The balance is accumulated in sorted order, so it must stay after the ordering above.
        decimal solde = 0m;
        return lignes
            .Select(l =>
            {
                // The balance changes as a side effect, so the sequence is materialised once by
                // ToList. Enumerating it again would keep adding to the same total.
                return l with { Solde = solde += l.Montant };
            })
            .ToList();
    }

    /// <summary>
    /// The amount tolerance is under half a cent: 100.004 matches 100.00, 100.005 does not. The
    /// window is inclusive: a line on the 1st matches movements from 27 days earlier up to the 6th.
    /// </summary>
    internal static bool Correspond(MouvementBancaire m, LigneCompteCourant l)
        => m.Sens == l.Sens
           && Math.Abs(m.ResteAAffecter - l.Reste) < 0.005m
           && Math.Abs((m.Date!.Value - l.Date!.Value).TotalDays) <= JoursMontant;

    /// <summary>
    /// Une ligne de la vue du compte courant : une ligne saisie, une facture
    /// payée perso ou, à défaut, le règlement payé perso lui-même.
    /// </summary>
    public record Ligne(object Element, DateTime? Date, string Libelle, string NumeroGestor,
        bool ExportGestor, decimal Montant, bool? Rapprochee, bool PayePerso = false, string Beneficiaire = "")
    {
        /// <summary>
        /// A negative amount is a debit: -40 gives Debit 40 and Credit 0. Zero gives both 0.
        /// </summary>
        public decimal Debit => Montant < 0 ? -Montant : 0m;
        public decimal Credit => Montant > 0 ? Montant : 0m;
        public decimal Solde { get; init; }
        public string EtatRapprochement => PayePerso ? T.CC_HorsBanque
            : Rapprochee switch { true => T.CC_Rapprochee, false => T.CC_NonRapprochee, _ => "" };
        /// <summary>
        /// Les règlements que cette ligne porte ; pour une facture, ceux du
        /// document.
        /// </summary>
        public List<Reglement> Reglements => Element switch
        {
            LigneCompteCourant l => l.Reglements,
            Document d => d.Reglements,
            _ => []
        };
        public decimal TotalReglements => Reglements.Sum(r => r.Montant);
    }

    public record Lien(MouvementBancaire Mouvement, LigneCompteCourant Ligne);
}
