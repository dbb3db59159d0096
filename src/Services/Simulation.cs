/*
 * Applies cash-flow scenario hypotheses to a list of planned movements and returns a new list,
 * without storing anything. Appliquer passes each hypothesis of each scenario, in order, through
 * Une. Une first asks SansEffet whether the hypothesis can act at all. It then either appends
 * generated movements (one-off, recurring or hire) or rewrites the movements that Vise selects
 * (shift, lost quote, won quote or other start date). Each hypothesis sees the output of the
 * previous one, so the order of scenarios and hypotheses matters. NomType and Resume produce
 * display text, and AutoTest runs sample cases on small in-memory sources.
 */
using DalsaLix.Models;
using static DalsaLix.Services.Tresorerie;

namespace DalsaLix.Services;

/// <summary>
/// Scénarios de trésorerie : les hypothèses d'un scénario ajoutent, décalent, suppriment ou revalorisent les
/// mouvements prévus, sans rien enregistrer.
/// </summary>
public static class Simulation
{
    // Taux par défaut d'une embauche, en pourcentage du brut.
    public const decimal TauxPatronalDefaut = 31.5m;
    public const decimal TauxSalarialDefaut = 6.5m;
    /// <summary>
    /// Rates are percentages and are divided by 100 in Embauche; with these defaults the net pay is
    /// 100 − 6.5 − 12 = 81.5 % of gross.
    /// </summary>
    public const decimal TauxIrpfDefaut = 12m;

    /// <summary>
    /// Folds every hypothesis over the working list, then clamps, filters and sorts the whole
    /// result once at the end.
    /// </summary>
    public static List<MouvementPrevu> Appliquer(List<MouvementPrevu> mouvements,
        IEnumerable<Scenario> scenarios, Sources s, DateTime depart, DateTime fin)
    {
        // The result is a fresh list and the caller's list is never modified; Une returns either
        // the list it received or a new one.
        var res = mouvements.ToList();
        // Generated movements carry the hypothesis as their element, so Vise never matches them
        // and a later shift or deletion leaves them untouched. A DevisPerdu placed before a
        // DevisGagne on the same affair removes its movements, so the DevisGagne then has no
        // effect.
        foreach (Scenario sc in scenarios)
            foreach (Hypothese h in sc.Hypotheses)
                res = Une(h, sc.Nom, res, s, depart, fin);
        // Un mouvement antérieur au départ y est ramené ; au-delà de la fin, il sort.
        return res
            .Select(m => Tresorerie.AuPlusTot(m, depart))
            .Where(m => m.Date <= fin)
            .OrderBy(m => m.Date)
            .ToList();
    }

    /// <summary>
    /// Vrai quand l'hypothèse ne touche aucun mouvement, ou ne peut pas s'appliquer : devis déjà gagné ou sans
    /// pourcentage de réussite, affaire inconnue ou sans date de début de travaux.
    /// </summary>
    public static bool SansEffet(Hypothese h, IEnumerable<MouvementPrevu> mouvements, Sources s) => h.Type switch
    {
        TypeHypothese.Decaler or TypeHypothese.DevisPerdu => !mouvements.Any(m => Vise(h, m)),
        TypeHypothese.DevisGagne => Affaire(h, s) is not { Gagnee: false, PourcentageReussite: > 0 } || !mouvements.Any(m => Vise(h, m)),
        TypeHypothese.AutreDebut => !(h.Date.HasValue && Affaire(h, s) is { } a && Tresorerie.DebutTravaux(a, s) is not null) || !mouvements.Any(m => Vise(h, m)),
        _ => false,
    };

    /// <summary>
    /// Returns null when the hypothesis has no AffaireId or no affair has that id; if several share
    /// the id, the first one wins.
    /// </summary>
    private static Affaire? Affaire(Hypothese h, Sources s) => s.LesAffaires.FirstOrDefault(a => a.Id == h.AffaireId);

