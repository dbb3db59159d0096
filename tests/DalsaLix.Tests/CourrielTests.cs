using System.Text;
using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>La composition d'un courriel : destinataires, réponse, invitation, logo à côté de la signature.</summary>
public class CourrielTests
{
    [Fact]
    public void CourrielComposeAvecLogoEtInvitation()
    {
        Assert.Equal(["a@exemple.es", "b@exemple.es"], Courriel.Adresses([" a@exemple.es", "A@EXEMPLE.es", "pas une adresse", "b@exemple.es"]));

        byte[] png = [137, 80, 78, 71, 13, 10, 26, 10];
        var annulation = new PieceJointe("rdv.ics", Encoding.UTF8.GetBytes("BEGIN:VCALENDAR\nMETHOD:CANCEL\nEND:VCALENDAR"));
        using var m = Courriel.Composer("societe@exemple.es", ["client@exemple.es"], "Rendez-vous",
            "Bonjour,\n\nDétails : https://exemple.es/rdv\n\nMarie\n600 000 000", [annulation], png, "marie@exemple.es");
        Assert.Equal("marie@exemple.es", m.ReplyToList.Single().Address);
        Assert.Equal("CANCEL", m.Attachments.Single().ContentType.Parameters["method"]);
        var vue = m.AlternateViews.Single();
        Assert.Equal("logo", vue.LinkedResources.Single().ContentId);
        var html = new StreamReader(vue.ContentStream).ReadToEnd();
        Assert.Contains("<a href=\"https://exemple.es/rdv\">", html);
        // Le dernier paragraphe, deux lignes, va à côté du logo haut de deux lignes.
        Assert.Contains("height=\"36\"", html);
        Assert.Contains("Marie<br>600 000 000</td>", html);

        // Un logo qui n'est ni PNG ni JPEG laisse le message en texte seul.
        using var texte = Courriel.Composer("societe@exemple.es", ["client@exemple.es"], "Objet", "Corps", logo: [1, 2, 3]);
        Assert.Empty(texte.AlternateViews);
    }
}
