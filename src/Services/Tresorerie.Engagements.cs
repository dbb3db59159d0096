using DalsaLix.Models;

namespace DalsaLix.Services;

public static partial class Tresorerie
{
    // --- Les engagements fournisseurs d'un chantier --------------
    //
    // Ce que le chantier engage chez les fournisseurs : ses commandes
    // et les factures non annulees qui lui sont rattachees ou qui
    // citent l'une de ces commandes.
    // Une commande ne compte qu'une fois : celle qu'une facture
    // cite n'est pas reprise a part.

    private static decimal Engagements(int chantierId, Sources s)
    {
        // The orders must be materialised first, since the invoice filter scans them once per
        // cited id.
        var commandes = s.Commandes.Where(c => c.ChantierId == chantierId).ToList();
        // An invoice counts if it is tied to the site, or if it cites one of the site's orders
        // while being attached elsewhere. Only supplier invoices that are not cancelled are kept;
        // the status is matched by exact text.
        var factures = s.Documents.Where(f =>
            f.Type == TypeDocument.Facture && f.Sens == Sens.Fournisseur
            && f.Statut != "Annulée"
            && (f.ChantierId == chantierId
                || f.CommandeIds.Any(id => commandes.Any(c => c.Id == id)))).ToList();
        // An order cited by any kept invoice is left out of the order total below, so its amount
        // is counted once, through the invoice. An invoice with no cited orders adds nothing to
        // this set.
        var citees = factures.SelectMany(f => f.CommandeIds).ToHashSet();
        // Example: orders 1 (500) and 2 (300), one invoice of 520 citing order 1. The total is 520
        // + 300 = 820, not 1320.
        return factures.Sum(f => f.TotalTTC)
            + commandes.Where(c => !citees.Contains(c.Id)).Sum(c => c.TotalTTC);
    }

    // La plus tardive des deux dates.
    internal static DateTime PlusTard(DateTime a, DateTime b)
        => a > b ? a : b;

    // Un devis client d'un seul montant, et son affaire avec
    // l'échéancier donné : un devis accepté signe l'affaire. L'affaire
    // remplace celle de même numéro.
    private static Document Signer(int id, string statut, decimal ttc,
        EtapePaiement[] etapes, List<Affaire> affaires)
    {
        // Signing amount, signing date and validated quote are set only for an accepted quote; any
        // other status leaves them null and the affair not started.
        var affaire = new Affaire { Id = id,
            Etape = statut == "Accepté"
                ? EtapeAffaire.Signee : EtapeAffaire.DevisEnvoye,
            Echeancier = new System.Collections.ObjectModel.ObservableCollection<EtapePaiement>(etapes),
            MontantSigne = statut == "Accepté" ? ttc : null,
            DateSignature = statut == "Accepté"
                ? new DateTime(2026, 10, 1) : null,
            DevisValideId = statut == "Accepté" ? id : null };
        // Removing first keeps at most one affair per id, so the Single lookup in AffaireDe does
        // not throw when the same id is signed twice.
        affaires.RemoveAll(a => a.Id == id);
        affaires.Add(affaire);
        return new Document
        {
            Id = id, AffaireId = id, Type = TypeDocument.Devis,
            Sens = Sens.Client, Statut = statut,
            Date = new DateTime(2026, 10, 1),
            Lignes = [new Ligne { Quantite = 1, PrixUnitaire = ttc, TauxTva = 0 }],
        };
    }

    // L'affaire d'un document.
    private static Affaire AffaireDe(Document d, List<Affaire> affaires)
        => affaires.Single(a => a.Id == d.AffaireId);

    internal static EtapePaiement Etape(decimal pourcentage, EvenementPaiement evenement, int delai = 0)
        => new() { Pourcentage = pourcentage, Evenement = evenement, DelaiJours = delai };

    // Des sources de trésorerie réduites aux documents, règlements,
    // plannings et échéancier donnés, avec les affaires en cours :
    // le reste est vide.
    private static Sources Source(List<Affaire> affaires, List<Document> documents,
        List<Reglement>? reglements = null, List<Planning>? plannings = null,
        List<EtapePaiement>? defaut = null)
        => new(
            documents, reglements ?? new List<Reglement>(),
            new List<Commande>(), new List<BulletinSalaire>(),
            new List<Salarie>(), new List<Tiers>(), plannings ?? new List<Planning>(),
            new List<SoldeBancaire>(), defaut ?? new List<EtapePaiement>(),
            null, affaires, null);

    // Les recettes de la période, réduites à leurs dates et montants :
    // factures clients et acomptes.
    private static List<(DateTime Date, decimal Montant)> RecettesClients(
        Sources s, DateTime depart, DateTime? fin)
        => Recettes(s, depart, fin ?? DateTime.MaxValue)
            .Where(m => m.Rubrique is Rubrique.FacturesClients or Rubrique.DevisAcceptes)
            .Select(m => (m.Date, m.Montant)).ToList();

