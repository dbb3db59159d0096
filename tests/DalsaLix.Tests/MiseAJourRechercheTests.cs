using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>La comparaison des versions publiées et la recherche globale.</summary>
public class MiseAJourRechercheTests
{
    [Fact]
    public void LaListeDesVersionsDonneLaPlusHauteEtNePropose_QuUneNouvelle()
    {
        // Un échantillon du fichier du site : numéro avant le premier '|', lignes illisibles sautées.
        var liste = "1.2.0|notes\n1.10.1|correctifs\nbrouillon\n1.9.9|x\n";
        Assert.Equal(new Version(1, 10, 1), MiseAJour.Derniere(liste));
        Assert.Equal(new Version(1, 10, 1), MiseAJour.Nouvelle(liste, new Version(1, 2, 0)));
        Assert.Null(MiseAJour.Nouvelle(liste, new Version(1, 10, 1)));
        // Déjà proposée : plus d'avis en silence, mais la demande manuelle la redit.
        var v = new Version(2, 0, 0);
        Assert.False(MiseAJour.AProposer(v, new Version(1, 0, 0), v, silencieux: true));
        Assert.True(MiseAJour.AProposer(v, new Version(1, 0, 0), v, silencieux: false));
        Assert.False(MiseAJour.AProposer(null, new Version(1, 0, 0), null, silencieux: false));
    }

    [Fact]
    public void LaRechercheIgnoreAccentsEtCasseEtRetrouveUnMontantSansSonSigne()
    {
        Assert.True(RechercheGlobale.Correspond("FACTURE cafe", null, [], "Facture Café Dupont"));
        Assert.True(RechercheGlobale.Correspond("125,50", null, [-125.50m], "Prélèvement"));
        // Chaque mot doit se retrouver.
        Assert.False(RechercheGlobale.Correspond("cafe martin", null, [], "Facture Café Dupont"));
    }
}
