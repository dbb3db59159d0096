using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>Chaque texte que le programme lit a sa valeur dans chaque langue, et ses formats se composent.</summary>
public class TextesTests
{
    [Fact]
    public void ChaqueTexteAUneValeurQuiSeFormate()
    {
        var noms = typeof(T).GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
            .Where(p => p.PropertyType == typeof(string)).Select(p => p.Name).ToList();
        // Le français est la ressource neutre ; l'espagnol et l'anglais, leurs assemblages satellites.
        var francais = T.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, false)!;
        foreach (var langue in Langues.Codes)
        {
            var jeu = langue == Langues.Codes[0] ? francais : T.ResourceManager.GetResourceSet(CultureInfo.GetCultureInfo(langue), true, false)!;
            var textes = noms.Select(n => (Nom: n, Texte: jeu.GetString(n), Francais: francais.GetString(n))).ToList();
            Assert.Empty(textes.Where(t => t.Texte is null).Select(t => langue + " " + t.Nom));

            // Les arguments que le français reçoit : seul un format mal écrit, ou qui en demande d'autres, lève.
            Assert.Empty(textes.Where(t => t.Texte!.Contains('{') && !SeFormate(Plateforme.AvecCmd(t.Texte), Arguments(t.Francais!)))
                               .Select(t => langue + " " + t.Nom));
        }
        Assert.Equal("Salir de la aplicación", Langues.Texte("Menu_Quitter", "es"));
    }

    private static object[] Arguments(string francais)
        => Enumerable.Range(0, Regex.Matches(francais, @"\{(\d+)").Select(m => int.Parse(m.Groups[1].Value) + 1).DefaultIfEmpty(0).Max())
                     .Cast<object>().ToArray();

    private static bool SeFormate(string modele, object[] arguments)
    {
        try { Langues.F(modele, arguments); return true; }
        catch (FormatException) { return false; }
    }
}
