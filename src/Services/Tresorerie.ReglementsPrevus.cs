/*
 * Builds the forecast cash movements that come from recorded payments and from the purchases of
 * planned jobs. Payments are matched to their invoice, or to a supplier order when they have no
 * invoice. The sign follows the direction: positive for clients, negative for suppliers. Purchases
 * are spread week by week over the works period. A site's reserve is shared between jobs in the
 * order AffairesPrevues returns them, so that order affects which job absorbs it.
 */
using DalsaLix.Models;

namespace DalsaLix.Services;

public static partial class Tresorerie
{
    /// <summary>
    /// Forecast categories that tag each movement.
    /// </summary>
    public enum Rubrique
    {
        FacturesClients, DevisAcceptes, DevisEnCours, FacturesFournisseurs, CommandesEnCours,
        AchatsChantiers, ChargesRecurrentes, Salaires, SecuriteSociale, Irpf, Impots, Hypotheses
    }

    /// <summary>Règlements (encaissements, décaissements) hors ceux déjà sortis au jour de départ ;
    /// chacun rattaché à la facture ou à la commande qu'il règle.</summary>
    public static IEnumerable<MouvementPrevu> ReglementsPrevus(Sources s, DateTime depart, Sens sens)
    {
        // Resolves a third party's display name by id, or an empty string when none matches.
        string NomDuTiers(int id) => s.Tiers.FirstOrDefault(t => t.Id == id)?.ToString() ?? "";

        // Payments for which Sorti is true at the start date are left out of the forecast.
        foreach (var r in s.Reglements.Where(r => !Sorti(r, depart)))
        {
            // Only documents of type invoice count here; other ids fall through to the order
            // branch below.
            var doc = s.Documents.FirstOrDefault(d => d.Id == r.FactureId && d.Type == TypeDocument.Facture);
            if (doc is not null)
            {
                if (doc.Sens != sens) continue;
                // Client payments always go to FacturesClients; supplier ones take the category
                // that RubriqueFournisseur picks for the invoice.
                var rubrique = sens == Sens.Client ? Rubrique.FacturesClients : RubriqueFournisseur(s, doc);
                // The date is read without a null check. The amount is negated for suppliers,
                // while PayeNonRapproche keeps the unsigned payment amount.
                yield return new(r.Date!.Value, rubrique, Joindre(doc.Numero, doc.Objet),
                                 NomDuTiers(doc.TiersId),
                                 sens == Sens.Client ? r.Montant : -r.Montant, "", doc, null,
                                 PayeNonRapproche: r.Montant);
            }
            else if (sens == Sens.Fournisseur && r.FactureId is null)
            {
                // A supplier payment with no invoice is tied to an order; if no order matches, it
                // is dropped.
                var c = s.Commandes.FirstOrDefault(z => z.Id == r.CommandeId);
                if (c is null) continue;
                yield return new(r.Date!.Value, Rubrique.CommandesEnCours, Joindre(c.Numero, c.Designation),
                                 NomDuTiers(c.TiersId),
                                 -r.Montant, "", c, null, PayeNonRapproche: r.Montant);
            }
        }
    }

    /// <summary>Achats des affaires prévues, répartis par semaine entre le début et la fin des
    /// travaux. Pour une affaire gagnée, la réserve du chantier et la part déjà facturée sont
    /// déduites ; sinon le montant est pondéré par le pourcentage de réussite.</summary>
    public static IEnumerable<MouvementPrevu> AchatsPrevus(Sources s, DateTime depart)
    {
        if (!Modules.ChantiersVisibles) yield break;
        // This dictionary carries the unused reserve of each site across jobs. For example, with a
        // reserve of 1000, job A with 600 of purchases uses 600 and leaves 400. Job B with 700
        // then keeps 300.
        var reserveParIntervention = new Dictionary<int, decimal>();
        foreach (var a in AffairesPrevues(s))
        {
            var devis = Relations.DevisActif(a, s.Documents);
            if (devis is null) continue;
            // Jobs on a site that exists and is closed are skipped; a missing site list or unknown
            // site does not skip.
            if (a.ChantierId is { } cid && s.Chantiers?.FirstOrDefault(x => x.Id == cid) is { Ouvert: false }) continue;
            var total = devis.Lignes.Sum(AchatsTtc);
            var montant = total;
            if (a.Gagnee && a.ChantierId is { } chantier)
            {
                if (!reserveParIntervention.TryGetValue(chantier, out var reserve))
                    reserve = Engagements(chantier, s);
                // A negative reserve deducts nothing, and the deduction never exceeds the job's
                // purchases.
                var part = Math.Clamp(reserve, 0, montant);
                montant -= part;
                reserveParIntervention[chantier] = reserve - part;
            }
            // The positive-total test keeps the division on the next line away from zero.
            var dejaFacture = a.Gagnee && devis.TotalTTC > 0
                ? Relations.Factures(a, s.Documents).Sum(f => f.TotalTTC) : 0;
            // Purchases are capped to the uninvoiced share. For example, total 1000 with quote
            // 5000 and 2000 invoiced gives 1000 × 0.6 = 600.
            if (dejaFacture > 0) montant = Math.Min(montant, Calculs.Arrondi(total * Math.Max(0, 1 - dejaFacture / devis.TotalTTC)));
            // Jobs not yet won are weighted by their success rate, so 1000 at 40 gives 400.
            if (!a.Gagnee) montant = Calculs.Arrondi(montant * a.PourcentageReussite / 100);
            if (montant <= 0) continue;
            var note = a.Gagnee ? "" : Langues.F(T.Tre_Pondere, a.PourcentageReussite);
            var debut = DebutTravaux(a, s);
            if (debut is null) note = Joindre(note, T.Tre_DatesARenseigner);
            // Neither start nor end may fall before the start date; a missing end collapses the
            // spread to one day.
            var d0 = PlusTard(debut ?? depart, depart);
            var fin = PlusTard(FinTravaux(a, s) ?? d0, d0);
            // Inclusive day count.
            int jours = (fin - d0).Days + 1;
            decimal verse = 0;
            for (int i = 0; i < jours; i += 7)
            {
                // Each week gets a 7-day share, and the last slice takes the remainder so rounding
                // never loses money. For example, 1000 over 10 days gives 700 then 300.
                var m = i + 7 >= jours ? montant - verse : Calculs.Arrondi(montant * 7 / jours);
                verse += m;
                yield return new(d0.AddDays(i), Rubrique.AchatsChantiers,
                                 Joindre(a.Numero, a.Intitule), s.NomTiers(a.TiersId), -m, note, devis,
                                 EvenementPaiement.DebutTravaux);
            }
        }
    }
}
