/*
 * Finds documents, orders and real hour entries that lack a category, site or planning, and
 * attaches them in bulk. Each public Affecter method changes objects taken from Donnees, saves
 * them in one call to Donnees.EnregistrerOuAnnuler, and on failure resets the changed fields to
 * null or abandons the new plannings before returning null. On success it calls Donnees.Signaler
 * and returns counts. AffecterHeures works in a fixed order: it turns hour entries into plannings,
 * then fills the remaining uncovered days, then carries over checked report lines. DebutHeures
 * bounds every hour query from below.
 */
using DalsaLix.Models;

namespace DalsaLix.Services;

public static class Affectations
{
    public static List<Document> SansCategorie() =>
        Donnees.Documents
            .Where(d => d.CategorieId == null)
            .ToList();

    public static List<Commande> CommandesSansChantier() =>
        Donnees.Commandes.Where(c => c.ChantierId is null).ToList();

    public static List<Document> FacturesSansChantier() =>
        Donnees.Documents
            .Where(d =>
                d.Type == TypeDocument.Facture && d.ChantierId is null)
            .ToList();

    /// <summary>
    /// Only documents with no category are touched; a document keeps null when its third party is
    /// not found or has no category.
    /// </summary>
    internal static void PoserCategories(IEnumerable<Document> factures)
    {
        foreach (var d in factures.Where(d => d.CategorieId is null))
            d.CategorieId = Donnees.Tiers(d.TiersId)?.CategorieId;
    }

    /// <summary>
    /// Une vente prend le chantier de son devis d'origine, un achat
    /// celui de sa commande ; à défaut, le chantier donné.
    /// </summary>
    internal static void PoserChantier(
        IReadOnlyList<Commande> commandes,
        IReadOnlyList<Document> factures,
        int chantierId)
    {
        // Orders are handled first, so purchase invoices below can read the site just set on an
        // order from this same list.
        foreach (var c in commandes.Where(c => c.ChantierId is null))
            c.ChantierId = chantierId;
        // A sale takes the site of its origin quote, looked up in Donnees.Documents. A purchase
        // takes the site of the first of its orders that has one, searched in the given list
        // before Donnees.Commande. If nothing is found, it falls back to chantierId.
        foreach (var d in factures.Where(d => d.ChantierId is null))
            d.ChantierId =
                (d.Sens == Sens.Client
                    ? d.DevisOrigineId is { } devis
                        ? Donnees.Documents.FirstOrDefault(x => x.Id == devis)
                            ?.ChantierId
                        : null
                    : d.CommandeIds.Select(id =>
                            commandes.FirstOrDefault(c => c.Id == id)
                            ?? Donnees.Commande(id))
                        .FirstOrDefault(c => c?.ChantierId is not null)
                        ?.ChantierId)
                ?? chantierId;
    }

    /// <summary>
    /// Les jours où le salarié travaille et reste disponible sans que
    /// ses 8h soient couvertes par les plannings, les heures pointées
    /// et les rendez-vous. Les jours qui se suivent avec le même reste
    /// sont rassemblés en une plage.
    /// </summary>
    internal static List<(int SalarieId, DateTime Du, DateTime Au, int Jours, decimal Heures)>
        JoursSansPlanning(
            DateTime du,
            DateTime au,
            IEnumerable<Salarie> salaries,
            IEnumerable<Planning> plannings,
            IEnumerable<Absence> absences,
            IEnumerable<HeuresChantier> heures,
            IEnumerable<NoteSuivi> notes)
    {
        // The inputs are materialized once because they are scanned again for every employee.
        var p = plannings.ToList();
        var conges = absences.ToList();
        var h = heures.ToList();
        var rdv = notes.ToList();
        var resultat = new List<(int, DateTime, DateTime, int, decimal)>();
        foreach (var s in salaries)
        {
            // Per day, hours already covered for this employee: planned days counted by
            // JoursComptes plus real hours logged without a planning between DebutHeures and today. Example: 3h
            // planned and 2h logged on one day give 5h, so a remainder of 3h.
            var pointees = p.Where(
                    x => x.SalarieId == s.Id)
                .SelectMany(x => CalculsPlanning.JoursComptes(x, s, conges)
                    .Select(j => (Jour: j, Heures: x.HeuresParJour)))
                .Concat(h.Where(
                        x => x.SalarieId == s.Id
                            && x.PlanningId is null
                            && x.Date is { } hDate
                            && hDate.Date >= DebutHeures
                            && hDate.Date <= DateTime.Today)
                    .Select(h => (Jour: h.Date!.Value.Date, h.Heures)))
                .GroupBy(x => x.Jour)
                .ToDictionary(g => g.Key, g => g.Sum(x => x.Heures));
            (DateTime Du, DateTime Au, int Jours, decimal Heures)? barre = null;
            for (var j = du.Date; j <= au.Date; j = j.AddDays(1))
            {
                // Non-working and unavailable days are skipped without closing the open range. A
                // Friday and the next Monday with the same remainder therefore form one range
                // spanning the weekend, with Jours counting 2.
                if (!Feries.Travaille(s.Id, j, conges, false))
                    continue;
                if (Conges.SalariesDisponibles([s], conges, j)
                    .Count == 0)
                    continue;
                // Appointment hours also cut the remainder, which can go negative. Example: 3h
                // planned plus 2h logged plus 4h of appointments gives -1, so the day counts as
                // covered.
                var reste = 8m
                    - pointees.GetValueOrDefault(j)
                    - CalculsPlanning.HeuresRendezVous(s.Id, j, rdv);
                // The open range closes on a covered day or when the remainder changes. Example:
                // remainders 3, 3, 5 on three days give one 2-day range at 3h, then a 1-day range
                // at 5h.
                if (reste <= 0 || barre is { } en_cours && en_cours.Heures != reste)
                    Barrer();
                if (reste > 0)
                    barre = barre is { } b
                        ? (b.Du, j, b.Jours + 1, reste)
                        : (j, j, 1, reste);
            }
            // Flushes the range still open after the last day.
            Barrer();

            // Local function; it reads and clears the barre variable of the current employee.
            void Barrer()
            {
                if (barre is { } b)
                    resultat.Add((s.Id, b.Du, b.Au, b.Jours, b.Heures));
                barre = null;
            }
        }
        return resultat;
    }

