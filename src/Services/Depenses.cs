using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// Ventilation des dépenses par catégorie de budget.
///
/// Une commande porte une <see cref="Commande.CategorieId"/>. Une facture fournisseur se ventile
/// entre plusieurs commandes (<see cref="Document.CommandeIds"/>) : chacune y contribue dans sa
/// catégorie, au prorata de sa part de la facture.
/// </summary>
public static class Depenses
{
    /// <summary>Le nom de la catégorie "qui n'appartient à aucune catégorie".</summary>
    public const string SansCategorie = "Sans catégorie";

    /// <summary>Ce qui a été réglé sur une commande : les règlements faits sur la commande, plus
    /// la part de la commande dans les règlements de ses factures.</summary>
    public static decimal RegleCommande(Commande c, IEnumerable<Commande> commandes,
                                        IEnumerable<Document> documents,
                                        IEnumerable<Reglement> reglements)
    {
        // The payments are materialised once because they are read twice.
        var regs = reglements.ToList();
        // A payment made on an invoice counts toward this order only for the order's share of that
        // invoice, as computed by Donnees.MontantFacture. A deposit of this order passed to the
        // invoice keeps its CommandeId and is already counted below.
        decimal facture = Donnees.MontantFacture(c, commandes, documents,
                                                 f => regs.Where(r => r.FactureId == f.Id && r.CommandeId != c.Id).Sum(r => r.Montant));
        return regs.Where(r => r.CommandeId == c.Id).Sum(r => r.Montant) + facture;
    }

    /// <summary>Encore dû sur une commande : le plus élevé du montant de la commande et de ses
    /// factures, moins ce qui a été réglé.</summary>
    public static decimal ResteARegler(Commande c, IEnumerable<Commande> commandes,
                                       IEnumerable<Document> documents,
                                       IEnumerable<Reglement> reglements)
    {
        // The amount due is the larger of the order and its invoices. Ordering 1000 and being
        // invoiced 1100 leaves 1100 to pay, minus payments.
        decimal aPayer = Math.Max(c.TotalTTC,
                                  Donnees.MontantFacture(c, commandes, documents, d => d.TotalTTC));
        return aPayer - RegleCommande(c, commandes, documents, reglements);
    }

    /// <summary>La catégorie sous laquelle une facture est engagée : celle de la première de ses
    /// commandes qu'on connaît. Null s'il n'y en a aucune.</summary>
    public static int? CategorieDeCommande(Document f, IEnumerable<Commande> commandes)
    {
        // Order ids are tried in the invoice's order, and the first one found among commandes
        // gives the category. That category can itself be null.
        var premiere = f.CommandeIds.Select(id => commandes.FirstOrDefault(c => c.Id == id))
                                    .FirstOrDefault(c => c != null);
        return premiere?.CategorieId;
    }

    /// <summary>Répartition d'un document sur les catégories : part de chacune dans son total HT.
    ///
    /// Une ligne sans catégorie prend celle du document, à défaut <paramref name="defaut"/>, et à
    /// défaut encore, pour un document fournisseur, la catégorie du fournisseur. Un document sans
    /// montant tombe en entier dans cette catégorie-là.</summary>
    public static List<(int? categorie, decimal part)> PartsParCategorie(Document f, int? defaut = null)
    {
        // Fallback order for the category is the document, then defaut, then for a supplier
        // document the supplier's category. It may end up null.
        int? duDocument = f.CategorieId ?? defaut ??
                          (f.Sens == Sens.Fournisseur ? Donnees.Tiers(f.TiersId)?.CategorieId : null);
        decimal total = f.Lignes.Sum(l => l.TotalHT);
        // A zero total cannot be split proportionally; dividing by it would throw. The whole
        // document goes to one share of 1.
        if (total == 0) return [(duDocument, 1m)];
        // Shares are fractions of the HT total. Lines 700 in 100 and 300 in 300 give 0.7 and 0.3.
        // Negative lines can push a share past 1.
        return f.Lignes
            .GroupBy(l => l.CategorieId ?? duDocument)
            .Select(g => (g.Key, g.Sum(l => l.TotalHT) / total)).ToList();
    }

