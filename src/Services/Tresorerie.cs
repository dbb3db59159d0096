namespace DalsaLix.Services;
using DalsaLix.Models;

public static partial class Tresorerie
{
    /// <summary>
    /// When sansPonderes is set, open deals are dropped, which removes the weighted forecast.
    /// </summary>
    public static Sources SourcesActuelles(bool sansPonderes = false) => new(
        Donnees.Documents.ToList(), Donnees.Reglements.ToList(), Donnees.Commandes.ToList(),
        Donnees.Bulletins.ToList(), Donnees.Salaries.ToList(), Donnees.TousLesTiers.ToList(),
        Donnees.Plannings.ToList(), Donnees.Soldes.ToList(), Donnees.Societe.EcheancierDefaut.ToList(),
        Donnees.Chantiers.ToList(),
        Donnees.Affaires.Where(a => !sansPonderes || !a.Ouverte).ToList(),
        Donnees.Impots.ToList());

    /// <summary>
    /// Signed deals are kept even when no longer open, so their payment stages still count.
    /// </summary>
    static IEnumerable<Affaire> AffairesPrevues(Sources s) =>
        s.LesAffaires.Where(a => a.Ouverte || a.Etape == EtapeAffaire.Signee);

    /// <summary>Solde de départ. Le saisi fait foi s'il est aussi récent que les corrections de
    /// rapprochement — la revue CB travaille par-dessus, sans l'effacer. L'origine dit
    /// d'où vient le chiffre, affichée à côté du solde puisque c'est la seule base du prévisionnel.</summary>
    public static (decimal Montant, DateTime? Date, bool Saisi) Depart(IEnumerable<SoldeBancaire> soldes)
    {
        // Card and entered-balance rows are left out here. Only the latest row of each remaining
        // account is kept and summed.
        var corrections = soldes.Where(s => s.Compte is not ("Carte bancaire" or "Solde saisi"))
            .GroupBy(s => s.Compte).Select(g => g.MaxBy(s => s.Date)!).ToList();
        var saisi = soldes.Where(s => s.Compte == "Solde saisi").MaxBy(s => s.Date);
        // The entered balance wins on equal dates. Reconciliation corrections replace it only when
        // strictly newer.
        if (saisi is not null && (corrections.Count == 0 || saisi.Date >= corrections.Max(s => s.Date)))
            return (saisi.Solde, saisi.Date, true);
        // With no row at all, the start is zero with no date.
        return (corrections.Sum(s => s.Solde), corrections.Count > 0 ? corrections.Max(s => s.Date) : null, false);
    }

    internal static string Joindre(params string[] textes)
        => string.Join(" · ", textes.Select(t => t.Trim()).Where(t => t != ""));

    /// <summary>Une date antérieure au départ se reporte au départ, avec l'origine en remarque —
    /// l'échéance apparaît dans la semaine en cours pour ce qui y glisse. Le montant reste.</summary>
    internal static MouvementPrevu AuPlusTot(MouvementPrevu m, DateTime depart) =>
        m.Date >= depart ? m
        : m with { Date = depart, Remarque = Joindre(T.Tre_EnRetard, m.Remarque), AvantRetard = m.AvantRetard ?? m };

    /// <summary>
    /// A payment counts as already done if it went outside the bank, is matched to a movement, has
    /// no date, or falls on or before the start.
    /// </summary>
    internal static bool Sorti(Reglement r, DateTime depart) => r.HorsBanque || r.MouvementId is not null || r.Date is null || r.Date <= depart;

    static IEnumerable<MouvementPrevu> ReglementsAVenir(Sources s, DateTime depart, Sens sens)
    {
        foreach (var document in s.Documents.Where(f => f.Sens == sens && f.TotalTTC != 0))
        {
            foreach (var (date, montant) in DalsaLix.Models.Calculs.ReglementsPrevus(document, depart, s.Reglements.Where(r => r.Sens == sens)))
                yield return new(date, document.Sens == Sens.Client ? Rubrique.FacturesClients
                    : RubriqueFournisseur(s, document), Joindre(document.Numero, document.Objet),
                    s.NomTiers(document.TiersId), sens == Sens.Client ? montant : -montant, "", document);
        }
    }

    static Rubrique RubriqueFournisseur(Sources s, Document f) =>
        f.PeriodeGeneree.StartsWith("SS") ? Rubrique.SecuriteSociale
        : f.PeriodeGeneree.StartsWith("IRPF") ? Rubrique.Irpf
        : f.RecurrenceMois is > 0 ? Rubrique.ChargesRecurrentes
        : Rubrique.FacturesFournisseurs;

    /// <summary>Cap posé, plancher au départ, fenêtre des semaines affichées.</summary>
    static List<MouvementPrevu> Garder(IEnumerable<MouvementPrevu> mouvements, DateTime depart, DateTime fin) =>
        mouvements.Select(m => AuPlusTot(m, depart)).Where(m => m.Date <= fin && Math.Abs(m.Montant) >= 0.01m)
            .OrderBy(m => m.Date).ToList();

    // ─── les trois blocs ─────────────────────────────────

