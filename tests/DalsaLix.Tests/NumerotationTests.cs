using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>La numérotation des factures d'après le masque de la société, et celle des pièces Gestor.</summary>
public class NumerotationTests
{
    [Fact]
    public void FactureSauteLesNumerosPris()
    {
        int an = DateTime.Today.Year;
        Assert.Equal(($"F{an}-0007", 8), Donnees.NumeroLibre("FAAAA-NNNN", 5, [$"F{an}-0005", $"F{an}-0006"]));
        // Un compteur à zéro commence à 1.
        Assert.Equal(($"F{an}-01", 2), Donnees.NumeroLibre("FAAAA-NN", 0, []));
    }

    [Fact]
    public void GestorCompteParSerieEtParMois()
    {
        var compteurs = new NumerosGestor.Compteurs(["B2605003", "B26050XX", "A2605009"]);
        var mai = new DateTime(2026, 5, 10);
        Assert.Equal("B2605004", compteurs.Suivant('B', mai));
        Assert.Equal("B2605005", compteurs.Suivant('B', mai));
        Assert.Equal("B2606001", compteurs.Suivant('B', mai.AddMonths(1)));
        Assert.Equal("C2605001", compteurs.Suivant('C', mai));
    }
}
