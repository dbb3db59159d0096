using System;
using System.Collections.Generic;
using System.Linq;
using DalsaLix.Models;


namespace DalsaLix.Services;

public static class TableauDeBord
{
    /// <summary>
    /// Draft and cancelled invoices are left out of every customer figure.
    /// </summary>
    private static IEnumerable<Document> FacturesClients(IEnumerable<Document> documents) =>
        documents.Where(d => d.Type == TypeDocument.Facture && d.Sens == Sens.Client
                             && !d.Provisoire && d.Statut != "Annulée");

    /// <summary>Ce qui a déjà été encaissé sur la facture : tous ses règlements.</summary>
    private static decimal Paye(Document f, IEnumerable<Reglement> reglements) =>
        reglements.Where(r => r.FactureId == f.Id).Sum(r => r.Montant);

    /// <summary>
    /// The line's date is the due date, or the document date when there is none, matching the order
    /// used for sorting.
    /// </summary>
    private static Ligne DeFacture(Document f, decimal montant) =>
        new(f.Numero, f.Echeance ?? f.Date, f.NomTiers, f.Objet, montant, f);

    /// <summary>Ce qu'il reste à encaisser sur les factures clients, plus vieille échéance d'abord.</summary>
    public static List<Ligne> AEncaisser(IEnumerable<Document> documents,
        IEnumerable<Reglement> reglements) =>
        FacturesClients(documents)
            .Select(f => (f, Reste: f.TotalTTC - Paye(f, reglements)))
            .Where(x => x.Reste > 0.01m)
            .OrderBy(x => x.f.Echeance ?? x.f.Date)
            .Select(x => DeFacture(x.f, x.Reste))
            .ToList();

    /// <summary>
    /// The cast assumes every line came from AEncaisser, where Element is always a Document; a
    /// missing due date compares as false, so such an invoice is never overdue.
    /// </summary>
    public static List<Ligne> EnRetard(List<Ligne> aEncaisser, DateTime aujourdhui) =>
        aEncaisser.Where(l => ((Document)l.Element).Echeance < aujourdhui).ToList();

    /// <summary>Ce qu'il reste à payer aux fournisseurs et qui tombe dans les jours à venir,
    /// d'après l'échéance de la facture, ou sa date à défaut.</summary>
    public static List<Ligne> APayer(IEnumerable<Document> documents,
        IEnumerable<Commande> commandes, IEnumerable<Reglement> reglements,
        DateTime aujourdhui, int jours) =>
        ResteFournisseurs(documents, commandes, reglements)
            .Where(x => (x.Item1.Echeance ?? x.Item1.Date) is { } e
                        && e <= aujourdhui.AddDays(jours))
            .Select(x => DeFacture(x.Item1, x.Item2))
            .ToList();

    /// <summary>Ce qu'il reste à payer aux fournisseurs, facture par facture :
    /// la facture reçue moins ses règlements. Une facture logée sur des commandes
    /// toutes réglées n'en fait plus partie.</summary>
    public static List<(Document, decimal)> ResteFournisseurs(IEnumerable<Document> documents,
        IEnumerable<Commande> commandes, IEnumerable<Reglement> reglements)
    {
        // The inputs are materialised once because CommandesReglees and ResteCommande walk them
        // again for every invoice.
        var docs = documents.ToList();
        var cmds = commandes.ToList();
        var regs = reglements.ToList();
        // An invoice with no linked order is never treated as covered by its orders.
        bool CommandesReglees(Document f) =>
            f.CommandeIds.Count > 0 && f.CommandeIds.All(id =>
            {
                var cmd = cmds.FirstOrDefault(c => c.Id == id);
                // A linked order that cannot be found counts as settled, so an invoice whose
                // orders are all missing or paid within a cent drops out of the amounts owed.
                return cmd == null || Donnees.ResteCommande(cmd, cmds, docs, regs) <= 0.01m;
            });
        return docs
            .Where(d => d.Type == TypeDocument.Facture && d.Sens == Sens.Fournisseur)
            .Select(f => (f, f.TotalTTC - Paye(f, regs)))
            .Where(x => x.Item2 > 0.01m && !CommandesReglees(x.Item1))
            .OrderBy(x => x.Item1.Echeance ?? x.Item1.Date)
            .ToList();
    }