    public static List<MouvementPrevu> Recettes(Sources s, DateTime depart, DateTime fin)
    {
        var res = TableauDeBord.AEncaisser(s.Documents, s.Reglements).Select(l => new MouvementPrevu(
            l.Date ?? depart, Rubrique.FacturesClients, Joindre(l.Numero, l.Libelle), l.Tiers,
            l.Montant, "", l.Element)).ToList();
        res.AddRange(ReglementsPrevus(s, depart, Sens.Client));
        foreach (var a in AffairesPrevues(s))
            res.AddRange(EtapesDeLAffaire(a, s, depart));
        return Garder(res, depart, fin);
    }

    static IEnumerable<MouvementPrevu> EtapesDeLAffaire(Affaire a, Sources s, DateTime depart)
    {
        var accepte = a.Gagnee;
        // Pas de modèle défini : une seule étape à 100 %.
        var etapes = a.Echeancier.Count > 0 ? a.Echeancier.ToList()
            : s.EcheancierDefaut.Count > 0 ? s.EcheancierDefaut : [new() { Pourcentage = 100 }];
        // Montant du devis actif s'il n'est pas nul, sinon repli sur l'estimé (le signé si
        // l'affaire est gagnée), pondéré plus bas si l'affaire n'est pas gagnée.
        var devis = Relations.DevisActif(a, s.Documents);
        // A quote with a zero total falls back to the estimate, or to the signed amount once the
        // deal is won.
        var montant = devis is not null && devis.TotalTTC != 0 ? devis.TotalTTC
            : (accepte ? a.MontantSigne : a.MontantEstime).GetValueOrDefault();
        // Facturé à valoir : déjà compté par AEncaisser, il se retire du bloc.
        // Plafonné à chaque étape.
        var facture = accepte ? Relations.Factures(a, s.Documents).Sum(f => f.TotalTTC) : 0;
        var debut = DebutTravaux(a, s);
        var finTravaux = FinTravaux(a, s);
        var remarque = accepte ? "" : Langues.F(T.Tre_Pondere, a.PourcentageReussite);
        var element = (object?)devis ?? a;
        decimal deja = 0;
        foreach (var (e, i) in etapes.Select((e, i) => (e, i)))
        {
            // The last stage takes montant minus what earlier stages got, so rounding never loses
            // or adds a cent. Example: 1000 over 3 × 33.33 % gives 333.33, 333.33, then 333.34.
            var part = i == etapes.Count - 1 ? montant - deja : DalsaLix.Models.Calculs.Arrondi(montant * e.Pourcentage / 100);
            deja += part;
            // The invoiced amount is used up stage by stage, earliest first. Example: 500 invoiced
            // against stages of 300 and 700 leaves 0 on the first and 500 on the second.
            var restant = part - Math.Clamp(facture, 0, part);
            facture -= part - restant;
            // A stage that is fully invoiced yields nothing. The remaining invoiced amount carries
            // over to the next stage.
            if (restant <= 0) continue;
            var ref_ = e.Evenement == EvenementPaiement.Signature ? a.DateSignature ?? a.DateSignaturePrevue
                : e.Evenement == EvenementPaiement.DebutTravaux ? debut : finTravaux;
            // A fixed planned date overrides the event date plus delay. With neither, the amount
            // falls on the start date and is flagged for dates to fill in.
            var date = e.DatePrevue ?? ref_?.AddDays(e.DelaiJours);
            // Deals not yet won are weighted by their success rate. Example: 10 000 at 40 % shows
            // 4 000.
            yield return new MouvementPrevu(date ?? depart, accepte ? Rubrique.DevisAcceptes : Rubrique.DevisEnCours,
                Joindre(a.Numero, a.Intitule), s.NomTiers(a.TiersId),
                accepte ? restant : DalsaLix.Models.Calculs.Arrondi(restant * (a.PourcentageReussite) / 100),
                date is null ? Joindre(remarque, T.Tre_DatesARenseigner) : remarque, element, Evenement: e.Evenement);
        }
    }