    /// <summary>
    /// Les heures pointées au réel hors planning, regroupées par
    /// salarié, chantier et jour.
    /// </summary>
    internal static List<IGrouping<(int SalarieId, int ChantierId, DateTime Date), HeuresChantier>>
        SaisiesSansBarre(IEnumerable<HeuresChantier> heures) =>
        heures
            .Where(
                h => h.PlanningId is null
                    && h.Date is { } date
                    && date.Date >= DebutHeures
                    && date.Date <= DateTime.Today
                    && h.Heures > 0)
            .GroupBy(h => (h.SalarieId, h.ChantierId, h.Date!.Value.Date))
            .ToList();

    /// <summary>
    /// Shared lower bound for logged hours, uncovered days and report lines.
    /// </summary>
    public static readonly DateTime DebutHeures = new(2026, 1, 7);

    public static List<CalculsPlanning.LigneReport> LignesHeures()
        => CalculsPlanning.LignesAReporter(
            DebutHeures, DateTime.Today, DateTime.Today, null,
            Donnees.Plannings, Donnees.Salaries, Donnees.Absences,
            Donnees.Heures, Donnees.Chantiers);

    /// <summary>
    /// Le nombre de jours sans planning depuis le début des heures.
    /// </summary>
    public static int JoursAPlanifier()
        => JoursSansPlanning(
                DebutHeures, DateTime.Today,
                Donnees.Salaries, Donnees.Plannings,
                Donnees.Absences, Donnees.Heures, Donnees.Notes)
            .Sum(t => t.Jours);

    /// <summary>
    /// Counts groups, one per employee, site and day, not individual entries.
    /// </summary>
    public static int HeuresSansBarre() => SaisiesSansBarre(Donnees.Heures).Count;

    /// <summary>
    /// Barres counts the presumed plannings and JoursPlanifies their days. JoursPasses and Heures
    /// cover the carried-over lines. NonPasses counts locked lines, or every line when the
    /// carry-over fails. BarresSaisies counts plannings built from hour entries.
    /// </summary>
    public record BilanHeures(
        int Barres, int JoursPlanifies, int JoursPasses,
        decimal Heures, int NonPasses, int BarresSaisies);