    /// <summary>Les mouvements bancaires qui attendent encore qu'on les affecte :
    /// il leur reste un montant à affecter et ils n'ont pas été classés.
    /// Le plus récent d'abord.</summary>
    public static List<Ligne> NonRapproches(IEnumerable<MouvementBancaire> mouvements) =>
        mouvements.Where(m => m.ResteAAffecter > 0.01m && m.Classement == "")
            .OrderByDescending(m => m.Date)
            .Select(m => new Ligne(m.Reference, m.Date, m.Compte, m.Libelle, m.Montant, m))
            .ToList();

    /// <summary>Les factures clients émises dans le mois de la date indiquée. Le montant est le HT.</summary>
    public static List<Ligne> FactureDuMois(IEnumerable<Document> documents, DateTime jour) =>
        FacturesClients(documents)
            .Where(d => d.Date?.Year == jour.Year && d.Date?.Month == jour.Month)
            .OrderBy(d => d.Date)
            .Select(f => new Ligne(f.Numero, f.Date, f.NomTiers, f.Objet, f.TotalHT, f))
            .ToList();

    /// <summary>Les devis envoyés depuis plus de jours jours sans suite.
    /// Le montant est le HT.</summary>
    public static List<Ligne> DevisARelancer(IEnumerable<Document> documents,
        DateTime aujourdhui, int jours) =>
        documents.Where(d => d.Type == TypeDocument.Devis && d.Statut == "Envoyé"
                             && d.Date < aujourdhui.AddDays(-jours))
            .OrderBy(d => d.Date)
            .Select(d => new Ligne(d.Numero, d.Date, d.NomTiers, d.Objet, d.TotalHT, d))
            .ToList();

    /// <summary>La marge de chaque chantier ouvert, hors frais généraux,
    /// la plus faible marge prévue d'abord.
    /// <paramref name="client"/> donne le nom du client affiché.</summary>
    public static List<MargeChantier> Marges(IEnumerable<Chantier> chantiers,
        IEnumerable<Commande> commandes, IEnumerable<Document> documents,
        IEnumerable<Reglement> reglements, IEnumerable<Categorie> categories,
        IEnumerable<HeuresChantier> heures, Func<Chantier, string> client,
        IEnumerable<PosteBudget>? budgets = null)
    {
        var cmds = commandes.ToList(); var docs = documents.ToList();
        var regs = reglements.ToList(); var cats = categories.ToList(); var hrs = heures.ToList();
        // Sans catégorie de main-d'œuvre, le coût des heures ne sort par aucune ligne :
        // on le compte en plus.
        var sansCategorieMo = !cats.Any(c => c.MainOeuvre);
        return chantiers.Where(c => c.Ouvert && !c.EstFraisGeneraux)
            .Select(ch =>
            {
                var lignes = Depenses.ParCategorie(ch, cmds, docs, regs, cats, hrs);
                var heuresCout = hrs.Where(h => h.ChantierId == ch.Id).Sum(h => h.Cout);
                // When a labour category exists, ParCategorie already puts the hours into
                // DepenseHT, so they are taken back out here to avoid counting them twice
                // alongside the separate Heures figure; with no such category nothing is
                // subtracted.
                var dejaDansCats = sansCategorieMo ? 0 : heuresCout;
                // Chantier interne sans catégorie de main-d'œuvre : les heures y entrent comme une ligne de plus.
                if (ch.EstInterne && sansCategorieMo && heuresCout != 0)
                    lignes.Add(new Depenses.LigneCategorie(T.Chantier_MainOeuvre, heuresCout, heuresCout, 0, 0, 0, 0)
                               { DepenseTTC = heuresCout, DepenseHT = heuresCout });
                // Non-internal sites take the planned figure from the category budgets and always
                // compare HT spending.
                if (!ch.EstInterne)
                {
                    // On compare ce que le chantier a coûté au budget prévu.
                    var depense = lignes.Sum(l => l.DepenseHT);
                    var prevu = lignes.Sum(l => l.BudgetHT);
                    return new MargeChantier(ch, ch.Nom, client(ch), prevu,
                        lignes.Sum(l => l.FactureClientHT), depense - dejaDansCats, heuresCout);
                }
                var postes = BudgetChantier.Postes(ch, budgets ?? Array.Empty<PosteBudget>(), lignes, cats);
                var finale = BudgetChantier.MargeFinale(ch, postes);
                // Internal sites compare against the planned sale price rather than the summed
                // budget lines, and count spending HT only when the VAT is recoverable, TTC
                // otherwise; the hours are removed because they travel in their own column.
                return new MargeChantier(ch, ch.Nom, client(ch), ch.PrixVentePrevu ?? 0,
                    lignes.Sum(l => l.FactureClientHT),
                    (ch.TvaRecuperable ? lignes.Sum(l => l.DepenseHT) : lignes.Sum(l => l.DepenseTTC))
                        - heuresCout, heuresCout) { MargeFinale = finale };
            })
            .OrderBy(m => m.MargePrevue).ToList();
    }