    /// <summary>
    /// Un mouvement est touché s'il vient de l'affaire ciblée ou de l'un de ses devis,
    /// ou d'un document ou d'une commande précis.
    /// </summary>
    private static bool Vise(Hypothese h, MouvementPrevu m)
    {
        // Targets are checked in priority order: an AffaireId wins over a DocumentId, which wins
        // over a CommandeId. Only quote documents of the affair match, not its other documents.
        // With no id set at all, nothing is targeted.
        if (h.AffaireId is { } a)
            return (m.Element is Affaire af && af.Id == a)
                || (m.Element is Document d && d.Type == TypeDocument.Devis && d.AffaireId == a);
        if (h.DocumentId is { } doc)
            return m.Element is Document d && d.Id == doc;
        return h.CommandeId is { } c && m.Element is Commande co && co.Id == c;
    }

    private static List<MouvementPrevu> Une(Hypothese h, string scenario, List<MouvementPrevu> liste,
        Sources s, DateTime depart, DateTime fin)
    {
        // Tag appended to the remark of every movement this hypothesis creates or changes.
        string remarque = Langues.F(T.Tre_Simulation, scenario);
        // SansEffet is false for the three generating types, so they always reach the switch; a
        // missing date or amount there falls through to return the list unchanged.
        if (SansEffet(h, liste, s)) return liste;
        // Tresorerie.Joindre merges the existing remark with the scenario tag.
        MouvementPrevu Marque(MouvementPrevu m) => m with { Remarque = Tresorerie.Joindre(m.Remarque, remarque) };
        MouvementPrevu Nouveau(DateTime date, Rubrique r, decimal montant) => new(date, r, h.Libelle, scenario, montant, remarque, h);
        // Targeted movements go through f: a null result deletes the movement, and any other
        // result is kept with the tag. Untargeted movements pass through unchanged and untagged.
        List<MouvementPrevu> Change(Func<MouvementPrevu, MouvementPrevu?> f) =>
            liste.Select(m => Vise(h, m) ? f(m) is { } x ? Marque(x) : null : m).OfType<MouvementPrevu>().ToList();

        switch (h.Type)
        {
            // A zero amount or a missing date skips the case and ends at the final return with
            // nothing added.
            case TypeHypothese.Ponctuelle when h.Date is { } d && h.Montant != 0:
                return [.. liste, Nouveau(d, Rubrique.Hypotheses, h.Montant)];

            case TypeHypothese.Recurrente when h.Date is { } premier && h.Montant != 0:
                {
                    // Without its own end date, the series runs to the simulation end.
                    DateTime fin_ = h.DateFin ?? fin;
                    // Jours serves here as the day of the month; a null or out-of-range value
                    // falls back to the day of the first date.
                    int jour = h.Jours is >= 1 and <= 31 ? h.Jours.Value : premier.Day;
                    var nouveaux = new List<MouvementPrevu>();
                    // A missing or non-positive frequency means monthly.
                    for (DateTime mois = FacturesSociales.Mois(premier); mois <= fin_;
                        mois = mois.AddMonths(h.FrequenceMois is > 0 ? h.FrequenceMois.Value : 1))
                    {
                        // The day is clamped to the month length. With Jours 31 from 10 April to
                        // 31 July 2027, this gives 30 April, 31 May, 30 June and 31 July.
                        DateTime date = mois.AddDays(Math.Min(jour, DateTime.DaysInMonth(mois.Year, mois.Month)) - 1);
                        // Drops the day computed for the first month when it falls before the
                        // first date (first date on the 10th, Jours 5), as well as any date before
                        // the start or after the series end.
                        if (date >= premier.Date && date >= depart && date <= fin_)
                            nouveaux.Add(Nouveau(date, Rubrique.Hypotheses, h.Montant));
                    }
                    return [.. liste, .. nouveaux];
                }

            // A hire needs an arrival date and a strictly positive monthly gross.
            case TypeHypothese.Embauche when h.Date is { } arrivee && h.Montant > 0:
                {
                    var res = new List<MouvementPrevu>(liste);
                    // Embauche is lazy and is enumerated here; pay before the start date is
                    // dropped, and pay after the simulation end is removed later by Appliquer.
                    res.AddRange(Embauche(h, arrivee, fin, Nouveau).Where(m => m.Date >= depart));
                    return res;
                }

            case TypeHypothese.Decaler:
                // Jours may be negative to bring a movement forward; if it is null, the date stays
                // the same but the movement is still tagged.
                return Change(m => m with { Date = m.Date.AddDays(h.Jours ?? 0) });

            case TypeHypothese.DevisPerdu:
                // Tout ce que l'affaire devait rapporter disparaît.
                return Change(_ => null);

            // SansEffet has already required an unwon affair with a percentage above zero, so the
            // affair exists and the divisions below cannot divide by zero.
            case TypeHypothese.DevisGagne:
                {
                    // Le devis est signé : ses montants pondérés par le pourcentage de réussite reviennent à leur valeur pleine.
                    int p = Affaire(h, s)!.PourcentageReussite;
                    // Label that marks purchase amounts weighted by the success percentage.
                    string pondere = Langues.F(T.Tre_Pondere, p);
                    MouvementPrevu? Gagne(MouvementPrevu m)
                    {
                        // At 40 %, a weighted 400 becomes 400 × 100 / 40 = 1000 and moves to
                        // accepted quotes.
                        if (m.Rubrique == Rubrique.DevisEnCours)
                            return m with { Montant = Calculs.Arrondi(m.Montant * 100 / p), Rubrique = Rubrique.DevisAcceptes };
                        // Any other targeted movement keeps its amount but still receives the
                        // scenario tag through Change.
                        if (m.Rubrique != Rubrique.AchatsChantiers || !m.Remarque.Contains(pondere))
                            return m;
                        // Removes the weighting label, then trims the spaces and middle dots left
                        // around it.
                        return m with { Montant = Calculs.Arrondi(m.Montant * 100 / p),
                            Remarque = m.Remarque.Replace(pondere, "").Trim(' ', '·') };
                    }
                    return Change(Gagne);
                }

            // SansEffet has already checked that DebutTravaux returns a value for this affair, so
            // the ! below holds.
            case TypeHypothese.AutreDebut when h.Date is not null && Affaire(h, s) is { } a:
                {
                    // A current start of 3 May and a new date of 7 June give a shift of 35 days.
                    int ecart = (h.Date.Value.Date - Tresorerie.DebutTravaux(a, s)!.Value.Date).Days;
                    // Moves only start-of-work and end-of-work payments, plus signature payments
                    // while the affair is not won. The shift is measured from AvantRetard when it
                    // is set, otherwise from the movement itself.
                    return Change(m => (m.Evenement is EvenementPaiement.DebutTravaux or EvenementPaiement.FinTravaux
                        || (m.Evenement is EvenementPaiement.Signature && !a.Gagnee))
                            ? (m.AvantRetard ?? m) with { Date = (m.AvantRetard ?? m).Date.AddDays(ecart) }
                            : m);
                }
        }
        // Reached when a case guard fails, such as a missing date, a zero amount or an unknown
        // affair.
        return liste;
    }

