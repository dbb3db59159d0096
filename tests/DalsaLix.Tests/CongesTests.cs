using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>Le solde de congés : droit au prorata de la présence, absence coupée au 31 décembre, report d'une année sur l'autre.</summary>
public class CongesTests
{
    [Fact]
    public void SoldeAuProrataEtReportAuChangementDAnnee()
    {
        var s = new Salarie { Id = 1, DateEntree = new DateTime(2025, 7, 2), JoursVacancesAn = 30 };
        Absence[] absences =
        [
            new() { SalarieId = 1, Type = TypeAbsence.Vacances, Du = new DateTime(2025, 12, 22), Au = new DateTime(2026, 1, 4) },
            new() { SalarieId = 1, Type = TypeAbsence.Baja, Du = new DateTime(2025, 11, 3), Au = new DateTime(2025, 11, 5) },
            new() { SalarieId = 2, Type = TypeAbsence.Vacances, Du = new DateTime(2025, 8, 1), Au = new DateTime(2025, 8, 31) },
        ];

        var a2025 = Conges.Solde(s, absences, 2025, new DateTime(2026, 3, 1));
        Assert.Equal((15.0m, 0m, 10m, 3, 5.0m), (a2025.Droit, a2025.Report, a2025.Pris, a2025.Bajas, a2025.Solde));

        // Fin janvier 2026 : 31 jours de droit (2,5), le solde de 2025 reporté, 4 jours pris.
        var a2026 = Conges.Solde(s, absences, 2026, new DateTime(2026, 1, 31));
        Assert.Equal((2.5m, 5.0m, 4m, 3.5m), (a2026.Droit, a2026.Report, a2026.Pris, a2026.Solde));

        // Un report saisi pour l'année remplace le solde de l'année d'avant.
        s.ReportAnnee = 2026; s.ReportJours = 7;
        Assert.Equal(5.5m, Conges.Solde(s, absences, 2026, new DateTime(2026, 1, 31)).Solde);
    }
}

/// <summary>Un salarié parti : plus de nouvelle absence ; une absence hors de sa présence, à l'envers ou
/// qui en chevauche une autre ne s'enregistre pas.</summary>
[Collection("Donnees")]
public class AbsencesRefuseesTests
{
    [Fact]
    public void SalariePartiEtAbsencesHorsPresenceOuChevauchees()
    {
        var parti = new Salarie { Id = 1, Nom = "Garcia", DateSortie = new DateTime(2026, 11, 30) };
        Assert.Equal(T.Inc_AbsenceSalarieParti, Conges.RefusNouvelleAbsence(parti, new DateTime(2026, 12, 13)));
        Assert.Null(Conges.RefusNouvelleAbsence(parti, new DateTime(2026, 11, 30)));
        Assert.Null(Conges.RefusNouvelleAbsence(new Salarie { Id = 2 }, new DateTime(2026, 12, 13)));
        try
        {
            DonneesDeTest.Charger(salaries: [parti], absences: [new() { Id = 1, SalarieId = 1, Du = new(2026, 11, 2), Au = new(2026, 11, 6) }]);
            string? Refus(int mDu, int jDu, int mAu, int jAu) =>
                Donnees.Incomplet(new Absence { Id = 9, SalarieId = 1, Du = new(2026, mDu, jDu), Au = new(2026, mAu, jAu) });
            Assert.Equal([T.Inc_AbsenceSalarieParti, T.Inc_AbsenceApresSortie, T.Inc_AbsenceChevauche, T.Inc_AbsenceDates, null],
                [Refus(12, 1, 12, 3), Refus(11, 27, 12, 2), Refus(11, 5, 11, 9), Refus(11, 20, 11, 16), Refus(11, 16, 11, 20)]);
        }
        finally { DonneesDeTest.Charger(); }
    }
}