    /// <summary>Le budget d'un devis par catégorie, au HT de ses lignes ventilées. Une part sans
    /// catégorie prend celle du devis. La catégorie de main d'œuvre porte en plus
    /// <see cref="LigneBudget.Marge"/>, la marge sur la main d'œuvre du devis.
    /// "Sans catégorie" vient en dernier.</summary>
    public static List<LigneBudget> BudgetDevis(Document d, IEnumerable<Categorie> categories)
    {
        var noms = categories.ToDictionary(c => c.Id, c => c.Nom);
        static string Nom(Dictionary<int, string> noms, int? cat, int? defaut)
            => (cat ?? defaut) is int i && noms.TryGetValue(i, out var n) ? n : SansCategorie;

        int? mainOeuvreId = categories.FirstOrDefault(c => c.MainOeuvre)?.Id;
        bool avecMainOeuvre = d.Lignes.Any(l => l.MainOeuvre.Count > 0);
        // Labour margin is the rounded (Vente - Revient) times the line quantity, summed over
        // every labour detail of every line.
        decimal marge = d.Lignes.Sum(l => l.MainOeuvre.Sum(m => Calculs.Arrondi((m.Vente - m.Revient) * l.Quantite)));
        return d.Lignes
            .SelectMany(l => l.PartsParCategorie(mainOeuvreId))
            .GroupBy(p => Nom(noms, p.Categorie, d.CategorieId))
            .Select(g => new LigneBudget(g.Key, g.Sum(p => p.Montant),
                                         avecMainOeuvre && g.Key == Nom(noms, mainOeuvreId, d.CategorieId) ? marge : null))
            .Where(l => l.BudgetHT != 0)
            .OrderBy(l => l.Categorie == SansCategorie).ThenBy(l => l.Categorie)
            .ToList();
    }

    /// <summary>Une catégorie du tableau des dépenses d'un chantier : l'engagé, le facturé, le
    /// réglé et le reste, puis le budget, le facturé au client et la dépense réelle.</summary>
    public record LigneCategorie(string Categorie, decimal EngageHT, decimal EngageTTC,
                                 decimal HT, decimal TTC, decimal Regle, decimal Reste) : ILigneTotal
    {
        public bool EstTotal { get; init; }

        /// <summary>Le budget de la catégorie, au HT : les lignes des devis client du chantier.</summary>
        public decimal BudgetHT { get; init; }

        /// <summary>Ce qui a été facturé au client sous cette catégorie, hors factures provisoires
        /// ou annulées.</summary>
        public decimal FactureClientHT { get; init; }

        /// <summary>Ce qui a été dépensé pour faire le travail : les factures fournisseurs, ce qui
        /// reste à facturer sur les commandes, et le coût des heures. C'est ce qui se compare au
        /// budget.</summary>
        public decimal DepenseHT { get; init; }

        /// <summary>La même dépense, au TTC.</summary>
        public decimal DepenseTTC { get; init; }

        public decimal EcartHT => BudgetHT - DepenseHT;
        /// <summary>
        /// A negative gap means spending is over budget. A gap of exactly zero does not count as
        /// overrun.
        /// </summary>
        public bool EnDepassement => EcartHT < 0;

        public decimal? BudgetTTC { get; init; }
        /// <summary>
        /// BudgetTTC is null unless set, and then EcartTTC is null and EnDepassementTTC is false.
        /// </summary>
        public decimal? EcartTTC => BudgetTTC - DepenseTTC;
        public bool EnDepassementTTC => EcartTTC < 0;
        public decimal? ResteADepenser { get; init; }

        /// <summary>Les commandes de cette catégorie dans le chantier.</summary>
        public List<Commande> Commandes { get; init; } = [];
        /// <summary>Les factures dont au moins une part tombe dans cette catégorie.</summary>
        public List<Document> Factures { get; init; } = [];
        /// <summary>Les heures passées sur le chantier, comptées dans cette catégorie.</summary>
        public List<HeuresChantier> Heures { get; init; } = [];
        public bool ACommandes => Commandes.Count > 0;
        public bool AFactures => Factures.Count > 0;
        public bool AHeures => Heures.Count > 0;
        public bool ADetail => ACommandes || AFactures || AHeures;
    }