    /// <summary>
    /// Le salarié arrive à <paramref name="arrivee"/> et part à la date de fin de l'hypothèse, ou à
    /// <paramref name="fin"/> s'il n'y en a pas ou si elle vient après.
    /// <para>
    /// Chaque mois : le net (deux fois en juin et en décembre) et les cotisations sociales ; l'IRPF retenu se reverse
    /// par trimestre.
    /// </para>
    /// </summary>
    private static IEnumerable<MouvementPrevu> Embauche(Hypothese h, DateTime arrivee, DateTime fin,
        Func<DateTime, Rubrique, decimal, MouvementPrevu> nouveau)
    {
        // Monthly gross salary.
        decimal brut = h.Montant;
        decimal patronal = (h.TauxPatronal ?? TauxPatronalDefaut) / 100;
        decimal salarial = (h.TauxSalarial ?? TauxSalarialDefaut) / 100;
        decimal irpf = (h.TauxIrpf ?? TauxIrpfDefaut) / 100;
        // The employee leaves at the earlier of the hypothesis end date and the simulation end.
        DateTime depart = h.DateFin is { } d && d < fin ? d : fin;
        DateTime dernier = FacturesSociales.Mois(depart);
        // 2000 × (1 − 0.065 − 0.12) gives a net of 1630.
        decimal net = Calculs.Arrondi(brut * (1 - salarial - irpf));
        var trimestres = new SortedDictionary<DateTime, decimal>();
        for (DateTime mois = FacturesSociales.Mois(arrivee); mois <= dernier; mois = mois.AddMonths(1))
        {
            // June and December each carry an extra payment.
            int payes = mois.Month is 6 or 12 ? 2 : 1;
            for (int i = 0; i < payes; i++)
                yield return nouveau(FacturesSociales.FinSs(mois), Rubrique.Salaires, -net);
            // Contributions spread 14 payments over 12 months: 2000 × 14 / 12 × 0.38 is 886.666…
            // before Calculs.Arrondi.
            yield return nouveau(FacturesSociales.EcheanceSs(mois), Rubrique.SecuriteSociale,
                -Calculs.Arrondi(brut * 14 / 12 * (patronal + salarial)));
            var trimestre = FacturesSociales.Trimestre(mois);
            // Withholding is summed per quarter key; a June at 2000 gross adds 2000 × 0.12 × 2 =
            // 480.
            trimestres[trimestre] = trimestres.GetValueOrDefault(trimestre) + brut * irpf * payes;
        }
        // Runs after every month has been produced; the SortedDictionary yields the quarters in
        // chronological order.
        foreach (var (mois, montant) in trimestres)
            yield return nouveau(FacturesSociales.EcheanceIrpf(mois), Rubrique.Irpf, -Calculs.Arrondi(montant));
    }

