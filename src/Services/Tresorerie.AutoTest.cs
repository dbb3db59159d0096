/*
 * Runs a fixed series of treasury scenarios as a non-regression check. The scenarios cover
 * receipts from a signed quote with a three-step payment schedule, pending and replaced quotes, a
 * lost deal, supplier charges, and finally a full table built from two invoices and one bank
 * balance. All scenarios share one ContexteTest, whose affaires list is passed to the helpers and
 * cleared between groups. Nothing is compared to an expected value; a failure surfaces as an
 * exception, for instance when a Single call finds zero or several items. Some mutated values are
 * restored right away so that later scenarios start from the intended state.
 */
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>Test non régression</summary>
public static partial class Tresorerie
{
    public static void AutoTest()
    {
        // With no VAT, net makes the acompte total exactly 3 000, the amount paid by the one
        // Reglement on invoice 11.
        var net = 3000; var ecrit = 12000; var prixDevisRemplacant = 18000; var montantEstime = 5000;
        var hta = 50m; var ttc = 500m; var fonc = 2000m;

        // The test's shared context: its dates, the affaires list the helpers add to, and the
        // invoices it reuses.
        ContexteTest b = default;
        b.depart = new DateTime(2026, 11, 12);
        // The window runs twelve months, from 12 Nov 2026 to 12 Nov 2027.
        b.fin = b.depart.AddMonths(12);
        b.affaires = [];

        // The schedule percentages 30 + 40 + 30 sum to 100; only the last step has a nonzero third
        // argument, 15.
        var devis = Signer(10, "Accepté", 10000,
            [Etape(30, EvenementPaiement.Signature, 0), Etape(40, EvenementPaiement.DebutTravaux, 0), Etape(30, EvenementPaiement.FinTravaux, 15)], b.affaires);
        (devis.ChantierId, AffaireDe(devis, b.affaires).ChantierId) = (5, 5);

        b.acompte = new Document { Id = 11, Type = TypeDocument.Facture, Sens = Sens.Client, Statut = "Émise", DevisOrigineId = 10, AffaireId = 10,
            Lignes = [new Ligne { Quantite = 1, PrixUnitaire = net, TauxTva = 0 }] };
        // Two overlapping entries for chantier 5 (1 Dec–15 Jan and 10 Dec–29 Jan), the chantier
        // set on both the quote and its affaire just above.
        List<Planning> planning = [new Planning { ChantierId = 5, Du = new DateTime(2026, 12, 1), Au = new DateTime(2027, 1, 15) },
                                   new Planning { ChantierId = 5, Du = new DateTime(2026, 12, 10), Au = new DateTime(2027, 1, 29) }];
        List<Document> documents = [devis, b.acompte];
        List<Reglement> reglements = [new Reglement { FactureId = 11, Montant = 3000 }];
        RecettesClients(Source(b.affaires, documents, reglements, planning), b.depart, b.fin);

        // Sets a planned date on the third schedule step and then clears it, so the step has no
        // fixed date afterwards.
        AffaireDe(devis, b.affaires).Echeancier[2].DatePrevue = new DateTime(2027, 3, 10);
        AffaireDe(devis, b.affaires).Echeancier[2].DatePrevue = null;

        b.acompte!.Lignes[0].PrixUnitaire = ecrit;                         // acompte 3 000 → 12 000

        b.affaires.Clear();
        var pr = Signer(20, "Envoyé", 20000, [Etape(100, EvenementPaiement.DebutTravaux, 0)], b.affaires);
        (AffaireDe(pr, b.affaires).PourcentageReussite, AffaireDe(pr, b.affaires).DateDebutPrevue) = (40, new DateTime(2027, 3, 1));
        // Single throws unless exactly one receipt row comes back for the 40 % pending quote.
        Recettes(Source(b.affaires, [pr]), b.depart, b.fin).Single();

        var rd = new Document { Id = 21, AffaireId = 20, Type = TypeDocument.Devis, Sens = Sens.Client, Statut = "Envoyé",
            Date = new DateTime(2026, 10, 15), Lignes = [new Ligne { Quantite = 1, PrixUnitaire = prixDevisRemplacant, TauxTva = 0 }] };
        // Quote 20 is marked replaced while quote 21 of the same affaire is passed with it; the
        // status is set back afterwards so later steps see it as sent.
        pr.Statut = "Remplacé";
        Recettes(Source(b.affaires, [pr, rd]), b.depart, b.fin);
        pr.Statut = "Envoyé";

        AffaireDe(pr, b.affaires).ClientExistant = true;
        // Affaire 25 is added and then removed at once, leaving the list as it was.
        b.affaires.Add(new Affaire { Id = 25, Etape = EtapeAffaire.Nouvelle, MontantEstime = montantEstime, PourcentageReussite = 20,
            DateDebutPrevue = new DateTime(2027, 3, 1) });
        b.affaires.RemoveAll(a => a.Id == 25);
        AffaireDe(pr, b.affaires).DateDebutPrevue = null;
        Recettes(Source(b.affaires, [pr]), b.depart, b.fin).Single();
        AffaireDe(pr, b.affaires).Etape = EtapeAffaire.Perdue;
        Recettes(Source(b.affaires, [Signer(30, "Accepté", 1000, [], b.affaires)]), b.depart, b.fin).Single();
        // Same accepted quote 30 with no schedule of its own, now run with one supplied
        // end-of-works step.
        Recettes(Source(b.affaires, [Signer(30, "Accepté", 1000, [], b.affaires)], null, null, [Etape(100, EvenementPaiement.FinTravaux, 10)]),
                 b.depart, b.fin).Single();

        // charges : facture fournisseur reçue
        b.f20 = new Document { Id = 80, Type = TypeDocument.Facture, Sens = Sens.Fournisseur, Statut = "Reçue",
            Date = new DateTime(2026, 11, 1), Lignes = [new Ligne { Quantite = 1, PrixUnitaire = hta, TauxTva = 0 }] };

        AutoTestDepenses(b.depart, b.fin);

        Periodes(b.depart, false);

        var f1 = new Document { Id = 1, Type = TypeDocument.Facture, Sens = Sens.Client, Statut = "Émise",
            Date = b.depart, Echeance = new DateTime(2026, 11, 18), Lignes = [new Ligne { Quantite = 1, PrixUnitaire = ttc, TauxTva = 0 }] };
        var f2 = new Document { Id = 2, Type = TypeDocument.Facture, Sens = Sens.Fournisseur, Statut = "Reçue",
            Date = b.depart, Echeance = new DateTime(2026, 11, 25), Lignes = [new Ligne { Quantite = 1, PrixUnitaire = fonc, TauxTva = 0 }] };

        // Computes as of three days after depart, before both due dates (18 and 25 Nov), with a
        // single balance of 1 000 on account "A" at depart.
        var tableau = Calculer(new Sources([f1, f2], [], [], [], [], [], [], [new SoldeBancaire("A", b.depart, 1000m)],
                                           [], null, null, null), b.depart.AddDays(3), null, false);
        // Single throws if the closing or opening balance row is missing or duplicated; the
        // amounts themselves are discarded.
        _ = tableau.Lignes.Single(l => l.Nom == T.Tre_SoldeFin).Montants;
        _ = tableau.Lignes.Single(l => l.Nom == T.Tre_SoldeDebut).Montants;

        // Repeats the period split and the computation on the same inputs with the flag set to
        // true.
        Periodes(b.depart, true);

        Calculer(new Sources([f1, f2], [], [], [], [], [], [], [new SoldeBancaire("A", b.depart, 1000m)],
                             [], null, null, null), b.depart.AddDays(3), null, true);
    }

    /// <summary>Le contexte du test de non-régression.</summary>
    private struct ContexteTest
    {
        public DateTime depart, fin;
        public List<Affaire> affaires;
        public Document? acompte, f20;
    }
}
