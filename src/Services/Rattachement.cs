using System;
using System.Collections.Generic;
using System.Linq;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// Rattachement automatique des commandes restant à facturer aux factures fournisseur : d'abord, pour
/// chaque commande, un sous-ensemble de factures du même tiers dont le reste libre couvre le reste de la
/// commande ; ensuite, pour chaque facture encore libre, un sous-ensemble de commandes qu'aucun document
/// ne cite dont le montant HT couvre ce reste. Tolérance d'un cent.
public static class Rattachement {
    const int MaxFactures = 4, MaxCandidates = 25, JoursAvantCommande = 30;

    /// Candidates au rattachement d'une facture.
    public static List<Commande> CommandesPour(Document facture, IReadOnlyList<Commande> commandes, IReadOnlyList<Document> documents) =>
        commandes
            .Where(c => c.TiersId == facture.TiersId && c.TiersId != 0 && !facture.CommandeIds.Contains(c.Id) &&
                        (c.Date is not DateTime dc || facture.Date is not DateTime df || df >= dc.AddDays(-JoursAvantCommande)))
            .Select(c => (c, reste: c.MontantHT - Donnees.MontantFacture(c, commandes, documents)))
            .Where(x => x.reste > 0.01m)
            .Where(x => Math.Abs(x.reste - facture.TotalHT) <= 0.02m ||
                        (x.c.MontantHT != 0m && Math.Abs(Calculs.Arrondi(x.reste * x.c.TotalTTC / x.c.MontantHT) - facture.TotalTTC) <= 0.02m))
            .Select(x => x.c)
            .ToList();

    /// Progression : (traité — c'est ce qui fait avancer la barre, jusqu'à atteindre le total —,
    /// total, tentatives cumulées, libellé du passage).
    public static Resultat Chercher(IReadOnlyList<Commande> commandes, IReadOnlyList<Document> documents,
                                    Action<int, int, long, string>? progression, System.Threading.CancellationToken annulation)
    {
        var factures = documents.Where(d => d.Type == TypeDocument.Facture && d.Sens == Sens.Fournisseur).ToList();
        // Open amount is the invoice total HT minus the orders it already cites. It may be zero or
        // negative; such invoices are never candidates.
        var libre = factures.ToDictionary(f => f, f => f.TotalHT - commandes.Where(c => f.CommandeIds.Contains(c.Id)).Sum(c => c.MontantHT));
        // Leftovers of less than a cent count as fully invoiced.
        var reste = commandes.Select(c => (c, t: c.MontantHT - Donnees.MontantFacture(c, commandes, documents)))
                             .Where(x => x.t > 0.009m).OrderBy(x => x.c.Date).ThenBy(x => x.c.Numero).ToList();
        var recherche = new Recherche(annulation);
        var propositions = new List<Proposition>();
        // One step per order, then one per invoice. The last report equals the total.
        int total = reste.Count + factures.Count;
        List<Commande> etendue;

        for (int i = 0; i < reste.Count; i++)
        {
            var (c, montant) = reste[i];
            progression?.Invoke(i, total, recherche.Tentatives, c.Numero);
            // A lifted comparison with a null date is false, so undated invoices or orders never
            // match here.
            var pack = recherche.Trouver(factures.Where(f => f.TiersId == c.TiersId && f.Date >= c.Date && libre[f] > 0.01m && !f.CommandeIds.Contains(c.Id))
                                                 .OrderBy(f => f.Date).Take(MaxCandidates).ToList(), f => libre[f], montant);
            if (pack != null)
            {
                // Used invoices drop to zero open amount so later orders cannot claim them. Orders
                // run by date, then number, so the oldest get first pick.
                foreach (var f in pack) libre[f] = 0m;
                propositions.Add(new(c, pack));
            }
        }
        // Commandes qu'aucun document ne cite et qui n'ont encore reçu aucune proposition.
        etendue = reste.Select(x => x.c)
                       .Where(c => !documents.Any(d => d.CommandeIds.Contains(c.Id)) &&
                                   propositions.All(p => !ReferenceEquals(p.Commande, c))).ToList();

        for (int i = 0; i < factures.Count; i++)
        {
            var f = factures[i];
            progression?.Invoke(reste.Count + i, total, recherche.Tentatives, f.Numero);
            // Skips invoices used up in the first pass.
            if (libre[f] <= 0.01m) continue; // plus rien de libre sur cette facture
            var pack = recherche.Trouver(etendue.Where(c => c.TiersId == f.TiersId && c.Date <= f.Date && c.MontantHT > 0m)
                                                .OrderBy(c => c.Date).Take(MaxCandidates).ToList(), c => c.MontantHT, libre[f]);
            if (pack != null)
            {
                libre[f] = 0m;
                // Removing the order stops a later invoice from also claiming it.
                foreach (var c in pack) { etendue.Remove(c); propositions.Add(new(c, [f])); }
            }
        }

        // Final report so the bar reaches its end even when the last steps were skipped.
        progression?.Invoke(total, total, recherche.Tentatives, "");
        return new(propositions, recherche.Tentatives);
    }

    public record Proposition(Commande Commande, List<Document> Factures);
    public record Resultat(List<Proposition> Propositions, long Tentatives);

    sealed class Recherche(System.Threading.CancellationToken annulation)
    {
        public long Tentatives;

        /// Sous-ensemble (au plus MaxFactures) dont la somme des montants atteint la cible, à 1 cent près.
        public List<T>? Trouver<T>(List<T> candidates, Func<T, decimal> montant, decimal cible)
        {
            var choisies = new List<T>();
            bool Essayer(int debut, decimal somme, int taille)
            {
                if (choisies.Count == taille)
                {
                    // Only complete subsets are counted. Cancellation is checked every 1000 of
                    // them and throws OperationCanceledException.
                    if (++Tentatives % 1000 == 0) annulation.ThrowIfCancellationRequested();
                    return Math.Abs(somme - cible) <= 0.01m;
                }
                for (int i = debut; i < candidates.Count; i++)
                {
                    decimal s = somme + montant(candidates[i]);
                    // Skip rather than stop, because candidates are sorted by date, not by amount.
                    // A later, smaller amount may still fit. Pruning on the running sum works
                    // because both passes give only positive amounts.
                    if (s > cible + 0.01m) continue;
                    choisies.Add(candidates[i]);
                    if (Essayer(i + 1, s, taille)) return true;
                    choisies.RemoveAt(choisies.Count - 1);
                }
                return false;
            }
            // Sizes are tried from smallest up, so the first match uses the fewest items. With 25
            // candidates and size 4 there are at most 12,650 complete subsets per size.
            for (int taille = 1; taille <= Math.Min(MaxFactures, candidates.Count); taille++)
                if (Essayer(0, 0m, taille)) return choisies;
            return null;
        }
    }
}