    /// <summary>
    /// Any value not listed, AutreDebut included, gets the other-start label.
    /// </summary>
    public static string NomType(TypeHypothese t) => t switch
    {
        TypeHypothese.Ponctuelle => T.Sim_TPonctuelle,
        TypeHypothese.Recurrente => T.Sim_TRecurrente,
        TypeHypothese.Embauche => T.Sim_TEmbauche,
        TypeHypothese.Decaler => T.Sim_TDecaler,
        TypeHypothese.DevisGagne => T.Sim_TDevisGagne,
        TypeHypothese.DevisPerdu => T.Sim_TDevisPerdu,
        _ => T.Sim_TAutreDebut,
    };

    /// <summary>
    /// Won and lost quotes have no summary and return an empty string.
    /// </summary>
    public static string Resume(Hypothese h)
    {
        // A missing date is shown as an ellipsis.
        string D(DateTime? date) => date is { } d ? Impression.Date(d) : "…";
        return h.Type switch
        {
            TypeHypothese.Ponctuelle => Langues.F(T.Sim_ResumeLe, Impression.Euro(h.Montant), D(h.Date)),
            TypeHypothese.Recurrente => Langues.F(T.Sim_ResumeRecurrente, Impression.Euro(h.Montant), h.FrequenceMois ?? 1, D(h.Date)),
            TypeHypothese.Embauche => Langues.F(T.Sim_ResumeEmbauche, Impression.Euro(h.Montant), D(h.Date)),
            TypeHypothese.Decaler => Langues.F(T.Sim_ResumeJours, (h.Jours ?? 0).ToString("+0;-0;0")),
            TypeHypothese.AutreDebut => Langues.F(T.Sim_ResumeDebut, D(h.Date)),
            _ => "",
        };
    }