    /// <summary>Une catégorie du budget d'un devis, avec la marge sur la main d'œuvre pour la
    /// catégorie de main d'œuvre.</summary>
    public record LigneBudget(string Categorie, decimal BudgetHT, decimal? Marge = null) : ILigneTotal
    {
        public bool EstTotal { get; init; }
    }

    /// <summary>Ce qu'une catégorie a engagé (commandes) et dépensé (factures fournisseurs) sur une année.</summary>
    public record DepensesAnnee(decimal CommandeHT, decimal CommandeTTC, decimal FactureHT, decimal FactureTTC);

    sealed class Cumul
    {
        public readonly List<Commande> Commandes = [];
        public readonly List<Document> Factures = [];
        public readonly List<HeuresChantier> Heures = [];
        public decimal EngageHT, EngageTTC, HT, TTC, Regle, Reste, BudgetHT, FactureClientHT, DepenseHT, DepenseTTC;
        /// <summary>
        /// DepenseTTC is not checked here. A row whose only nonzero value is DepenseTTC still
        /// counts as empty.
        /// </summary>
        public bool Vide => EngageHT == 0 && EngageTTC == 0 && HT == 0 && TTC == 0 && Regle == 0 && Reste == 0
                            && BudgetHT == 0 && FactureClientHT == 0 && DepenseHT == 0 && Heures.Count == 0;
    }

    /// <summary>Ce qu'une catégorie a engagé et dépensé sur une année : les commandes de la
    /// catégorie passées cette année-là, et la part dans la catégorie des factures fournisseurs de
    /// l'année, ventilées à défaut sous la catégorie de leur commande.</summary>
    public static DepensesAnnee ParAnnee(int categorieId, int annee,
                                         IEnumerable<Commande> commandes, IEnumerable<Document> documents)
    {
        var toutes = commandes.ToList();
        // Undated orders and documents never match a year.
        var engagees = toutes.Where(x => x.CategorieId == categorieId && x.Date?.Year == annee).ToList();
        var dep = documents
            .Where(d => d.Date?.Year == annee && d.Type == TypeDocument.Facture && d.Sens == Sens.Fournisseur)
            .Select(d => (d, part: PartsParCategorie(d, CategorieDeCommande(d, toutes))
                                    .Where(p => p.categorie == categorieId).Sum(p => p.part)))
            .Where(x => x.part != 0).ToList();
        return new DepensesAnnee(engagees.Sum(x => x.MontantHT), engagees.Sum(x => x.TotalTTC),
                                 dep.Sum(x => Calculs.Arrondi(x.d.TotalHT * x.part)),
                                 dep.Sum(x => Calculs.Arrondi(x.d.TotalTTC * x.part)));
    }

    /// <summary>Les années où une commande ou un document a été daté, plus l'année en cours — pour
    /// ne lister que celles-là.</summary>
    public static List<int> Annees(IEnumerable<Commande> commandes, IEnumerable<Document> documents)
        => commandes.Select(c => c.Date?.Year).Concat(documents.Select(d => d.Date?.Year))
                    .OfType<int>().Append(DateTime.Today.Year).Distinct().OrderDescending().ToList();

    /// <summary>Les chantiers qu'on peut viser depuis une commande : ouverts, et le sien s'il
    /// l'est déjà.</summary>
    public static List<Chantier> ChantiersPourCommande(IEnumerable<Chantier> chantiers, int? actuel)
        => chantiers.Where(c => c.Id == actuel || c.Ouvert).OrderBy(c => c.NomAvecClient, StringComparer.CurrentCultureIgnoreCase).ToList();

    /// <summary>Les chantiers qui ne sont pas des chantiers client, par nom.</summary>
    public static List<Chantier> ChantiersFraisGeneraux(IEnumerable<Chantier> chantiers)
        => chantiers.Where(c => !c.EstClient).OrderBy(c => c.Nom).ToList();