    /// <summary>Le total des marges : une ligne sans chantier.</summary>
    public static MargeChantier Total(List<MargeChantier> marges, string nom) => new(null!, nom, "",
        marges.Sum(m => m.Prevu), marges.Sum(m => m.FactureHT), marges.Sum(m => m.Depense), marges.Sum(m => m.Heures));

    /// <summary>Une ligne du tableau de bord : d'où elle vient (le document ou le mouvement bancaire),
    /// l'échéance, le montant.</summary>
    public record Ligne(string Numero, DateTime? Date, string Tiers, string Libelle,
                        decimal Montant, object Element);

    /// <summary>La marge d'un chantier, ou le total quand il n'y a pas de chantier.</summary>
    public record MargeChantier(Chantier? Chantier, string Nom, string Client,
                                decimal Prevu, decimal FactureHT, decimal Depense, decimal Heures) : ILigneTotal
    {
        public bool EstTotal => Chantier == null;
        /// <summary>
        /// The margin counts only what was invoiced: FactureHT minus spending minus hours, so with
        /// 500 invoiced, 200 spent and 100 of hours the margin is 200.
        /// </summary>
        public decimal Marge => FactureHT - Depense - Heures;
        /// <summary>
        /// The rate is left null when nothing is invoiced, avoiding a division by zero; example:
        /// 200 margin on 500 invoiced gives 40.0.
        /// </summary>
        public decimal? Taux => FactureHT == 0 ? null : Math.Round(Marge / FactureHT * 100, 1);
        public bool Negative => Marge < 0;

        /// <summary>La marge prévue : le prévu moins les dépenses et les heures.</summary>
        public decimal MargePrevue => Prevu - Depense - Heures;
        public bool NegativePrevue => MargePrevue < 0;

        /// <summary>La marge finale, calculée d'après les postes du budget quand elle est connue.</summary>
        public decimal? MargeFinale { get; init; }
        /// <summary>
        /// A null MargeFinale compares as false, so an unknown final margin is never shown as
        /// negative.
        /// </summary>
        public bool NegativeFinale => MargeFinale < 0;
    }