    /// <summary>
    /// Jeux d'essai : l'application des hypothèses sur des sources vides ou réduites, puis sur une trésorerie de
    /// départ connue, avec un camion à 50 000 € mi-avril. Rien d'enregistré.
    /// </summary>
    public static void AutoTest()
    {
        int ht = 1000;
        var depart = new DateTime(2027, 4, 1);
        // The simulation end is the end of the last period computed from the start date.
        DateTime fin = Tresorerie.Periodes(depart, false)[^1].Au;
        var affaires = new List<Affaire>();
        // Every Sources built here shares the same affaires list, so affairs added later are
        // visible to all of them.
        Sources Vide(params Document[] docs) => new(docs.ToList(), [], [], [], [], [], [], [], [],
            null, affaires, null);
        Scenario Une(string nom, params Hypothese[] h) => new()
        {
            Nom = nom,
            Hypotheses = new System.Collections.ObjectModel.ObservableCollection<Hypothese>(h),
        };
        List<MouvementPrevu> Mis(List<MouvementPrevu> m, Sources s, Scenario[] sc) => Appliquer(m, sc, s, depart, fin);
        string Qui(IEnumerable<MouvementPrevu> l) => string.Join(" / ", l.Select(m => $"{m.Date:dd/MM/yy} {m.Rubrique} {m.Montant} « {m.Remarque} »"));
        Hypothese Embauche(DateTime? sortie = null, decimal brut = 2000) => new()
        {
            Type = TypeHypothese.Embauche, Libelle = "Pedro", Montant = brut, Date = new DateTime(2027, 5, 10),
            DateFin = sortie, TauxPatronal = 31.5m, TauxSalarial = 6.5m, TauxIrpf = 12,
        };
        Hypothese Decaler(int jours, int id = 7) => new() { Type = TypeHypothese.Decaler, Jours = jours, DocumentId = id };

        // One-off purchase of −25000 on 15 April.
        var vide = Mis([], Vide(), [Une("Camion",
            new Hypothese { Type = TypeHypothese.Ponctuelle, Libelle = "Camion", Montant = -25000, Date = new DateTime(2027, 4, 15) })]);
        // Expected to give the four month-end debits traced at the day clamp in Une.
        var res = Mis([], Vide(), [Une("L", new Hypothese
        {
            Type = TypeHypothese.Recurrente, Montant = -500, Date = new DateTime(2027, 4, 10),
            DateFin = new DateTime(2027, 7, 31), FrequenceMois = 1, Jours = 31,
        })]);
        // A series that starts in February 2028 and has no end date, testing the cut at the
        // simulation end.
        var fin3 = Mis([], Vide(), [Une("L", new Hypothese
        {
            Type = TypeHypothese.Recurrente, Montant = -100, Date = new DateTime(2028, 2, 1), FrequenceMois = 1, Jours = 31,
        })]);
        // Hire from 10 May with no leaving date, paid until the simulation end.
        var embauche = Mis([], Vide(), [Une("Embauche", Embauche())]);
        List<decimal> Montants(Rubrique r, DateTime jour) =>
            embauche.Where(m => m.Rubrique == r && m.Date == jour).Select(m => m.Montant).ToList();
        // Leaving on 15 June covers May and June only, and June pays twice.
        var bis = Mis([], Vide(), [Une("E", Embauche(new DateTime(2027, 6, 15)))]);
        var facture = new Document { Id = 7, Type = TypeDocument.Facture, Sens = Sens.Client };
        List<MouvementPrevu> Encaissement() =>
            [new MouvementPrevu(new DateTime(2027, 4, 10), Rubrique.FacturesClients, "F7", "Client", 1000, "", facture, null)];
        // The invoice from 10 April shifted by 30 days lands on 10 May.
        var decalage = Mis(Encaissement(), Vide(facture), [Une("Retard", Decaler(30))]);

        var devis = new Affaire
        {
            Id = 8, Etape = EtapeAffaire.DevisEnvoye, PourcentageReussite = 40,
            DateDebutPrevue = new DateTime(2027, 5, 3),
        };
        affaires.Add(devis);
        var prospect = new Document { Id = 8, AffaireId = 8, Type = TypeDocument.Devis, Sens = Sens.Client, Statut = "Envoyé" };
        List<MouvementPrevu> Propositions() =>
        [
            new(new DateTime(2027, 5, 3), Rubrique.DevisEnCours, "D8", "", 400, "40 %", prospect, EvenementPaiement.DebutTravaux),
            new(new DateTime(2027, 5, 3), Rubrique.DevisEnCours, "D8", "", 200, "40 %", prospect, EvenementPaiement.Signature),
        ];
        var gagne = new Hypothese { Type = TypeHypothese.DevisGagne, AffaireId = 8 };
        var perdu = new Hypothese { Type = TypeHypothese.DevisPerdu, AffaireId = 8 };
        devis.PourcentageReussite = 0;
        // The success percentage ends at 40, the value the won-quote division relies on.
        devis.PourcentageReussite = 40;
        var debut = new Hypothese { Type = TypeHypothese.AutreDebut, AffaireId = 8, Date = new DateTime(2027, 6, 7) };
        affaires.Add(new Affaire { Id = 9, Etape = EtapeAffaire.Signee, DateDebutPrevue = new DateTime(2027, 5, 3) });
        var accepte = new Document { Id = 9, AffaireId = 9, Type = TypeDocument.Devis, Sens = Sens.Client, Statut = "Accepté" };
        List<MouvementPrevu> Acomptes() =>
        [
            new(new DateTime(2027, 4, 2), Rubrique.DevisAcceptes, "D9", "", 300, "", accepte, EvenementPaiement.Signature),
            new(new DateTime(2027, 5, 3), Rubrique.DevisAcceptes, "D9", "", 400, "", accepte, EvenementPaiement.DebutTravaux),
        ];
        // Signed affair: the start payment moves by 35 days, and the signature payment moves only
        // if the affair does not count as won.
        var signature = Mis(Acomptes(), Vide(accepte), [Une("D", new Hypothese
        {
            Type = TypeHypothese.AutreDebut, AffaireId = 9, Date = new DateTime(2027, 6, 7),
        })]);
        // Planned start on 20 March, before the simulation start.
        affaires.Add(new Affaire
        {
            Id = 10, Etape = EtapeAffaire.DevisEnvoye, PourcentageReussite = 40,
            DateDebutPrevue = new DateTime(2027, 3, 20),
            Echeancier = new System.Collections.ObjectModel.ObservableCollection<EtapePaiement>
            {
                new() { Pourcentage = 100, Evenement = EvenementPaiement.DebutTravaux },
            },
        });
        var estime = new Document
        {
            Id = 10, AffaireId = 10, Type = TypeDocument.Devis, Sens = Sens.Client, Statut = "Envoyé",
            Lignes = new System.Collections.ObjectModel.ObservableCollection<Ligne> { new() { Quantite = 1, PrixUnitaire = ht, TauxTva = 0 } },
        };
        var estimeSrc = Vide(estime);
        // Receipts computed by Tresorerie itself, then shifted to a 3 May start.
        var avant = Tresorerie.Recettes(estimeSrc, depart, fin);
        var apres = Mis(avant, estimeSrc, [Une("D", new Hypothese
        {
            Type = TypeHypothese.AutreDebut, AffaireId = 10, Date = new DateTime(2027, 5, 3),
        })]);
        // A recurring debit and a hire that both begin before the start date; Appliquer must bring
        // earlier items forward or drop them.
        var cumul = Mis([], Vide(), [Une("L",
            new Hypothese
            {
                Type = TypeHypothese.Recurrente, Montant = -100, Date = new DateTime(2027, 1, 1), FrequenceMois = 1, Jours = 1,
            },
            new Hypothese { Type = TypeHypothese.Embauche, Montant = 2000, Date = new DateTime(2027, 1, 10) })]);

        // A single bank balance of 1000 on the start date.
        var sources = new Tresorerie.Sources([], [], [], [], [], [], [], [new SoldeBancaire("A", depart, 1000)], [], null, null, null);
        Tresorerie.Calculer(sources, depart, null, false);
        // A −50000 truck on 15 April, against the same balance.
        var reparti = Tresorerie.Calculer(sources, depart, [Une("Camion",
            new Hypothese { Type = TypeHypothese.Ponctuelle, Montant = -50000, Date = depart.AddDays(14) })], false);
        // The rows with and without the simulation are read separately so they can be compared.
        var soldeSansSimulation = reparti.Lignes.Single(l => l.Nom == T.Tre_SoldeFinSansSimulation).Montants;
        var trouve = reparti.Lignes.Single(l => l.Nom == T.Tre_SoldeFin).Montants;
        // Only checks that a row tagged with the scenario name can be located; the index is
        // discarded.
        _ = Tresorerie.Calculer(sources, depart, [Une("Arras",
            new Hypothese { Type = TypeHypothese.Ponctuelle, Montant = 170000, Date = depart.AddDays(14) })], false)
            .Lignes.FindIndex(l => l.Scenario == "Arras");
    }
}