    /// <summary>Le budget, l'engagé et la dépense d'un chantier, par catégorie.
    ///
    /// <paramref name="categories"/> vient de l'appelant.
    /// - une facture fournisseur portée par le chantier sans passer par une de ses commandes
    ///   engage ce qu'elle coûte ;
    /// - une commande du chantier engage son montant ; ses factures s'y ventilent au prorata, et
    ///   ce qui n'en est pas encore facturé compte dans la dépense et dans le reste ;
    /// - les devis client du chantier font le budget, ses factures client émises le facturé au client ;
    /// - les heures du chantier comptent à leur coût sous la catégorie de main d'œuvre ;
    /// - un chantier interne y ajoute, en tête, son prix d'achat.
    /// "Sans catégorie" vient après les autres catégories.</summary>
    public static List<LigneCategorie> ParCategorie(Chantier ch, IEnumerable<Commande> commandes,
                                                    IEnumerable<Document> documents,
                                                    IEnumerable<Reglement> reglements,
                                                    IEnumerable<Categorie> categories,
                                                    IEnumerable<HeuresChantier> heures)
    {
        var cmds = commandes.ToList(); var docs = documents.ToList(); var regs = reglements.ToList();
        var cats = categories.ToList();
        var noms = cats.ToDictionary(c => c.Id, c => c.Nom);
        var cumuls = new Dictionary<string, Cumul>();
        Cumul cum(int? categorie)
        {
            var nom = categorie is int i && noms.TryGetValue(i, out var n) ? n : SansCategorie;
            // Rows are keyed by category name, not id. Two categories with the same name share one
            // row, and every unknown or null id falls into "Sans catégorie".
            if (!cumuls.TryGetValue(nom, out var x)) cumuls[nom] = x = new Cumul();
            return x;
        }
        decimal Regle(Document f) => regs.Where(r => r.FactureId == f.Id).Sum(r => r.Montant);
        // Les factures fournisseurs portées directement par le chantier, sans passer par une de ses
        // commandes : elles engagent ce qu'elles coûtent.
        var commandesDuChantier = cmds.Where(c => c.ChantierId == ch.Id).Select(c => c.Id).ToHashSet();
        // An invoice is excluded once any of its orders belongs to this job site, because the
        // order loop below will carry its share. Counting it here as well would engage and spend
        // it twice.
        foreach (var f in docs.Where(d => d.ChantierId == ch.Id && d.Type == TypeDocument.Facture && d.Sens == Sens.Fournisseur
                                        && !d.CommandeIds.Any(commandesDuChantier.Contains)))
            foreach (var (cat, part) in PartsParCategorie(f))
                PorterFacture(f, part, cat, true);

        void PorterFacture(Document f, decimal part, int? categorie, bool sansCommande = false)
        {
            var r = cum(categorie);
            // Each share is rounded on its own, so the shares of one invoice may not add up
            // exactly to its total. For example, 100.00 split into three equal thirds gives 33.33
            // three times, which is 99.99.
            var ht = Calculs.Arrondi(f.TotalHT * part); var ttc = Calculs.Arrondi(f.TotalTTC * part);
            var regle = Calculs.Arrondi(Regle(f) * part);
            r.HT += ht; r.TTC += ttc; r.Regle += regle; r.Reste += ttc - regle;
            r.DepenseHT += ht; r.DepenseTTC += ttc;
            // Only an invoice without an order engages its amount. For an order-backed invoice,
            // the order's own MontantHT was already added to EngageHT.
            if (sansCommande) { r.EngageHT += ht; r.EngageTTC += ttc; }
            // An invoice spread over several categories or orders is listed once per category,
            // even when it comes through PorterFacture several times.
            if (!r.Factures.Contains(f)) r.Factures.Add(f);
        }

        foreach (var cmd in cmds.Where(c => c.ChantierId == ch.Id))
        {
            var r = cum(cmd.CategorieId);
            r.Commandes.Add(cmd);
            r.EngageHT += cmd.MontantHT;
            r.EngageTTC += cmd.TotalTTC;
            decimal reg = regs.Where(x => x.CommandeId == cmd.Id).Sum(x => x.Montant);
            // An order payment is taken off Reste here, while PorterFacture adds each invoice's
            // unpaid TTC. The balance is only right once both loops have run, so Reste can briefly
            // go negative.
            r.Regle += reg; r.Reste -= reg;
            // Chaque facture de la commande, pour sa part, dans la catégorie de ses lignes ou de la commande...
            foreach (var f in docs.Where(d => d.CommandeIds.Contains(cmd.Id)))
                foreach (var (cat, part) in PartsParCategorie(f, cmd.CategorieId))
                    PorterFacture(f, Donnees.PartFacture(cmd, f, cmds) * part, cat);
            // ... et ce qui n'en est pas encore facturé, dans la dépense et dans le reste.
            decimal facture = Donnees.MontantFacture(cmd, cmds, docs);
            decimal factureTTC = Donnees.MontantFacture(cmd, cmds, docs, d => d.TotalTTC);
            // Only the uninvoiced remainder of the order counts toward spending, since the
            // invoices already added their share through PorterFacture. Math.Max keeps an
            // over-invoiced order from lowering the spending: an order of 1000 with 1200 invoiced
            // adds 0, not -200.
            r.DepenseHT += Math.Max(0, cmd.MontantHT - facture);
            r.DepenseTTC += Math.Max(0, cmd.TotalTTC - factureTTC);
            // Reste gets the same uninvoiced TTC as spending. Order payments were already taken
            // off above, so an order of 1210 TTC with 200 paid and nothing invoiced leaves 1010.
            r.Reste += Math.Max(0, cmd.TotalTTC - factureTTC);
        }

        // Les documents client du chantier : ses devis font le budget, ses factures émises le
        // facturé au client.
        var mainOeuvreId = cats.FirstOrDefault(c => c.MainOeuvre)?.Id;
        foreach (var f in docs.Where(d => d.ChantierId == ch.Id && d.Sens == Sens.Client))
            foreach (var (cat, part) in f.Lignes.SelectMany(l => l.PartsParCategorie(mainOeuvreId)))
            {
                // A client line without its own category takes the document's category. When
                // neither is set, cum files it under "Sans catégorie".
                var portee = cat ?? f.CategorieId;
                if (f.Type == TypeDocument.Devis)
                    cum(portee).BudgetHT += part;
                else if (!f.Provisoire && f.Statut != "Annulée")
                    cum(portee).FactureClientHT += part;
            }

        // Les heures du chantier, à leur coût, dans la catégorie de main d'œuvre.
        if (cats.FirstOrDefault(c => c.MainOeuvre) is { } mainOeuvre)
            foreach (var h in heures.Where(x => x.ChantierId == ch.Id).OrderBy(x => x.Date).ThenBy(x => x.NomSalarie))
            {
                var r = cum(mainOeuvre.Id);
                r.Heures.Add(h);
                // Engagement and spending use the cost of the hours, while HT and TTC use the
                // billable cost. Hours carry no VAT, so HT equals TTC.
                r.EngageHT += h.Cout; r.EngageTTC += h.Cout;
                r.HT += h.CoutFacturable; r.TTC += h.CoutFacturable;
                r.DepenseHT += h.Cout; r.DepenseTTC += h.Cout;
            }

        // Un chantier interne : son prix d'achat, déjà réglé.
        if (ch.EstInterne && ch.PrixAchat.GetValueOrDefault() + ch.FraisAchat.GetValueOrDefault() is decimal p && p != 0)
            cumuls[T.Chantier_AchatBien] = new Cumul { EngageHT = p, EngageTTC = p,
                HT = p, TTC = p, DepenseHT = p, DepenseTTC = p, Regle = p };

        // Empty rows are dropped. Ordering puts the purchase row first, "Sans catégorie" last, and
        // the rest by name, since false sorts before true.
        return cumuls.Where(x => !x.Value.Vide)
                     .OrderBy(x => x.Key != T.Chantier_AchatBien)
                     .ThenBy(x => x.Key == SansCategorie)
                     .ThenBy(x => x.Key)
                     .Select(x => new LigneCategorie(x.Key, x.Value.EngageHT, x.Value.EngageTTC,
                         x.Value.HT, x.Value.TTC, x.Value.Regle, x.Value.Reste)
                     { BudgetHT = x.Value.BudgetHT, FactureClientHT = x.Value.FactureClientHT,
                       DepenseHT = x.Value.DepenseHT, DepenseTTC = x.Value.DepenseTTC,
                       Commandes = x.Value.Commandes, Factures = x.Value.Factures, Heures = x.Value.Heures })
                     .ToList();
    }

