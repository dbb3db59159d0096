using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>Accès centralisé aux données.</summary>
public static partial class Donnees
{
    private static List<object> FichesDu(Tiers t)
    {
        List<object> fiches = [];
        fiches.AddRange(Documents.Where(d => d.TiersId == t.Id));
        fiches.AddRange(Commandes.Where(c => c.TiersId == t.Id));
        fiches.AddRange(Reglements.Where(r => r.TiersId == t.Id));
        fiches.AddRange(DemandesPrix.Where(d => d.TiersId == t.Id));
        fiches.AddRange(Mouvements.Where(m => m.TiersId == t.Id));
        fiches.AddRange(Notes.Where(n => n.TiersId == t.Id));
        // An affair belongs to the contact in any role: main contact, payer, referrer or one of
        // the participants.
        fiches.AddRange(Affaires.Where(a => a.TiersId == t.Id || a.PayeurId == t.Id || a.ApporteurId == t.Id || a.Intervenants.Any(i => i.TiersId == t.Id)));
        return fiches;
    }

    /// <summary>null si la fusion peut se faire, sinon le motif du refus.</summary>
    public static string? BlocageFusion(Tiers a, Tiers b)
    {
        // The same instance cannot be merged with itself; distinct instances are not compared by
        // id.
        if (ReferenceEquals(a, b)) return T.Fus_MemeContact;
        // Merging is refused while either contact or any record linked to it is open for editing.
        return new object[] { a, b }.Concat(FichesDu(a)).Concat(FichesDu(b)).Any(Fenetres.EnModification) ? T.Fus_EnModification : null;
    }

    /// <summary>Ce qui sera rattaché au contact retenu.</summary>
    public static string QuestionFusion(Tiers a, Tiers b)
    {
        string Contenu(Tiers t)
        {
            List<object> fiches = FichesDu(t);
            // The last count groups affairs, follow-up notes, price requests and bank movements
            // under one figure.
            return Langues.F(T.Fus_Contenu, fiches.Count(x => x is Document d && d.Type == TypeDocument.Facture), fiches.Count(x => x is Document d && d.Type == TypeDocument.Devis), fiches.Count(x => x is Commande), fiches.Count(x => x is Reglement), fiches.Count(x => x is Models.Affaire or NoteSuivi or DemandePrix or MouvementBancaire));
        }

        // Numéros communs en facture/devis, signalés avant fusion (risque de fiches jumelles).
        List<string> doublons = Documents.Where(d => d.TiersId == a.Id && d.Numero != "")
            .Where(d => Documents.Any(x => x.TiersId == b.Id && x.Type == d.Type && x.Numero == d.Numero))
            .Select(d => d.Numero).Distinct().ToList();

        return Langues.F(T.Fus_Question, a, Contenu(a), b, Contenu(b))
               + (doublons.Count > 0 ? Langues.F(T.Fus_Doublons, string.Join(", ", doublons)) : "");
    }

    /// <summary>Supprime un élément quelconque de la base.</summary>
    public static bool Supprimer(object element)
    {
        // Only records already stored are deleted from the database; if that fails the in-memory
        // lists stay untouched and false is returned.
        if (!EstNeuve(element))
            try { Stockage.Supprimer(SocieteId, element); }
            catch (Exception e) { Prevenir(e); return false; }
        switch (element)
        {
            case Tiers t:
                TousLesTiers.Remove(t);
                // Bank movements keep existing but lose their contact and their classification,
                // which depended on it.
                foreach (MouvementBancaire m in Mouvements.Where(m => m.TiersId == t.Id))
                {
                    m.Classement = "";
                    m.TiersId = null;
                }

                break;
            case Document d:
                Documents.Remove(d);
                break;
            case Reglement r:
                Reglements.Remove(r);
                break;
            case MouvementBancaire m:
                // Payments stay, only their link to the removed movement is cleared.
                foreach (Reglement r in m.Reglements)
                    r.MouvementId = null;
                Mouvements.Remove(m);
                break;
            case Salarie s:
                Salaries.Remove(s);
                break;
            case BulletinSalaire b:
                Bulletins.Remove(b);
                // Social charge invoices of that period are recomputed once the payslip has left
                // the list.
                if (b.Periode is DateTime periode)
                    MettreAJourFacturesSociales(periode);
                break;
            case Categorie g:
                Categories.Remove(g);
                break;
            case Chantier ch:
                Chantiers.Remove(ch);
                // Budget lines are copied before removal because the source list is modified
                // inside the loop.
                foreach (PosteBudget b in Budgets.Where(b => b.ChantierId == ch.Id).ToList())
                    Budgets.Remove(b);
                break;
            case PosteBudget b:
                Budgets.Remove(b);
                break;
            case Affaire a:
                Affaires.Remove(a);
                foreach (NoteSuivi n in Notes.Where(n => n.AffaireId == a.Id).ToList())
                    Notes.Remove(n);
                break;
            case NoteSuivi n:
                Notes.Remove(n);
                break;
            case HeuresChantier h:
                Heures.Remove(h);
                break;
            case Absence ab:
                Absences.Remove(ab);
                break;
            case Planning p:
                Plannings.Remove(p);
                // Hours tied to the removed planning are reloaded from their stored copy,
                // discarding unsaved in-memory changes.
                foreach (HeuresChantier h in Heures.Where(h => h.PlanningId == p.Id).ToList())
                    if (Stockage.Relire("heures_chantier", h.Id) is { } avant)
                        Recopier(avant, h);
                break;
            case Responsable ra:
                Responsables.Remove(ra);
                break;
            case OrigineContact o:
                Origines.Remove(o);
                break;
            case Scenario sc:
                Scenarios.Remove(sc);
                break;
            case Unite u:
                Unites.Remove(u);
                break;
            case CorpsMetier c:
                CorpsMetiers.Remove(c);
                break;
            case DemandePrix dp:
                DemandesPrix.Remove(dp);
                break;
            case LigneCompteCourant lc:
                ComptesCourants.Remove(lc);
                break;
            case Impot im:
                Impots.Remove(im);
                break;
            case Commande c:
                // Invoices and payments keep existing; only their reference to this order is
                // dropped before the order itself goes.
                foreach (Document f in FacturesDeCommande(c.Id))
                    f.CommandeIds.Remove(c.Id);
                foreach (Reglement r in ReglementsPar.Commande[c.Id])
                    r.CommandeId = null;
                Commandes.Remove(c);
                break;
        }

        // Listeners are notified even when the type matched no case.
        Signaler();
        return true;
    }

