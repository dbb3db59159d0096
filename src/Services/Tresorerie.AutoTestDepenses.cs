/*
 * Runs the expense forecast DepensesPrevues over a series of hand-built data sets and holds two
 * small predicates. AutoTestDepenses builds each data set with its local Jeu helper and forecasts
 * it over the same start and end dates. It then narrows the resulting movements by heading, date
 * or element. The scenarios cover supplier recurring charges, payslips and their payments,
 * social-security and IRPF declarations, and site purchases against accepted and pending quotes.
 * EstBulletin matches a payslip to an employee, month and extra-pay flag, and EstRecette separates
 * receipt headings from expense ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalsaLix.Models;

namespace DalsaLix.Services;

public static partial class Tresorerie
{
    /// <summary>
    /// Every forecast here, including those made through the local Montants helper, is bounded by
    /// depart and fin.
    /// </summary>
    private static void AutoTestDepenses(DateTime depart, DateTime fin)
    {
        const decimal matA = 1000m, matB = 200m, mo = 500m;
        // Every Jeu data set gets this list by reference, and it stays empty until the two
        // affaires are added further down, so only the final quote scenario sees them.
        var affaires = new List<Affaire>();
        // Id 50 is the tiers id passed to Recurrente and Facture below, which links those invoices
        // to this supplier.
        var fournisseur = new Tiers { Id = 50, Fournisseur = true, Nom = "Électricité" };

        // One supplier invoice, then two invoices from the same supplier a month apart, then an
        // invoice next to a purchase, each run through the expense forecast.
        DepensesPrevues(Jeu([Recurrente(1, 50, new DateTime(2026, 11, 5), 80m, 1, 5)], [fournisseur], null, null, null, null), depart, fin);
        DepensesPrevues(Jeu([Recurrente(1, 50, new DateTime(2026, 11, 5), 80m, 1, 5), Recurrente(2, 50, new DateTime(2026, 12, 4), 95m, 1, 5)],
            [fournisseur], null, null, null, null), depart, fin);
        DepensesPrevues(Jeu([Recurrente(1, 50, new DateTime(2026, 11, 5), 80m, 1, 5), Facture(2, 50, new DateTime(2026, 12, 4), 500m)],
            [fournisseur], null, null, null, null), depart, fin);
        // The same invoice is dated in August, and only the recurring-charge movements whose
        // element is a Tiers are kept.
        DepensesPrevues(Jeu([Recurrente(1, 50, new DateTime(2026, 8, 5), 80m, 1, 5)], [fournisseur], null, null, null, null), depart, fin)
            .Where(m => m.Rubrique == Rubrique.ChargesRecurrentes && m.Element is Tiers).ToList();

        // Builds a payslip for employee 1 with the given month, extra-pay flag, net and deduction
        // amounts.
        BulletinSalaire BAvec(int id, DateTime mois, bool extra, decimal net, decimal cotisationsSalariales, decimal cotisationsPatronales, decimal irpf) => new()
        { Id = id, SalarieId = 1, Periode = mois, PagaExtra = extra, NetAPayer = net, CotisationsSalariales = cotisationsSalariales, CotisationsPatronales = cotisationsPatronales, RetenueIrpf = irpf };
        Salarie sal = new() { Id = 1, DateEntree = new DateTime(2020, 1, 1), DateSortie = new DateTime(2027, 2, 15) };
        List<BulletinSalaire> bssAvec;
        // An ordinary October 2026 payslip and a December 2025 extra-pay slip, each with its own
        // deduction figures.
        bssAvec = [BAvec(1, new DateTime(2026, 10, 1), false, 1500m, 100m, 300m, 80m), BAvec(2, new DateTime(2025, 12, 1), true, 1400m, 50m, 150m, 70m)];
        // Each payment equals its payslip's net, so both slips are fully settled.
        var payes = new List<Reglement> { new() { BulletinId = 1, Montant = 1500m }, new() { BulletinId = 2, Montant = 1400m } };
        Montants(Jeu(null, null, null, bssAvec, [sal], payes), Rubrique.Salaires);

        var salarie2 = new Salarie { Id = 2, DateEntree = new DateTime(2026, 6, 30) };
        var salarie3 = new Salarie { Id = 3, DateEntree = new DateTime(2026, 9, 16) };
        // Employee 2 has a June extra-pay slip with a net of only 10 next to an ordinary October
        // slip, while employee 3 has only an October slip.
        var bss3 = new List<BulletinSalaire> { new() { Id = 10, SalarieId = 2, Periode = new DateTime(2026, 6, 1), PagaExtra = true, NetAPayer = 10m },
            new() { Id = 11, SalarieId = 2, Periode = new DateTime(2026, 10, 1), NetAPayer = 1800m },
            new() { Id = 12, SalarieId = 3, Periode = new DateTime(2026, 10, 1), NetAPayer = 1800m } };
        // Only the two October slips are paid, and the June extra slip has no payment.
        var payes3 = new List<Reglement> { new() { BulletinId = 11, Montant = 1800m }, new() { BulletinId = 12, Montant = 1800m } };
        // Keeps the salary movements dated 31 December 2026 whose amount differs from -1800, the
        // negated net of both October slips.
        DepensesPrevues(Jeu(null, null, null, bss3, [salarie2, salarie3], payes3), depart, fin)
            .Where(m => m.Rubrique == Rubrique.Salaires && m.Date == new DateTime(2026, 12, 31) && m.Montant != -1800m)
            .Select(m => (m.Tiers, m.Montant)).ToList();

        List<BulletinSalaire> bssAvecNov;
        // Adds an ordinary November 2026 slip, which has no payment because payes still covers ids
        // 1 and 2 only.
        bssAvecNov = [.. bssAvec, BAvec(3, new DateTime(2026, 11, 1), false, 1600m, 100m, 300m, 80m)];
        Montants(Jeu(null, null, null, bssAvecNov, [sal], payes), Rubrique.Salaires);
        // The data of the first salary run, read under the social-security heading instead.
        Montants(Jeu(null, null, null, bssAvec, [sal], payes), Rubrique.SecuriteSociale);

        var declSoc = Facture(5, 60, new DateTime(2026, 10, 31), 400m);
        // The generated-period label and a due date of 30 November 2026 go with this invoice from
        // tiers 60, and the query keeps the social-security movements due that day.
        declSoc.PeriodeGeneree = "SS 2026-10";
        declSoc.Echeance = new DateTime(2026, 11, 30);
        DepensesPrevues(Jeu([declSoc], null, null, bssAvec, [sal], payes), depart, fin)
            .Where(m => m.Date == new DateTime(2026, 11, 30) && m.Rubrique == Rubrique.SecuriteSociale).ToList();

        var declIrpf = Facture(6, 61, new DateTime(2026, 12, 31), 80m);
        declIrpf.PeriodeGeneree = "IRPF 2026-T4";
        declIrpf.Echeance = new DateTime(2027, 1, 20);
        // Keeps the IRPF amounts dated on the declaration's due date and sorts them, so the order
        // of the movements does not affect the list.
        Montants(Jeu([declIrpf], null, null, bssAvec, [sal], payes), Rubrique.Irpf)
            .Where(x => x.Item1 == new DateTime(2027, 1, 20)).Select(x => x.Item2).Order().ToList();
        // The same IRPF read with no declaration in the data.
        Montants(Jeu(null, null, null, bssAvec, [sal], payes), Rubrique.Irpf);

        // A signed affaire tied to chantier 7 and quote 60, with work planned from 7 to 27 days
        // after depart.
        affaires.Add(new Affaire { Id = 60, Etape = EtapeAffaire.Signee, ChantierId = 7, DevisValideId = 60, DateDebutPrevue = depart.AddDays(7), DateFinPrevue = depart.AddDays(27) });
        // A quote-sent affaire with a 40 percent success rate and no chantier.
        affaires.Add(new Affaire { Id = 61, Etape = EtapeAffaire.DevisEnvoye, PourcentageReussite = 40 });
        // Lines of 1000 at 0% VAT and 200 at 5%, then two units of labour at 500 that carry a
        // labour entry and a detail line of 50.
        var devisAccepte = new Document { Id = 60, AffaireId = 60, Type = TypeDocument.Devis, Sens = Sens.Client, Statut = "Accepté", ChantierId = 7,
            Lignes =
            [
                new Ligne { Quantite = 1, PrixUnitaire = matA, TauxTva = 0 },
                new Ligne { Quantite = 1, PrixUnitaire = matB, TauxTva = 5 },
                new Ligne { Quantite = 2, PrixUnitaire = mo, TauxTva = 0, MainOeuvre = [new LigneMainOeuvre()], Detail = [new LigneDetail { Quantite = 1, PrixUnitaire = 50m }] },
            ] };

        var achat = Facture(62, 51, depart, 300m);
        // Putting the purchase on chantier 7 ties it to the same site as the signed affaire and
        // the accepted quote.
        achat.ChantierId = 7;
        var devisEnCours = new Document { Id = 61, AffaireId = 61, Type = TypeDocument.Devis, Sens = Sens.Client, Statut = "Envoyé",
            Lignes = [new Ligne { Quantite = 1, PrixUnitaire = matA, TauxTva = 0 }] };
        // Keeps the site-purchase movements, then only those whose element is a won document.
        DepensesPrevues(Jeu([devisAccepte, achat, devisEnCours], null, null, null, null, null), depart, fin)
            .Where(m => m.Rubrique == Rubrique.AchatsChantiers).ToList().Where(BonPourAchat).ToList();

        // A data set with the affaires above; the lists not given are empty.
        Sources Jeu(List<Document>? documents, List<Tiers>? tiers, List<Commande>? commandes,
            List<BulletinSalaire>? bulletins, List<Salarie>? salaries, List<Reglement>? reglements) =>
            new(documents ?? [], reglements ?? [], commandes ?? [], bulletins ?? [], salaries ?? [], tiers ?? [],
                [], [], [], null, affaires, null);
        // The dates and amounts of the expenses of one heading.
        List<(DateTime, decimal)> Montants(Sources s, Rubrique r) =>
            DepensesPrevues(s, depart, fin).Where(m => m.Rubrique == r).Select(m => (m.Date, m.Montant)).ToList();
        // A site purchase drawn from an accepted quote.
        static bool BonPourAchat(MouvementPrevu m) => m.Element is Document { EstGagne: true };
    }

    private const decimal EcartExtraMax = 100m;

    /// <summary>
    /// The headings whose movements always count as receipts in EstRecette.
    /// </summary>
    private static readonly Rubrique[] RubriquesRecettes = [Rubrique.FacturesClients, Rubrique.DevisAcceptes, Rubrique.DevisEnCours];

    /// <summary>
    /// The period is compared through FacturesSociales.Mois against m, and a payslip with no
    /// Periode never matches.
    /// </summary>
    internal static bool EstBulletin(BulletinSalaire b, int salarie, DateTime m, bool extra) =>
        b.SalarieId == salarie && b.PagaExtra == extra && b.Periode is DateTime periode && FacturesSociales.Mois(periode) == m;

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, the positive-amount test applies only to
    /// Hypotheses, so a hypothesis of 0 or less is not a receipt.
    /// </summary>
    internal static bool EstRecette(MouvementPrevu m) =>
        RubriquesRecettes.Contains(m.Rubrique) || m.Rubrique == Rubrique.Hypotheses && m.Montant > 0m;
}
