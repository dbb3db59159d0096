using System.Reflection;
using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>Chaque texte que le programme lit a sa valeur, et ses formats se composent.</summary>
public class TextesTests
{
    [Fact]
    public void ChaqueTexteAUneValeurQuiSeFormate()
    {
        var textes = typeof(T).GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
            .Where(p => p.PropertyType == typeof(string))
            .Select(p => (p.Name, Texte: (string?)p.GetValue(null))).ToList();
        Assert.Empty(textes.Where(t => t.Texte is null).Select(t => t.Name));

        // Assez d'arguments pour chaque {n} : seul un format mal écrit lève.
        var arguments = Enumerable.Range(0, 10).Cast<object>().ToArray();
        Assert.Empty(textes.Where(t => t.Texte!.Contains('{') && !SeFormate(Plateforme.AvecCmd(t.Texte), arguments))
                           .Select(t => t.Name));
    }

    private static bool SeFormate(string modele, object[] arguments)
    {
        try { Langues.F(modele, arguments); return true; }
        catch (FormatException) { return false; }
    }
}
