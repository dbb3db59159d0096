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
