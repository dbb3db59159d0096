/*
 * Checks how planning bars become counted days and planned-hour lines for time entry. Fixed data
 * shared by the tests: the week of Monday 22 December 2025, the employee Ana at rate 20, and her
 * absences. AvecFeries loads two public holidays (25 December and 1 January) only while one
 * calculation runs. The last test checks that hours clocked against a bar reduce what remains to
 * plan only once.
 */
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>Les jours d'une barre de planning où le salarié travaille, et les heures prévues à reporter dans la saisie.</summary>
[Collection("Donnees")]
public class PlanningTests
{
    /// <summary>
    /// 22 December 2025 is a Monday, so AddDays(7) to AddDays(9) fall on 29, 30 and 31 December.
    /// </summary>
    static readonly DateTime Lundi = new(2025, 12, 22);
    static readonly Salarie Ana = new() { Id = 1, Nom = "Ana", TauxHoraire = 20 };
    /// <summary>
    /// These absences remove 29 to 31 December from every expected day list below.
    /// </summary>
    static readonly Absence[] Absences =
    [
        new() { SalarieId = 1, Type = TypeAbsence.Vacances, Du = Lundi.AddDays(7), Au = Lundi.AddDays(8) },
        new() { SalarieId = 1, Type = TypeAbsence.Compensation, Du = Lundi.AddDays(9), Au = Lundi.AddDays(9) },
    ];

    /// <summary>
    /// The finally block reloads the default data even when the calculation throws, so later tests
    /// in the "Donnees" collection never see the holidays.
    /// </summary>
    static T AvecFeries<T>(Func<T> calcul)
    {
        try
        {
            DonneesDeTest.Charger(new Societe { JoursFeries = "2025-12-25 Navidad\n2026-01-01 Año Nuevo" });
            return calcul();
        }
        finally { DonneesDeTest.Charger(); }
    }

    [Fact]
    public void JoursComptesSansFeriesWeekEndsNiAbsences()
    {
        // The bar runs from 22 December to 2 January. Working days are 22, 23, 24, 26 and 2,
        // because 25 December and 1 January are holidays and 29 to 31 December are absences. The
        // entry date of 23 December then drops the 22nd.
        var barre = new Planning { SalarieId = 1, Du = Lundi, Au = Lundi.AddDays(11) };
        var entre = new Salarie { Id = 1, DateEntree = Lundi.AddDays(1) };
        Assert.Equal([23, 24, 26, 2], AvecFeries(() => CalculsPlanning.JoursComptes(barre, entre, Absences).Select(j => j.Day).ToList()));
        // Une barre de week-end compte aussi samedi et dimanche.
        barre.WeekEnd = true;
        // With Ana, who has no entry date, the 22nd comes back. The weekend of 27 and 28 December
        // is added, while holidays and absences stay out.
        Assert.Equal([22, 23, 24, 26, 27, 28, 2], AvecFeries(() => CalculsPlanning.JoursComptes(barre, Ana, Absences).Select(j => j.Day).ToList()));
    }

    [Fact]
    public void LignesAReporterJusquAujourdhuiAvecLeurMotif()
    {
        // Bar 11 is Bruno's single day on 24 December. Bar 12 is on the closed site 6. Bar 13
        // belongs to employee 99, who is not in the employee list and gives no line.
        Planning[] barres =
        [
            new() { Id = 10, SalarieId = 1, ChantierId = 5, Du = Lundi, Au = Lundi.AddDays(11), HeuresParJour = 7 },
            new() { Id = 11, SalarieId = 2, ChantierId = 5, Du = Lundi.AddDays(2), Au = Lundi.AddDays(2) },
            new() { Id = 12, SalarieId = 1, ChantierId = 6, Du = Lundi, Au = Lundi },
            new() { Id = 13, SalarieId = 99, ChantierId = 5, Du = Lundi, Au = Lundi },
        ];
        // Bruno has no hourly rate, which yields the SansTaux reason for bar 11.
        Salarie[] salaries = [Ana, new() { Id = 2, Nom = "Bruno" }];
        HeuresChantier[] heures = [new() { SalarieId = 1, ChantierId = 5, Date = Lundi.AddDays(1), Heures = 8 }];
        Chantier[] chantiers = [new() { Id = 5 }, new() { Id = 6, DateFermeture = new DateTime(2025, 1, 1) }];

        // Lundi+4 (26 December) acts as the cut-off, and the expected lines stop there. The null
        // argument keeps every site.
        var lignes = AvecFeries(() => CalculsPlanning.LignesAReporter(Lundi, Lundi.AddDays(30), Lundi.AddDays(4), null,
            barres, salaries, Absences, heures, chantiers));
        // Lines are ordered by day, then by bar. The 8 h already entered on 23 December give
        // DejaSaisi rather than dropping the line.
        Assert.Equal([(22, 10, CalculsPlanning.MotifReport.Aucun), (22, 12, CalculsPlanning.MotifReport.ChantierFerme),
                      (23, 10, CalculsPlanning.MotifReport.DejaSaisi), (24, 10, CalculsPlanning.MotifReport.Aucun),
                      (24, 11, CalculsPlanning.MotifReport.SansTaux), (26, 10, CalculsPlanning.MotifReport.Aucun)],
            lignes.Select(l => (l.Jour.Day, l.Barre.Id, l.Motif)));
        // Prevu carries the bar's HeuresParJour of 7.
        Assert.Equal(7, lignes[0].Prevu);
        // Un chantier choisi ne garde que ses barres.
        Assert.All(AvecFeries(() => CalculsPlanning.LignesAReporter(Lundi, Lundi.AddDays(30), Lundi.AddDays(4), 6,
            barres, salaries, Absences, heures, chantiers)), l => Assert.Equal(12, l.Barre.Id));
    }

    [Fact]
    public void JoursSansPlanning_LesHeuresPointeesDUneBarreNeComptentQuUneFois()
    {
        // 4 h pointées devenues une barre de 4 h (Affectations.AffecterHeures) laissent 4 h à planifier, pas 0.
        var jeudi = new DateTime(2026, 1, 8);
        Planning[] barres = [new() { Id = 20, SalarieId = 1, ChantierId = 5, Du = jeudi, Au = jeudi, HeuresParJour = 4 }];
        HeuresChantier[] heures = [new() { SalarieId = 1, ChantierId = 5, Date = jeudi, Heures = 4, PlanningId = 20 }];
        Assert.Equal([(1, jeudi, jeudi, 1, 4m)], Affectations.JoursSansPlanning(jeudi, jeudi, [Ana], barres, [], heures, []));
    }
}