    public static List<MouvementPrevu> DepensesPrevues(Sources s, DateTime depart, DateTime fin)
    {
        var res = TableauDeBord.ResteFournisseurs(s.Documents, s.Commandes, s.Reglements)
            .Where(l => l.Item2 != 0)
            .Select(l => new MouvementPrevu(l.Item1.Echeance ?? l.Item1.Date ?? depart, Rubrique.FacturesFournisseurs,
                Joindre(l.Item1.Numero, l.Item1.Objet), s.NomTiers(l.Item1.TiersId), -l.Item2,
                "", l.Item1)).ToList();
        res.AddRange(ReglementsPrevus(s, depart, Sens.Fournisseur));
        res.AddRange(AchatsPrevus(s, depart));
        // Commandes citées sur les factures fournisseurs : déjà comptées, sinon double compte.
        var citees = s.Documents.Where(f => f.Type == TypeDocument.Facture && f.Sens == Sens.Fournisseur).SelectMany(f => f.CommandeIds).ToHashSet();
        // Orders already cited on a supplier invoice are skipped, so they aren't counted twice. What
        // is left of an order after its payments falls on its date.
        res.AddRange(s.Commandes.Where(c => !citees.Contains(c.Id))
            .Select(c => (Commande: c, Montant: Donnees.ResteCommande(c, s.Commandes, s.Documents, s.Reglements)))
            .Where(x => x.Montant > 0)
            .Select(x => new MouvementPrevu(x.Commande.Date.GetValueOrDefault(depart), Rubrique.FacturesFournisseurs,
                Joindre(x.Commande.Numero, x.Commande.Designation ?? ""), s.NomTiers(x.Commande.TiersId),
                -x.Montant, "", x.Commande)));
        // Charges récurrentes : la dernière facture de chaque série se reconduit jusqu'à la fin de la fenêtre.
        foreach (var derniere in s.Documents.Where(d => d.Sens == Sens.Fournisseur && d.RecurrenceMois is > 0 && d.Date is not null)
                     .GroupBy(d => d.TiersId).Select(g => g.MaxBy(d => d.Date)!))
        {
            var tiers = s.Tiers.FirstOrDefault(t => t.Id == derniere.TiersId);
            var date = derniere.Date!.Value;
            // Each projected date keeps the gap between invoice date and due date. With no due
            // date the gap is zero.
            DateTime Echeance(DateTime periode) => periode + ((derniere.Echeance ?? derniere.Date) - derniere.Date).GetValueOrDefault();
            // The series is anchored to the month start nearest the last invoice date, one month
            // either side. An invoice dated the 30th moves forward to the next 1st, so later
            // months land on the same day.
            var periodeBase = new[] { -1, 0, 1 }.Select(k => new DateTime(date.Year, date.Month, 1).AddMonths(k))
                .MinBy(p => Math.Abs((p - date).TotalDays));
            for (var k = 1; ; k++)
            {
                // Counting starts at k = 1 because the last invoice itself is already counted in
                // the supplier balances. The loop stops at the window end or at RecurrenceFin,
                // whichever comes first.
                var echeance = Echeance(periodeBase.AddMonths(k * derniere.RecurrenceMois!.Value));
                if (echeance > fin || echeance > derniere.RecurrenceFin) break;
                res.Add(new MouvementPrevu(echeance, Rubrique.ChargesRecurrentes, Joindre(derniere.Objet, T.Tre_Prevue),
                    tiers?.ToString() ?? "", -derniere.TotalTTC, "", tiers ?? (object)derniere.TiersId));
            }
        }
        // Impôts à échoir.
        foreach (var i in s.Impots ?? [])
        {
            // Only unpaid tax debts (negative amounts) due on or after the start are kept. A
            // remainder up to half a cent counts as settled.
            if (i is null || i.Montant >= 0 || i.Date is not { } echeanceImpot || echeanceImpot < depart
                || i.Reste <= 0.005m) continue;
            var rubrique = i.Modele == "SS" ? Rubrique.SecuriteSociale : i.Modele == "111" ? Rubrique.Irpf
                : Rubrique.Impots;
            res.Add(new MouvementPrevu(echeanceImpot, rubrique,
                Joindre(i.Nom, i.Libelle), i.Organisme, -i.Reste, "", i));
        }

        // Salaires ; les bulletins projetés servent aux échéances sociales ci-dessous.
        res.AddRange(Salaires(s, depart, fin, out var projetes));
        // Bulletins réels et projetés fondent les charges sociales et l'IRPF.
        var bulletins = s.Bulletins.Concat(projetes).ToList();
        // Months come from both real and projected payslips. Each month gives one social security
        // payment, each quarter one income tax payment.
        var mois = bulletins.Select(b => b.Periode).OfType<DateTime>().Select(FacturesSociales.Mois).Distinct().Order();
        foreach (var m in mois)
        {
            var echeance = FacturesSociales.EcheanceSs(m);
            if (echeance < depart || echeance > fin) continue;
            res.Add(new MouvementPrevu(echeance, Rubrique.SecuriteSociale,
                Langues.F(T.Tre_ObjetSs, $"{m:yyyy-MM}"), "",
                -Math.Max(0, FacturesSociales.MontantSs(bulletins, m) - s.SommePaiements(FacturesSociales.PeriodeSs(m))),
                T.Tre_Prevue, FacturesSociales.PeriodeSs(m)));
        }
        foreach (var m in mois.Select(FacturesSociales.Trimestre).Distinct())
        {
            var echeance = FacturesSociales.EcheanceIrpf(m);
            if (echeance < depart || echeance > fin) continue;
            res.Add(new MouvementPrevu(echeance, Rubrique.Irpf,
                Langues.F(T.Tre_ObjetIrpf, FacturesSociales.PeriodeIrpf(m)[5..]), "",
                -Math.Max(0, FacturesSociales.MontantIrpf(bulletins, m) - s.SommePaiements(FacturesSociales.PeriodeIrpf(m))),
                T.Tre_Prevue, FacturesSociales.PeriodeIrpf(m)));
        }
        // The floor at the start date, the window cut, dropping amounts under a cent and sorting
        // by date are all done last.
        return Garder(res, depart, fin);
    }
}