    /// <summary>Contrôle rapide des calculs du tableau de bord.</summary>
    public static void AutoTest()
    {
        var jour = new DateTime(2026, 11, 12);
        var encours = new List<Document>
        {
            Doc(1, TypeDocument.Facture, Sens.Client, 1000, echeance: jour.AddDays(-5)),
            Doc(2, TypeDocument.Facture, Sens.Client, 500, echeance: jour.AddDays(10)),
            Doc(3, TypeDocument.Facture, Sens.Client, 999, "Annulée"),
            Doc(4, TypeDocument.Facture, Sens.Client, 200, date: jour.AddMonths(-1)),
            Doc(5, TypeDocument.Facture, Sens.Fournisseur, 100, echeance: jour.AddDays(20)),
            Doc(6, TypeDocument.Facture, Sens.Fournisseur, 100, echeance: jour.AddDays(3)),
            // Facture fournisseur logée sur son bon : ne doit plus compter.
            Doc(7, TypeDocument.Facture, Sens.Fournisseur, 100, echeance: jour, cmd: [1]),
            // Devis envoyés il y a 40 et 10 jours.
            Doc(8, TypeDocument.Devis, Sens.Client, 300, "Envoyé", date: jour.AddDays(-40)),
            Doc(9, TypeDocument.Devis, Sens.Client, 300, "Envoyé", date: jour.AddDays(-10)),
        };
        // The order is 100 HT at 21 %, i.e. 121, fully settled below, so invoice 7 linked to it no
        // longer counts as owed.
        var commandes = new List<Commande> { new() { Id = 1, MontantHT = 100, TauxTva = 21 } };
        var reglements = new List<Reglement>
        {
            new() { FactureId = 2, Montant = 302.50m },   // la moitié de 605 → 302,50 à encaisser
            new() { FactureId = 4, Montant = 242 },        // tout est payé
            new() { CommandeId = 1, Montant = 121 },       // le reste de la commande est réglé
        };
        AEncaisser(encours, reglements);
        // With a 15-day window, supplier invoice 6 due in 3 days is included while invoice 5 due
        // in 20 days is not.
        APayer(encours, commandes, reglements, jour, 15);

        // La marge : facturé − dépenses − heures, par chantier et au total.
        var lot = new List<MargeChantier>
        {
            new(null!, "A", "", 1000, 500, 200, 100),
            new(null!, "B", "", 0, 100, 150, 0),
        };
        Total(lot, "Total");

        // Chantier interne avec une commande directe.
        var chantiers = new List<Chantier>
        {
            new() { Id = 5, Type = TypeChantier.Interne, PrixVentePrevu = (decimal)1000 },
        };
        Marges(chantiers, new List<Commande> { new() { Id = 9, MontantHT = 100, TauxTva = 21, ChantierId = 5 } },
               [], [], [], [], _ => "").Single();
        // Sans catégorie « main-d'œuvre » désignée : les heures sont quand même comptées.
        chantiers[0].TvaRecuperable = true;
        var autre = new Chantier { Id = 6 };
        var heuresAutre = new List<HeuresChantier> { new() { ChantierId = 6, Heures = 20, TauxHoraire = 25 } };
        var commandesAutre = new[] { new Commande { Id = 10, MontantHT = 100, TauxTva = 21, ChantierId = 6 } };
        // Running the same site with no category and then with a labour category checks that the
        // 20 h × 25 = 500 of hours is counted once either way.
        foreach (var cats in new List<Categorie>[] { [], [new() { Id = 1, Nom = "MO", MainOeuvre = true }] })
            Marges(new[] { autre }, commandesAutre, [], [], cats, heuresAutre, _ => "").Single();

        Document Doc(int id, TypeDocument type, Sens sens, decimal ht, string statut = "Émise",
                     DateTime? date = null, DateTime? echeance = null, params int[] cmd) => new()
        {
            Id = id, Type = type, Sens = sens, Statut = statut, Date = date ?? jour, Echeance = echeance,
            CommandeIds = cmd.ToList(),
            Lignes = new() { new Models.Ligne { Quantite = 1, PrixUnitaire = ht, TauxTva = 21 } },
        };
    }
}