    /// <summary>Montant facturé sur la commande c (HT par défaut), pondéré par sa part dans chaque facture rattachée.</summary>
    public static decimal MontantFacture(Commande c, IEnumerable<Commande> commandes, IEnumerable<Document> documents, Func<Document, decimal>? montant = null)
    {
        // Without a selector the HT total is used; callers pass TotalTTC to get the invoiced TTC
        // instead.
        montant ??= d => d.TotalHT;
        List<Commande> liste = commandes.ToList();
        // Each linked invoice contributes its amount times this order's share, e.g. a 1 000 HT
        // invoice shared by orders of 300 and 700 HT counts 300 for the first.
        return Calculs.Arrondi(documents.Where(d => d.CommandeIds.Contains(c.Id)).Sum(f => montant(f) * PartFacture(c, f, liste)));
    }

    /// <summary>Part de la commande c dans la facture f (fraction de son montant HT sur le total des commandes rattachées).</summary>
    public static decimal PartFacture(Commande c, Document f, IEnumerable<Commande> commandes)
    {
        // Only orders present in the given list count, so the share depends on which orders the
        // caller passes.
        List<Commande> cmds = commandes.Where(x => f.CommandeIds.Contains(x.Id)).ToList();
        decimal total = cmds.Sum(x => x.MontantHT);
        // With one or no linked order the order takes the whole invoice; if all linked orders
        // total zero HT the invoice is split evenly, e.g. three orders give a third each.
        return cmds.Count <= 1 ? 1 : total == 0 ? 1 / (decimal)cmds.Count : c.MontantHT / total;
    }

    /// <summary>Reste dû sur une commande : son TTC moins le TTC facturé et les règlements qui lui sont rattachés.</summary>
    public static decimal ResteCommande(Commande c, IEnumerable<Commande> commandes, IEnumerable<Document> documents, IEnumerable<Reglement> reglements)
        // A deposit passed to an invoice is paid on that invoice, not on what the order still has to invoice.
        => c.TotalTTC - MontantFacture(c, commandes, documents, d => d.TotalTTC) - reglements.Where(r => r.CommandeId == c.Id && r.FactureId is null).Sum(r => r.Montant);

    /// <summary>État d’une commande, comparé au montant HT des factures qui s’y rattachent.</summary>
    public static string EtatCommande(Commande c, IEnumerable<Commande> commandes, IEnumerable<Document> documents)
    {
        // This label is checked before any amount, so an order with no invoice is never reported
        // as partial.
        if (!documents.Any(d => d.CommandeIds.Contains(c.Id))) return "Sans facture";
        decimal ecart = MontantFacture(c, commandes, documents) - c.MontantHT;
        // A tolerance of one cent on either side absorbs rounding of the weighted shares; only a
        // larger excess counts as an error, a larger shortfall as partial.
        return ecart > 0.01m ? "Erreur" : ecart < -0.01m ? "Facture partielle" : "Validée";
    }