    public static void AutoTest()
    {
        Document AvecOuvrage(int id, TypeDocument type)
        {
            var ligne = new Ligne { Quantite = 2, PrixUnitaire = 1000m, CategorieId = 300 };
            ligne.Detail.Add(new LigneDetail { CategorieId = 100, PrixUnitaire = 300 });
            ligne.MainOeuvre.Add(new LigneMainOeuvre { Heures = 2, TauxRevient = 30, TauxVente = 50 });
            return new Document { Id = id, Type = type, Sens = Sens.Client, ChantierId = 70, Statut = "Émise",
                Lignes = [ligne] };
        }
        var c1 = new Commande { Id = 1, MontantHT = 1000, TauxTva = 21, ChantierId = 10, CategorieId = 100 };
        var c2 = new Commande { Id = 2, MontantHT = 500, TauxTva = 21, ChantierId = 20 };
        List<Commande> cmds = [c1, c2];
        List<Document> docs = [FactureFournisseur(5, 750m, 1, 2), FactureFournisseur(6, 250, 1)];
        List<Reglement> regs = [NouveauReglement(200, commande: 1), NouveauReglement(45.375m, 5), NouveauReglement(30.25m, 6)];
        RegleCommande(c1, cmds, docs, regs);
        RegleCommande(c2, cmds, docs, regs);
        List<Reglement> regsBis = [NouveauReglement(200, facture: 6), regs[1], regs[2]];
        List<Categorie> cats = [new() { Id = 100, Nom = "Matériaux" }, new() { Id = 200, Nom = "Banque" }];
        ParCategorie(new() { Id = 10 }, cmds, docs, regs, cats, []);
        ParCategorie(new() { Id = 20 }, cmds, docs, regs, cats, []);
        ParCategorie(new() { Id = 10 }, [c1, new() { Id = 3, MontantHT = 1, ChantierId = 10 }], [], [], cats, []);
        var fraisA = FactureFournisseur(7, 100); fraisA.CategorieId = 200; fraisA.ChantierId = 30;
        var fraisB = FactureFournisseur(8, 10); fraisB.CategorieId = 200; fraisB.ChantierId = 30;
        ParCategorie(new() { Id = 30, Type = TypeChantier.FraisGeneraux }, [], [fraisA, fraisB],
            [NouveauReglement(121, facture: 7)], cats, []);
        var fraisCommande = FactureFournisseur(9, 50, 4); fraisCommande.CategorieId = 200; fraisCommande.ChantierId = 30;
        ParCategorie(new() { Id = 30, Type = TypeChantier.FraisGeneraux },
            [new Commande { Id = 4, MontantHT = 50, ChantierId = 30, CategorieId = 200 }],
            [fraisA, fraisB, fraisCommande], [], cats, []);
        var fin2025 = FactureFournisseur(9, 100); fin2025.CategorieId = 100; fin2025.Date = new DateTime(2025, 12, 31);
        var debut2026 = FactureFournisseur(10, 200); debut2026.CategorieId = 100; debut2026.Date = new DateTime(2026, 1, 1);
        var devis2026 = FactureFournisseur(11, 999); devis2026.Type = TypeDocument.Devis;
        devis2026.CategorieId = 100; devis2026.Date = new DateTime(2026, 3, 1);
        var client2026 = FactureFournisseur(12, 999); client2026.Sens = Sens.Client;
        client2026.CategorieId = 100; client2026.Date = new DateTime(2026, 3, 1);
        c1.Date = new DateTime(2026, 5, 1);
        c2.Date = new DateTime(2026, 5, 1);
        ParAnnee(100, 2026, cmds, [fin2025, debut2026, devis2026, client2026]);
        Annees([new Commande { Date = new DateTime(2024, 2, 1) }], [fin2025]);

        var categoriesChantier = new List<Categorie> { new() { Id = 100, Nom = "Élec" }, new() { Id = 300, Nom = "Plomberie" },
            new() { Id = 400, Nom = "Main d'œuvre", MainOeuvre = true } };
        var commande21 = new Commande { Id = 21, MontantHT = 1000, TauxTva = 21, ChantierId = 50, CategorieId = 100 };
        var f22 = new Document { Id = 22, Type = TypeDocument.Facture, Sens = Sens.Fournisseur,
            CommandeIds = [21],
            Lignes = [LigneHT(700, 100), LigneHT(300, 300)] };
        var d23 = new Document { Id = 23, Type = TypeDocument.Devis, Sens = Sens.Client, ChantierId = 50,
            Lignes = [LigneHT(1500, 100), LigneHT(400, 300), LigneHT(800, 400)] };
        List<Document> documentsChantier = [f22, d23, FactureClient(24, 750, 50), FactureClient(25, 999, 50, "Annulée"),
            FactureClient(26, 999, 50, provisoire: true), FactureClient(27, 999, null)];
        List<Reglement> reglementsChantier = [NouveauReglement(200, commande: 21), NouveauReglement(605, facture: 22)];
        List<HeuresChantier> hs = [new HeuresChantier { ChantierId = 50, Heures = 20, TauxHoraire = 25, Marge = 30 }];
        ParCategorie(new() { Id = 50 }, [commande21], documentsChantier, reglementsChantier, categoriesChantier, hs);
        var c28 = new Commande { Id = 28, MontantHT = 500, TauxTva = 21, ChantierId = 50, CategorieId = 300 };
        ParCategorie(new() { Id = 50 }, [commande21, c28], documentsChantier, reglementsChantier, categoriesChantier, hs);
        ParCategorie(new() { Id = 60, Type = TypeChantier.FraisGeneraux }, [],
            [new Document { Id = 29, Type = TypeDocument.Facture, Sens = Sens.Fournisseur, ChantierId = 60,
                Lignes = [LigneHT(10, 999)] }], [], categoriesChantier, []);

        ParCategorie(new() { Id = 70 }, [], [AvecOuvrage(71, TypeDocument.Devis), AvecOuvrage(72, TypeDocument.Facture)], [],
            categoriesChantier, []);
        AvecOuvrage(73, TypeDocument.Devis).Lignes.Add(LigneHT(50, null));
        var f74 = new Document { Type = TypeDocument.Facture, Sens = Sens.Fournisseur, Date = new DateTime(2026, 4, 1),
            Lignes = [LigneHT(700, 100), LigneHT(300, 300)] };
        var ouvert = new Chantier { Id = 41, Nom = "B ouvert" };
        var clos = new Chantier { Id = 42, Nom = "A fermé", DateFermeture = DateTime.Today.AddDays(-1) };
        var fg = new Chantier { Id = 43, Nom = "Frais généraux", Type = TypeChantier.FraisGeneraux };
        var interne = new Chantier { Id = 44, Nom = "Maison", Type = TypeChantier.Interne, DateFermeture = DateTime.Today.AddDays(-1) };
        List<Chantier> chs = [ouvert, clos, fg];
    }

    internal static Document FactureFournisseur(int id, decimal ht, params int[] commandes) => new()
    {
        Id = id, Type = TypeDocument.Facture, Sens = Sens.Fournisseur, CommandeIds = commandes.ToList(),
        Lignes = [new Ligne { Quantite = 1, PrixUnitaire = ht, TauxTva = 21 }]
    };

    internal static Reglement NouveauReglement(decimal montant, int? facture = null, int? commande = null)
        => new() { Montant = montant, FactureId = facture, CommandeId = commande };

    internal static Ligne LigneHT(decimal ht, int? categorie)
        => new() { Quantite = 1, PrixUnitaire = ht, TauxTva = 21, CategorieId = categorie };

    internal static Document FactureClient(int id, decimal ht, int? chantier = 50, string statut = "Émise", bool provisoire = false) => new()
    {
        Id = id, Type = TypeDocument.Facture, Sens = Sens.Client, ChantierId = chantier, Statut = statut,
        Provisoire = provisoire, Lignes = [LigneHT(ht, 100)]
    };

    internal static LigneCategorie LigneNommee(List<LigneCategorie> l, string nom)
        => l.Single(x => x.Categorie == nom);
}
