using System.Text.Json;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>Les charges sociales tirées des bulletins, et les jours fériés proposés.</summary>
public class SalariesTests
{
    [Fact]
    public void SecuriteSocialeDuMoisEtIrpfDuTrimestre()
    {
        BulletinSalaire[] bulletins =
        [
            new() { Periode = new DateTime(2025, 4, 1), CotisationsSalariales = 127, CotisationsPatronales = 640, RetenueIrpf = 240 },
            new() { Periode = new DateTime(2025, 4, 1), PagaExtra = true, CotisationsSalariales = 60, CotisationsPatronales = 300, RetenueIrpf = 100 },
            new() { Periode = new DateTime(2025, 6, 1), CotisationsSalariales = 130, CotisationsPatronales = 650, RetenueIrpf = 250 },
            new() { Periode = new DateTime(2025, 7, 1), CotisationsSalariales = 1, CotisationsPatronales = 1, RetenueIrpf = 1000 },
        ];
        // SS : les deux parts du mois, prime comprise ; IRPF : le trimestre entier.
        Assert.Equal((1127m, 780m), (FacturesSociales.MontantSs(bulletins, new DateTime(2025, 4, 15)), FacturesSociales.MontantSs(bulletins, new DateTime(2025, 6, 1))));
        Assert.Equal(590m, FacturesSociales.MontantIrpf(bulletins, new DateTime(2025, 5, 1)));
        // La SS d'avril se paie fin mai, l'IRPF du 2e trimestre le 20 juillet.
        Assert.Equal((new DateTime(2025, 5, 31), new DateTime(2025, 7, 20)),
            (FacturesSociales.EcheanceSs(new DateTime(2025, 4, 1)), FacturesSociales.EcheanceIrpf(new DateTime(2025, 4, 1))));
    }

    [Fact]
    public void FeriesLusDansLaReponseDeNager()
    {
        using var json = JsonDocument.Parse("""
            [{"date":"2026-01-01","localName":"Año Nuevo","global":true,"counties":null},
             {"date":"2026-03-19","localName":"San José","global":false,"counties":["ES-VC","ES-MD"]},
             {"date":"2026-04-23","localName":"San Jorge","global":false,"counties":["ES-AR"]},
             {"date":"2026-12-25","localName":"Navidad","global":true,"counties":null}]
            """);
        var lus = Feries.LireNager(json.RootElement);
        Assert.Equal([("01-01", "Año Nuevo"), ("03-19", "San José"), ("12-25", "Navidad")], lus.Select(f => (f.Date.ToString("MM-dd"), f.Nom)));
        // San José est ajouté quand le service ne le donne pas, et le nom du service reste sinon.
        Assert.Equal("San José", Feries.Completer(lus, 2026)[1].Nom);
        Assert.Equal([1, 3, 12], Feries.Completer([lus[0], lus[2]], 2026).Select(f => f.Date.Month));
    }
}
