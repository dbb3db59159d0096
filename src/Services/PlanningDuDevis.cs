using DalsaLix.Models;

namespace DalsaLix.Services;

// Barres de planning tirées de la main-d'œuvre d'un devis, un salarié par barre.
public static class PlanningDuDevis
{
    // Repère le planning d'un devis dans la propriété Notes des barres qu'il a posées.
    public static string Note(Document d) => $"Devis {d.Numero}";

    // Vrai si le chantier du devis porte déjà des barres notées de ce devis.
    public static bool ACreeSesBarres(Document d, IEnumerable<Planning> plannings)
        => plannings.Any(p => p.ChantierId == d.ChantierId && p.Notes.Split('\n').Contains(Note(d)));

    // Heures par salarié d'un devis, les lignes sans salarié hors comptage
    public static List<(int salarieId, decimal heures)> HeuresParSalarie(Document d)
        => d.Lignes.SelectMany(l => l.MainOeuvre.Select(m => (m.SalarieId, l.Quantite * m.Heures)))
                   .Where(x => x.SalarieId > 0)
                   .GroupBy(x => x.SalarieId)
                   .Select(g => (g.Key, g.Sum(x => x.Item2)))
                   .Where(x => x.Item2 > 0)
                   .ToList();

    /// <summary>
    /// Only Saturday and Sunday count as non-working here; public holidays and absences are checked
    /// later in Barres.
    /// </summary>
    private static bool Ouvre(DateTime j) => j.DayOfWeek is not (DayOfWeek.Saturday or DayOfWeek.Sunday);

    private static DateTime ProchainOuvre(DateTime j)
    {
        j = j.Date;
        while (!Ouvre(j))
            j = j.AddDays(1);
        return j;
    }

    // Démarrage : le premier jour ouvré à partir de debutPrevu, sinon du lendemain
    // d'aujourd'hui, repoussé au premier jour ouvré après la dernière barre du chantier.
    public static DateTime Debut(DateTime? debutPrevu, IEnumerable<Planning> barresDuChantier, DateTime aujourdhui)
    {
        // For example, with no planned start and today a Friday, Saturday is tried first and the
        // start moves to Monday.
        var debut = ProchainOuvre(debutPrevu ?? aujourdhui.AddDays(1));
        // Casting to DateTime? makes Max return null on an empty sequence instead of throwing.
        var fin = barresDuChantier.Select(p => (DateTime?)p.Au).Max();
        // The start is pushed back only when the site's last bar would otherwise overlap it or
        // come after it.
        if (fin is DateTime f && ProchainOuvre(f.AddDays(1)) > debut)
            debut = ProchainOuvre(f.AddDays(1));
        return debut;
    }

    // Barres du devis à partir de `debut` : un jour retenu par tranche de 8 heures par
    // salarié, en sautant les jours non travaillés et ceux où le salarié n'est pas
    // disponible. Un salarié qui n'a pas assez de jours retenus dans les deux ans n'a
    // pas de barre.
    public static List<Planning> Barres(Document d, int chantierId, DateTime debut,
        IEnumerable<Salarie> salaries, IEnumerable<Absence> absences)
    {
        var salaries_ = salaries.ToList();
        var absences_ = absences.ToList();
        var barres = new List<Planning>();
        foreach (var (salarieId, heures) in HeuresParSalarie(d))
        {
            // A worker id that is not in the list gets no bar.
            if (salaries_.FirstOrDefault(s => s.Id == salarieId) is not { } salarie)
                continue;
            // Partial days are rounded up: 20 hours gives ceil(2.5) = 3 days, and 8 hours gives 1.
            var jours = (int)Math.Ceiling(heures / 8m);
            var retenus = new List<DateTime>();
            // The search stops two years after the start date, so a worker who is never available
            // cannot make the loop run forever.
            for (var j = debut.Date; retenus.Count < jours && j <= debut.AddYears(2); j = j.AddDays(1))
            {
                if (!Feries.Travaille(salarie.Id, j, absences_, false))
                    continue;
                if (Conges.SalariesDisponibles([salarie], absences_, j).Count == 0)
                    continue;
                retenus.Add(j);
            }
            // A bar runs from the first to the last retained day and can span skipped days in
            // between; a worker with too few days gets no bar at all.
            if (retenus.Count >= jours)
                barres.Add(new Planning { SalarieId = salarieId, ChantierId = chantierId, Du = retenus[0], Au = retenus[^1], Notes = Note(d) });
        }
        return barres;
    }

    // Exerce Barres sur un petit devis : trois salariés, dont un sorti deux jours après le
    // démarrage, et une absence du salarié 1 le lendemain.
    public static void AutoTest()
    {
        // 1 March 2027 is a Monday, so the first day is a working day.
        var aujourdhui = new DateTime(2027, 03, 01);
        var salarie1 = new Salarie { Id = 1 };
        var salarie2 = new Salarie { Id = 2 };
        var salarieSorti = new Salarie { Id = 3, DateSortie = aujourdhui.AddDays(2) };
        var devis = new Document { Numero = "D-1" };
        // Hours are quantity times hours: worker 1 gets 2×10 + 4 = 24 hours, or 3 days; worker 2
        // gets 4 hours, or 1 day; worker 3 gets 40 hours, or 5 days; the line with id 0 is left
        // out of the count.
        devis.Lignes =
        [
            Lignes(2m, (1, 10m), (2, 2m)),
            Lignes(1m, (1, 4m), (3, 40m), (0, 5m)),
        ];

        // The result is not checked, so this test only shows that Barres runs without an
        // exception.
        Barres(devis, 9, aujourdhui,
            [salarie1, salarie2, salarieSorti],
            [new Absence { SalarieId = 1, Du = aujourdhui.AddDays(1), Au = aujourdhui.AddDays(1) }]);
    }

    // Ligne de devis avec sa main-d'œuvre, pour l'auto-test
    internal static Ligne Lignes(decimal q, params (int salarie, decimal heures)[] mo)
        => new() { Quantite = q, MainOeuvre = [.. mo.Select(m => new LigneMainOeuvre { SalarieId = m.salarie, Heures = m.heures })] };
}
