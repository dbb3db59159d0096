using DalsaLix.Models;

namespace DalsaLix.Tests;

/// <summary>Les calculs de montants : arrondi au centime, HT d'un TTC, lecture des montants saisis.</summary>
public class CalculsTests
{
    [Fact]
    public void ArrondiEtHtDepuisTtc()
    {
        Assert.Equal(1.01m, Calculs.Arrondi(1.005m));
        Assert.Equal(-1.01m, Calculs.Arrondi(-1.005m));
        Assert.Equal(100m, Calculs.HtDepuisTtc(121m, 21m));
        Assert.Equal(8.26m, Calculs.HtDepuisTtc(10m, 21m));
    }

    [Fact]
    public void LitLesMontantsFrancaisEtEspagnols()
    {
        Assert.Equal(1234.56m, Calculs.LireMontant("1 234,56"));
        Assert.Equal(1234.56m, Calculs.LireMontant("1\u202f234,56 €"));
        Assert.Equal(1234.56m, Calculs.LireMontant("1.234,56"));
        Assert.Equal(1234567m, Calculs.LireMontant("1.234.567"));
        Assert.Equal(-12.5m, Calculs.LireMontant("-12,5"));
        Assert.Equal(12.5m, Calculs.LireMontant("12.5"));
        // Un champ vide ou illisible ne donne pas de montant.
        Assert.Null(Calculs.LireMontant(""));
        Assert.Null(Calculs.LireMontant("12/03"));
    }
}
