/*
 * Queries, factory methods and planning edits on the shared static Donnees collections. Lookups
 * filter in-memory lists such as Notes, Documents and DemandesPrix, and return them newest first,
 * with Id breaking ties. Most factories take an Id from Stockage.NouvelId, add the new object to
 * its list and call Signaler. Splitting or merging plannings moves Heures rows from one planning
 * to another by rewriting PlanningId, then saves the changed objects together.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using System.Text.Json.Serialization;
using DalsaLix.Models;

namespace DalsaLix.Services;

public static partial class Donnees
{
    /// <summary>
    /// A request with no date sorts as DateTime.MinValue, so undated requests come last.
    /// </summary>
    public static List<DemandePrix> DemandesDuFournisseur(int tiersId) =>
        DemandesPrix.Where(d => d.TiersId == tiersId)
            .OrderByDescending(d => d.Date ?? DateTime.MinValue).ThenByDescending(d => d.Id).ToList();

    /// <summary>
    /// Ids with no matching responsable are dropped. The names are sorted and joined with ", ", and
    /// an empty input gives an empty string.
    /// </summary>
    public static string NomsResponsables(IEnumerable<int> ids) =>
        string.Join(", ", ids.Select(Responsable).OfType<Responsable>().Select(r => r.Nom).Order());

    public static List<NoteSuivi> NotesDeLAffaire(int affaireId) =>
        Notes.Where(n => n.AffaireId == affaireId)
             .OrderByDescending(n => n.Date).ThenByDescending(n => n.Id).ToList();

    public static List<NoteSuivi> NotesDuContact(int tiersId)
    {
        // The contact's affaire ids are collected into a set, so a note linked only to one of
        // those affaires is still listed. Each note appears once even if it matches both
        // conditions.
        var affaires = Affaires.Where(a => a.TiersId == tiersId).Select(a => a.Id).ToHashSet();
        return Notes.Where(n => n.TiersId == tiersId || n.AffaireId is int a && affaires.Contains(a))
            .OrderByDescending(n => n.Date).ThenByDescending(n => n.Id).ToList();
    }

    public static List<NoteSuivi> NotesDuResponsable(int responsableId) =>
        Notes.Where(n => n.ResponsableId == responsableId)
             .OrderByDescending(n => n.Date).ThenByDescending(n => n.Id).ToList();

    public static List<NoteSuivi> NotesDuChantier(int chantierId)
    {
        // This follows the same pattern as NotesDuContact, keyed on the chantier instead of the
        // contact.
        var affaires = Affaires.Where(a => a.ChantierId == chantierId).Select(a => a.Id).ToHashSet();
        return Notes.Where(n => n.ChantierId == chantierId || n.AffaireId is int a && affaires.Contains(a))
            .OrderByDescending(n => n.Date).ThenByDescending(n => n.Id).ToList();
    }

    public static List<Document> DocumentsDuContact(int tiersId)
    {
        // A document linked directly to the contact, or to one of the contact's affaires, is
        // listed once.
        var affaires = Affaires.Where(a => a.TiersId == tiersId).Select(a => a.Id).ToHashSet();
        return Documents.Where(d => d.TiersId == tiersId || d.AffaireId is int a && affaires.Contains(a))
            .OrderByDescending(d => d.Date).ThenByDescending(d => d.Id).ToList();
    }

    /// <summary>
    /// Returns null when no tiers has this id.
    /// </summary>
    public static int? CategorieDuTiers(int tiersId) => Tiers(tiersId)?.CategorieId;

    // Factures rattachées à une commande fournisseur.
    public static List<Document> FacturesDeCommande(int commandeId) =>
        Documents.Where(d => d.CommandeIds.Contains(commandeId)).OrderBy(d => d.Date).ToList();

    // Encaissements (sens client) ou paiements (sens fournisseur) d'une facture.
    public static decimal TotalRegle(int factureId, Sens sens) =>
        ReglementsPar.Facture[factureId].Sum(r => r.Sens == sens ? r.Montant : -r.Montant);


    public static Tiers NouveauTiers(bool fournisseur = false)
    {
        // The country defaults to the company's country, and the language follows from that
        // country.
        var tiers = new Tiers { Id = Stockage.NouvelId("tiers"), Fournisseur = fournisseur, Pays = ListePays.Code(Societe.Pays) };
        tiers.Langue = ListePays.LangueDe(tiers.Pays);
        TousLesTiers.Add(tiers);
        Signaler();
        return tiers;
    }

    public static void ReprendreRecurrence(Document? d)
    {
        // Only client invoices that pass EstNeuve pick up a recurrence. Every other document keeps
        // its current values.
        if (d == null || d.Type != TypeDocument.Facture || d.Sens != Sens.Client || !EstNeuve(d)) return;
        // The model is the latest other client invoice for the same non-zero tiers that has a
        // positive month interval and is not "Annulée". Date is compared first, then Id. With no
        // model, the recurrence is reset to no interval, day 1 and no end.
        var modele = Documents.Where(f => f != d && f is { Type: TypeDocument.Facture, Sens: Sens.Client }
            && f.RecurrenceMois is > 0 && f.TiersId == d.TiersId && f.TiersId != 0 && f.Statut != "Annulée")
            .MaxBy(f => (f.Date, f.Id));
        (d.RecurrenceMois, d.RecurrenceJour, d.RecurrenceFin) = modele != null
            ? (modele.RecurrenceMois, modele.RecurrenceJour, modele.RecurrenceFin)
            : (null, 1, null);
    }

    public static Document NouveauDocument(TypeDocument type, Sens sens, int tiersId = 0)
    {
        // Only client invoices are provisional and inherit the tiers' category. Invoices start as
        // "Émise" or "Reçue" depending on direction, and all other types start as "Brouillon". The
        // due date is today plus 30 days.
        var d = new Document
        {
            Id = Stockage.NouvelId("document"),
            Type = type, Sens = sens,
            Numero = ProchainNumero(type, sens),
            Provisoire = type == TypeDocument.Facture && sens == Sens.Client,
            TiersId = tiersId,
            CategorieId = type == TypeDocument.Facture && sens == Sens.Client ? CategorieDuTiers(tiersId) : null,
            Statut = type == TypeDocument.Facture
                ? (sens == Sens.Client ? "Émise" : "Reçue")
                : "Brouillon",
            Echeance = DateTime.Today.AddDays(30)
        };
        Documents.Add(d);
        Signaler();
        // This runs after the document is added to Documents, and ReprendreRecurrence excludes the
        // document itself with f != d.
        ReprendreRecurrence(d);
        return d;
    }

    public static Categorie NouvelleCategorie()
    {
        var cat = new Categorie { Id = Stockage.NouvelId("categorie") };
        Categories.Add(cat);
        Signaler();
        return cat;
    }

    public static Chantier NouveauChantier(TypeChantier type = TypeChantier.Client)
    {
        var c = new Chantier { Id = Stockage.NouvelId("chantier"), Type = type };
        Chantiers.Add(c);
        Signaler();
        return c;
    }


    // Déplace d'un nombre de jours ouvrés : samedi et dimanche ne comptent pas.
    public static DateTime JoursOuvres(DateTime depart, int jours)
    {
        // The time of day is dropped. For a Friday with jours = 1, Saturday and Sunday are skipped
        // and Monday is returned. If jours ≤ 0, the start date is returned unchanged.
        var date = depart.Date;
        while (jours > 0)
        {
            date = date.AddDays(1);
            if (date.DayOfWeek is not (DayOfWeek.Saturday or DayOfWeek.Sunday)) jours--;
        }
        return date;
    }

    public static DateTime DernierJourOuvre(DateTime mois)
    {
        // Starts from FacturesSociales.FinSs for that month and steps back over Saturday and
        // Sunday.
        var date = FacturesSociales.FinSs(mois);
        while (date.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday) date = date.AddDays(-1);
        return date;
    }


    public static NoteSuivi NouvelleNote(int? affaireId = null, int? tiersId = null, int? chantierId = null, int? responsableId = null)
    {
        // Exactly one target must be given: passing none, or two or more, throws.
        if (new[] { affaireId, tiersId, chantierId, responsableId }.Count(x => x.HasValue) != 1)
            throw new ArgumentException("Une action est rattachée à une affaire, un contact, un chantier ou un responsable.");

        // The default responsables are the given one, or the affaire's, or those of all the
        // contact's affaires without duplicates, or the chantier's gestionnaires. A target that is
        // not found gives an empty list.
        IEnumerable<int> responsables = responsableId is int r ? new[] { r }
            : affaireId is int a ? Affaire(a)?.ResponsableIds ?? []
            : tiersId is int t ? Affaires.Where(x => x.TiersId == t).SelectMany(x => x.ResponsableIds).Distinct()
            : Chantier(chantierId)?.Gestionnaires ?? [];

        var n = new NoteSuivi
        {
            Id = Stockage.NouvelId("note_suivi"),
            AffaireId = affaireId,
            TiersId = tiersId,
            ChantierId = chantierId,
            ResponsableId = responsableId,
            DateAction = JoursOuvres(DateTime.Today, 4),
            JoursAvertissement = Societe.JoursAvertissementDefaut,
            ResponsableIds = new ObservableCollection<int>(responsables)
        };
        Notes.Add(n);
        Signaler();
        return n;
    }


    // Avertissement destiné à l'utilisateur lorsqu'une action reste à une date déjà dépassée.
    public static string? QuestionDatePassee(NoteSuivi n, DateTime? dateEnregistree, DateTime aujourdhui)
    {
        // No warning is given for a closed note, a missing date, a date today or later, or a date
        // equal to the stored one. Example: today is the 10th and the action is dated the 8th. If
        // the stored date is the 9th, the warning is shown; if it is also the 8th, null is
        // returned.
        if (n.Cloturee || n.DateAction is not DateTime d || d.Date >= aujourdhui.Date
            || d.Date == dateEnregistree?.Date) return null;
        return Langues.F(T.Note_DatePassee, Impression.Date(d));
    }

    public static Responsable NouveauResponsable()
    {
        var r = new Responsable { Id = Stockage.NouvelId("responsable") };
        Responsables.Add(r);
        Signaler();
        return r;
    }

    public static Scenario NouveauScenario()
    {
        var sc = new Scenario { Id = Stockage.NouvelId("scenario") };
        Scenarios.Add(sc);
        Signaler();
        return sc;
    }

    public static OrigineContact NouvelleOrigine()
    {
        var o = new OrigineContact { Id = Stockage.NouvelId("origine_contact") };
        Origines.Add(o);
        Signaler();
        return o;
    }

    public static Planning NouveauPlanning(int salarieId, int chantierId, DateTime du, DateTime au)
    {
        // Both dates keep only their date part. Unlike the other factories, this one does not call
        // Signaler.
        var p = new Planning { Id = Stockage.NouvelId("planning"), SalarieId = salarieId, ChantierId = chantierId, Du = du.Date, Au = au.Date };
        Plannings.Add(p);
        return p;
    }

    // Le planning se termine au dernier jour donné ; la suite devient un bloc identique rattaché
    // au même salarié et au même chantier, qui reprend les heures de la période suivante.
    public static bool CouperPlanning(Planning p, DateTime dernierJour)
    {
        // The cut day must satisfy Du ≤ dernierJour < Au. Example: for a planning from the 1st to
        // the 10th, a cut on the 4th gives the 1st–4th and the 5th–10th, while a cut on the 10th
        // is refused.
        if (dernierJour.Date < p.Du.Date || dernierJour.Date >= p.Au.Date)
        {
            Fenetres.Informer(T.Inc_PlanningCoupe);
            return false;
        }

        var suite = NouveauPlanning(p.SalarieId, p.ChantierId, dernierJour.AddDays(1), p.Au);
        (suite.HeuresParJour, suite.WeekEnd, suite.Notes) = (p.HeuresParJour, p.WeekEnd, p.Notes);
        p.Au = dernierJour.Date;

        // Only hours dated after the cut move to the new planning. Undated hours stay, because
        // comparing a null date gives false.
        var heures = Heures.Where(h => h.PlanningId == p.Id && h.Date?.Date > dernierJour.Date).ToList();
        foreach (var h in heures) h.PlanningId = suite.Id;
        // The shortened planning, the new planning and the moved hours are saved in one call.
        return EnregistrerOuAnnuler([p, suite, .. heures]);
    }

    // Fusionne les plannings choisis dans un seul : leurs heures (reliées par PlanningId) le rejoignent,
    // leurs notes sont regroupées ; quand le bloc s'étend sur une même date des deux côtés, une ligne est écartée.
    public static bool FusionnerPlannings(Planning p, DateTime du, DateTime au, IReadOnlyList<Planning> autres)
    {
        p.Du = du;
        p.Au = au;
        // Notes are joined by newlines with p's notes first; empty and repeated notes are dropped.
        p.Notes = string.Join('\n', new[] { p }.Concat(autres).Select(x => x.Notes).Where(n => n.Length > 0).Distinct());

        var ids = autres.Select(x => x.Id).ToHashSet();
        // The set holds the dates already covered by p's own hours.
        var jours = Heures.Where(h => h.PlanningId == p.Id).Select(h => h.Date?.Date).ToHashSet();
        var heures = Heures.Where(h => h.PlanningId is int id && ids.Contains(id)).ToList();
        // HashSet.Add returns false for a date that is already present, so that row loses its
        // PlanningId. Example: p has the 3rd, another planning has the 3rd and the 4th; the 3rd is
        // detached and the 4th joins p. The first row seen for each date wins.
        foreach (var h in heures) h.PlanningId = jours.Add(h.Date?.Date) ? p.Id : null;
        // The save includes p and every reassigned row, including the detached ones.
        var enregistrement = new object[] { p }.Concat(heures).ToArray();
        try { Stockage.Enregistrer(SocieteId, enregistrement, Parent, PiecesEnAttente, autres); }
        catch (Exception ex)
        {
            // On failure, Remettre gets the same objects, the view is signalled and the error
            // message is shown. The other plannings stay in Plannings.
            Remettre(enregistrement);
            Signaler();
            Fenetres.Informer(Langues.F(T.Msg_RienEnregistre, Base.Message(ex)));
            return false;
        }

        // The merged plannings leave the in-memory list only after the save succeeds.
        foreach (var x in autres) Plannings.Remove(x);
        Enregistre?.Invoke(enregistrement);
        Signaler();
        return true;
    }
}
