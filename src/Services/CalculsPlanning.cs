namespace DalsaLix.Services;

/// <summary>Les jours d'une barre de planning où le salarié travaille vraiment, les heures prises par
/// ses rendez-vous, et les heures prévues au planning à reporter dans la saisie d'heures.</summary>
public static class CalculsPlanning
{
    /// <summary>Pourquoi une ligne ne se reporte pas d'elle-même.</summary>
    public enum MotifReport { Aucun, DejaSaisi, ChantierFerme, SansTaux }

    /// <summary>Un jour d'une barre à reporter en heures. Déjà saisi ou chantier fermé : verrouillée ;
    /// sans taux horaire : laissée décochée.</summary>
    public record LigneReport(Planning Barre, DateTime Jour, decimal Prevu, MotifReport Motif)
    {
        public bool Verrouillee => Motif is MotifReport.DejaSaisi or MotifReport.ChantierFerme;
        public bool Cochee => Motif == MotifReport.Aucun;
    }

    /// <summary>Les totaux d'un chantier dans le planning : jours et heures posés.</summary>
    public record TotauxChantier(int Jours, decimal Heures);

    /// <summary>Les jours de la barre que le salarié travaille : ni férié, ni week-end (sauf barre de
    /// week-end), ni compensation, et où il est disponible (présent, sans absence).</summary>
    public static IEnumerable<DateTime> JoursComptes(Planning barre, Salarie s, IEnumerable<Absence> conges)
    {
        var absences = conges.Where(a => a.SalarieId == s.Id).ToList();
        for (var j = barre.Du.Date; j <= barre.Au.Date; j = j.AddDays(1))
            if (Feries.Travaille(s.Id, j, absences, barre.WeekEnd) && Conges.SalariesDisponibles([s], absences, j).Count > 0)
                yield return j;
    }

    /// <summary>Les heures des rendez-vous du salarié ce jour-là (ceux qui comptent encore).</summary>
    public static decimal HeuresRendezVous(int salarieId, DateTime jour, IEnumerable<NoteSuivi> rdv) =>
        rdv.Where(n => n.RdvCompte && n.SalarieIds.Contains(salarieId) && n.DateAction?.Date == jour.Date)
            .Sum(n => n.DureeRdv ?? 0);

    /// <summary>Les jours comptés des barres entre du et au, jamais après aujourd'hui, pour le chantier
    /// donné (tous à défaut), avec les heures prévues par jour et ce qui s'oppose au report.</summary>
    public static List<LigneReport> LignesAReporter(DateTime du, DateTime au, DateTime aujourdhui, int? chantierId,
        IEnumerable<Planning> plannings, IEnumerable<Salarie> salaries, IEnumerable<Absence> absences,
        IEnumerable<HeuresChantier> heures, IEnumerable<Chantier> chantiers)
    {
        var conges = absences.ToList();
        var saisies = heures.Where(h => h.Date is not null).ToList();
        var lignes = new List<(LigneReport Ligne, string Nom)>();
        foreach (var barre in plannings.Where(p => chantierId is null || p.ChantierId == chantierId))
        {
            // A bar whose employee is unknown has nobody to enter hours for.
            if (salaries.FirstOrDefault(s => s.Id == barre.SalarieId) is not { } salarie) continue;
            var ferme = chantiers.FirstOrDefault(c => c.Id == barre.ChantierId) is { Ouvert: false };
            foreach (var j in JoursComptes(barre, salarie, conges).Where(j => j >= du.Date && j <= au.Date && j <= aujourdhui.Date))
            {
                // Hours already entered for this employee that day, from this bar or on its site.
                var motif = saisies.Any(h => h.SalarieId == salarie.Id && h.Date!.Value.Date == j
                                             && (h.PlanningId == barre.Id || h.ChantierId == barre.ChantierId))
                    ? MotifReport.DejaSaisi
                    : ferme ? MotifReport.ChantierFerme
                    : salarie.TauxHoraire == 0 ? MotifReport.SansTaux
                    : MotifReport.Aucun;
                lignes.Add((new LigneReport(barre, j, barre.HeuresParJour, motif), salarie.ToString()));
            }
        }
        return lignes.OrderBy(l => l.Ligne.Jour).ThenBy(l => l.Nom, StringComparer.CurrentCultureIgnoreCase)
            .Select(l => l.Ligne).ToList();
    }
}
