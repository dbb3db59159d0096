using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>Le choix des actions à avertir un jour donné, et le genre de leur courriel.</summary>
public class AvertissementsTests
{
    static ActionCandidate Action(int id, DateTime date, int jours, DateTime? averti = null, bool avecAdresse = true) =>
        new(id, 1, 1, date, jours, averti, "Rappeler le client", new SujetEmail("A12 · Client", "Nouvelle", "", "", []),
            avecAdresse ? ["resp@exemple.es"] : []);

    [Fact]
    public void ActionsAvertiesLesJoursOuvresUneFoisLeDelaiAtteint()
    {
        var lundi = new DateTime(2025, 11, 17, 8, 0, 0);
        var actions = new[]
        {
            Action(1, lundi.AddDays(2), 2),
            Action(2, lundi.AddDays(3), 2),
            Action(3, lundi.AddDays(-1), 0, lundi.AddDays(-1)),
            Action(4, lundi, 0, lundi.AddHours(-1)),
            Action(5, lundi, 0, avecAdresse: false),
        };
        // Délai atteint, ou en retard et pas encore averti aujourd'hui ; jamais sans adresse.
        Assert.Equal([1, 3], Avertissements.AAvertir(actions, lundi).Select(a => a.Id));
        // Rien le samedi, ni avant 7 h.
        Assert.Empty(Avertissements.AAvertir(actions, lundi.AddDays(-2)));
        Assert.Empty(Avertissements.AAvertir(actions, lundi.Date.AddHours(6)));

        Assert.Equal("En retard", Avertissements.Genre(actions[2], lundi));
        Assert.Equal("Premier", Avertissements.Genre(actions[0], lundi));
        Assert.Equal("Rappel", Avertissements.Genre(actions[0] with { AvertiLe = lundi.AddDays(-1) }, lundi));
    }
}