    /// <summary>
    /// Crée un planning pour chaque saisie d'heures hors planning, puis
    /// pose les jours sans planning sur le chantier et reporte les
    /// lignes cochées. <c>null</c> quand l'enregistrement échoue.
    /// </summary>
    public static BilanHeures? AffecterHeures(int chantierId)
    {
        // Holds plannings and their entries together, so that a single save covers both.
        var nouveaux = new List<object>();

        foreach (var groupe in SaisiesSansBarre(Donnees.Heures))
        {
            // The one-day planning uses the entry's own site, not chantierId, and its daily hours
            // are the sum of the group.
            var planning = Donnees.NouveauPlanning(
                groupe.Key.SalarieId, groupe.Key.ChantierId,
                groupe.Key.Date, groupe.Key.Date);
            planning.HeuresParJour = groupe.Sum(h => h.Heures);
            planning.WeekEnd = groupe.Key.Date.DayOfWeek is DayOfWeek.Sunday or DayOfWeek.Saturday;
            // An incomplete planning is dropped; its entries keep a null PlanningId and stay
            // unplanned.
            if (Donnees.Incomplet(planning) is not null)
            {
                Donnees.Abandonner(planning);
                continue;
            }
            foreach (var h in groupe)
                h.PlanningId = planning.Id;
            nouveaux.AddRange([planning, .. groupe]);
        }
        // On failure, the links are cleared and the new plannings abandoned, so nothing from this
        // step remains.
        if (nouveaux.Count > 0 && !Donnees.EnregistrerOuAnnuler([.. nouveaux]))
        {
            foreach (var h in nouveaux.OfType<HeuresChantier>())
                h.PlanningId = null;
            nouveaux.OfType<Planning>().ToList().ForEach(Donnees.Abandonner);
            return null;
        }

        // Puis les jours sans planning, après les heures qui viennent
        // d'être planifiées.
        var barres = nouveaux.OfType<Planning>().Count();
        // This must run after the save above: the entries that now have a PlanningId drop out of
        // the logged-hours side of the calculation.
        var jours = JoursSansPlanning(
            DebutHeures, DateTime.Today,
            Donnees.Salaries, Donnees.Plannings,
            Donnees.Absences, Donnees.Heures, Donnees.Notes);

        // Each uncovered range becomes one planning on chantierId, with the range's remainder as
        // hours per day.
        var presumees = jours.Select(t =>
                {
                    var planning = Donnees.NouveauPlanning(
                        t.SalarieId, chantierId, t.Du, t.Au);
                    planning.HeuresParJour = t.Heures;
                    return planning;
                })
            .ToList();
        // Any incomplete planning cancels the whole batch, and only the first message is shown.
        // The entry plannings saved above stay saved.
        if (presumees.Select(Donnees.Incomplet).FirstOrDefault(m => m is not null) is { } erreur)
        {
            presumees.ForEach(Donnees.Abandonner);
            Fenetres.Informer(erreur);
            return null;
        }
        if (!Donnees.EnregistrerOuAnnuler([.. presumees]))
        {
            presumees.ForEach(Donnees.Abandonner);
            return null;
        }

        // The lines are computed after both saves. Only checked lines are carried over, each with
        // its Prevu amount.
        var lignes = LignesHeures();
        var reportees = lignes.Where(l => l.Cochee).ToList();
        if (reportees.Count > 0)
        {
            var cp = new List<(CalculsPlanning.LigneReport, decimal)>();
            cp.AddRange(reportees.Select(l => (l, l.Prevu)));
            // A failed carry-over still returns a result, with zero lines carried and without
            // calling Signaler.
            if (!Donnees.Reporter([.. cp]))
                return new(
                    presumees.Count,
                    jours.Sum(t => t.Jours),
                    0, 0, lignes.Count,
                    barres);
        }

        Donnees.Signaler();
        return new(
            presumees.Count,
            jours.Sum(t => t.Jours),
            reportees.Count, reportees.Sum(l => l.Prevu),
            lignes.Count(l => l.Verrouillee),
            barres);
    }

    /// <summary>Pose sur les documents sans catégorie celle de leur
    /// tiers. <c>null</c> quand l'enregistrement échoue.</summary>
    public static int? AffecterCategories()
    {
        // Every document without a category is saved, including those still left without one, and
        // all of them count in the result.
        var documents = SansCategorie();
        PoserCategories(documents);
        // Resetting to null on failure restores the state each document had before.
        if (!Donnees.EnregistrerOuAnnuler([.. documents]))
        {
            foreach (var d in documents)
                d.CategorieId = null;
            return null;
        }
        Donnees.Signaler();
        return documents.Count;
    }

    /// <summary>Rattache les commandes et les factures sans chantier.
    /// <c>null</c> quand l'enregistrement échoue.</summary>
    public static (int Commandes, int Factures)? AffecterChantier(int chantierId)
    {
        // Every order and invoice here had no site, so resetting to null on failure restores their
        // prior state.
        var commandes = CommandesSansChantier();
        var factures = FacturesSansChantier();
        PoserChantier(commandes, factures, chantierId);
        if (!Donnees.EnregistrerOuAnnuler([.. commandes, .. factures]))
        {
            foreach (var c in commandes)
                c.ChantierId = null;
            foreach (var d in factures)
                d.ChantierId = null;
            return null;
        }
        Donnees.Signaler();
        return (commandes.Count, factures.Count);
    }
}