    // Les recettes de factures clients qui restent prévues quand
    // l'acompte est réglé de 3000 à la date donnée.
    private static decimal ResteAEncaisser(DateTime date, Document acompte,
        List<Affaire> affaires, DateTime depart, DateTime? fin)
    {
        // The payment targets invoice 11 whatever the id of the deposit document passed in, so the
        // deposit must carry that id for the payment to match it.
        var encaisse = new Reglement { FactureId = 11, Montant = 3000, Date = date };
        // Only the deposit document and this single payment feed the sources. Every other list is
        // empty.
        return Recettes(Source(affaires, [acompte], [encaisse]), depart, fin ?? DateTime.MaxValue)
            .Where(m => m.Rubrique == Rubrique.FacturesClients)
            .Sum(m => m.Montant);
    }

    // Le total des mouvements prévus au 20 novembre 2026 quand un solde
    // bancaire du compte est saisi ce jour-là et la facture réglée de 50.
    private static decimal Soldes(string compte, Document facture)
    {
        // The payment targets invoice 80, so the invoice passed in must carry that id for the
        // payment to apply.
        var reglement = new Reglement
        {
            FactureId = 80, Montant = 50, Date = new DateTime(2026, 11, 20),
        };
        // Chantiers, affairs and taxes are null here rather than empty lists.
        var sources = new Sources(
            [facture], [reglement],
            new List<Commande>(), new List<BulletinSalaire>(),
            new List<Salarie>(), new List<Tiers>(), new List<Planning>(),
            [new SoldeBancaire(compte, new DateTime(2026, 11, 20), 1000)],
            new List<EtapePaiement>(), null, null, null);
        // Only movements dated exactly on the balance day are summed. With no end date, later
        // movements are computed but then ignored.
        return Calculer(sources, new DateTime(2026, 11, 20), null, false)
            .Mouvements.Where(m => m.Date == new DateTime(2026, 11, 20))
            .Sum(m => m.Montant);
    }

    /// <summary>
    /// Every invoice built here is a received supplier invoice with a single line at zero VAT, so
    /// its total including tax equals the amount given.
    /// </summary>
    internal static Document Facture(int id, int tiers, DateTime date, decimal ttc, params int[] commandes)
        => new()
        {
            Id = id, Type = TypeDocument.Facture, Sens = Sens.Fournisseur,
            Statut = "Reçue", TiersId = tiers, Date = date,
            CommandeIds = commandes.ToList(),
            Lignes = [new Ligne { Quantite = 1, PrixUnitaire = ttc, TauxTva = 0 }],
        };

    // Une facture fournisseur récurrente, avec sa fin de contrat
    // éventuelle.
    internal static Document Recurrente(int id, int tiers, DateTime date, decimal ttc,
        int mois, int jour, DateTime? finContrat = null)
    {
        // The recurrence is laid over a plain supplier invoice, so it keeps that invoice's date,
        // supplier and amount.
        var facture = Facture(id, tiers, date, ttc);
        facture.RecurrenceMois = mois;
        facture.RecurrenceJour = jour;
        facture.RecurrenceFin = finContrat;
        return facture;
    }

    /// <summary>
    /// All three payslips belong to employee 4; only the June 2026 net pay varies with the
    /// argument.
    /// </summary>
    internal static List<BulletinSalaire> Bulletins(decimal juin2026) => new()
        {
            new() { Id = 20, SalarieId = 4, Periode = new(2025, 12, 1),
                    PagaExtra = true, NetAPayer = 1400 },
            new() { Id = 21, SalarieId = 4, Periode = new(2026, 6, 1),
                    PagaExtra = true, NetAPayer = juin2026 },
            new() { Id = 22, SalarieId = 4, Periode = new(2026, 10, 1),
                    NetAPayer = 1800 },
        };

    /// <summary>
    /// The payment targets payslip 3, which is not among the payslips built by Bulletins.
    /// </summary>
    internal static Reglement Reglement(DateTime date, int? mouvement = null)
        => new()
        {
            BulletinId = 3, Montant = 1600, Date = date, MouvementId = mouvement,
        };

    /// <summary>
    /// The invoice points to quote 60 and affair 60, so an affair with id 60 must exist in the list
    /// given to any AffaireDe lookup.
    /// </summary>
    internal static Document FactureDevis(int id, decimal ttc)
        => new()
        {
            Id = id, Type = TypeDocument.Facture, Sens = Sens.Client,
            Statut = "Émise", DevisOrigineId = 60, AffaireId = 60,
            Lignes = [new Ligne { Quantite = 1, PrixUnitaire = ttc, TauxTva = 0 }],
        };

    public record MouvementPrevu(
        DateTime Date,
        Rubrique Rubrique,
        string Libelle,
        string Tiers,
        decimal Montant,
        string Remarque,
        object Element,
        EvenementPaiement? Evenement = null,
        MouvementPrevu? AvantRetard = null,
        decimal PayeNonRapproche = 0m);
}