    /// <summary>Regroupe des lignes par année pour les totaux de suivi ; l’année manquante, 0.</summary>
    public static List<TotalAnnee> ParAnnee<T>(IEnumerable<T> elements, Func<T, DateTime?> date, Func<T, decimal> montant, Func<T, decimal>? ht = null)
        => elements.GroupBy(e => date(e) is DateTime d ? d.Year : 0).OrderBy(g => g.Key == 0).ThenByDescending(g => g.Key)
            .Select(g => new TotalAnnee(g.Key, g.Count(), g.Sum(montant), ht == null ? 0 : g.Sum(ht), 0, 0)).ToList();

    /// <summary>État de rapprochement d’une facture, d’après les règlements qui y sont rattachés.</summary>
    public static string EtatRapprochement(Document f, IEnumerable<Reglement> reglements)
    {
        // The shared list is served from the per-invoice index; any other list is filtered by
        // invoice id.
        List<Reglement> liste = ReferenceEquals(reglements, Reglements) ? ReglementsPar.Facture[f.Id].ToList() : reglements.Where(r => r.FactureId == f.Id).ToList();
        if (liste.Count == 0) return EtatsRapprochement[0];
        // One pending payment makes the whole invoice pending, whatever the paid total.
        if (liste.Any(r => r.EnAttente)) return EtatsRapprochement[1];
        // The invoice counts as settled once at most one cent of its TTC is still unpaid,
        // overpayment included.
        return f.TotalTTC - liste.Sum(r => r.Montant) > 0.01m ? EtatsRapprochement[2] : EtatsRapprochement[3];
    }

    /// <summary>Message d’alerte quand les factures d’une commande ne collent pas (trop, ou pas assez) — sinon null.</summary>
    public static string? ExplicationCommande(Commande c)
    {
        decimal facture = MontantFacture(c, Commandes, Documents);
        return EtatCommande(c, Commandes, Documents) switch
        {
            "Erreur" => $"Erreur : les factures rattachées font {Impression.EuroFr(facture)} HT, soit {Impression.EuroFr(facture - c.MontantHT)} de plus que la commande ({Impression.EuroFr(c.MontantHT)} HT). Vérifiez le montant de la commande, ou retirez la facture rattachée par erreur (onglet Factures).",
            "Facture partielle" => $"Facture partielle : {Impression.EuroFr(facture)} HT facturés sur {Impression.EuroFr(c.MontantHT)} HT commandés ; il reste {Impression.EuroFr(c.MontantHT - facture)} HT à facturer.",
            _ => null
        };
    }

    /// <summary>Le même avec l’état à jour dans les remarques de la fiche : une ligne marquée « ⚠ », remplacée ou retirée quand l’état change.</summary>
    public static string NoterEtatCommande(string notes, string? explication)
    {
        // Earlier status lines are dropped by their prefix so that at most one remains.
        List<string> gardees = notes.Split('\n').Where(l => !l.StartsWith("⚠ État de la commande : ")).ToList();
        if (explication != null) gardees.Add("⚠ État de la commande : " + explication);
        // Trimming removes the blank line left when the notes were empty or the only line was the
        // status line.
        return string.Join('\n', gardees).Trim('\n');
    }

    /// <summary>Commandes à contrôler : celles dont l’état n’est pas validé, triées par date puis par numéro.</summary>
    public static List<CommandeAVoir> ControleCommandes(IEnumerable<Commande> commandes, IEnumerable<Document> documents)
    {
        List<Commande> liste = commandes.ToList();
        // The list is materialised once so every order is weighted against the same set; the gap
        // is invoiced HT minus ordered HT, positive when overbilled.
        return liste.OrderBy(c => c.Date).ThenBy(c => c.Numero).Select(c => (c, e: EtatCommande(c, liste, documents), m: MontantFacture(c, liste, documents)))
            .Where(x => x.e != "Validée").Select(x => new CommandeAVoir(x.c, x.e, x.m, x.m - x.c.MontantHT)).ToList();
    }

    /// <summary>Recale une commande sur les factures qu’elle annonce : montants HT et TTC facturés, et taux de TVA s’il est unique.</summary>
    public static bool AlignerSurFactures(Commande c)
    {
        List<Document> fs = Documents.Where(d => d.CommandeIds.Contains(c.Id)).ToList();
        // Without any linked invoice the order is left as it is and false is returned.
        if (fs.Count == 0) return false;
        decimal ht = MontantFacture(c, Commandes, Documents), ttc = MontantFacture(c, Commandes, Documents, d => d.TotalTTC);
        // The VAT rate is copied only when every linked invoice uses one single rate; otherwise
        // the order keeps its own.
        List<decimal> taux = fs.SelectMany(d => d.TvaParTaux.Select(t => t.Taux)).Distinct().ToList();
        if (taux.Count == 1) c.TauxTva = taux[0];
        c.MontantHT = ht;
        c.MontantTTC = ttc;
        return true;
    }
}
