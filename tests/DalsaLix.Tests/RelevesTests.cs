using System.Text;
using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>La lecture des relevés texte écrits sur disque : Norma 43 (compte) et relevé de carte, et leurs refus.</summary>
public class RelevesTests
{
    /// <summary>Une ligne à largeur fixe : chaque texte posé à sa colonne (base 0).</summary>
    static string Ligne(int longueur, params (int Col, string Texte)[] champs)
    {
        var l = new StringBuilder(new string(' ', longueur));
        foreach (var (col, texte) in champs) l.Remove(col, texte.Length).Insert(col, texte);
        return l.ToString();
    }

    /// <summary>Le fichier écrit puis relu comme l'import le lit (Latin-1).</summary>
    static string[] Fichier(params string[] lignes)
    {
        var chemin = Path.GetTempFileName();
        try
        {
            File.WriteAllLines(chemin, lignes, Encoding.Latin1);
            return File.ReadAllLines(chemin, Encoding.Latin1);
        }
        finally { File.Delete(chemin); }
    }

    static string Mouvement(char sens, long centimes, string reference) =>
        Ligne(80, (0, "22"), (10, "251105251105"), (27, $"{sens}{centimes:D14}"), (52, reference));

    static string Totaux(int debits, long totalDebits, int credits, long totalCredits) =>
        Ligne(80, (0, "33"), (20, $"{debits:D5}{totalDebits:D14}{credits:D5}{totalCredits:D14}2{197500:D14}"));

    [Fact]
    public void Norma43LitLesMouvementsEtControleLesTotaux()
    {
        var entete = Ligne(80, (0, "1121000001"), (10, "0200123456251101251130"));
        var lignes = Fichier(entete,
            Mouvement('1', 1250, "000000RECIBO"), Mouvement('1', 1250, "000000RECIBO"),
            Mouvement('2', 100000, ""), Ligne(80, (0, "2301"), (4, "Transferencia de TELVAVEL INVEST, S.L."), (42, "obra  Valencia")),
            Totaux(2, 2500, 1, 100000), "88");

        var releve = Assert.Single(Norma43.Lire(lignes));
        Assert.Equal(("2100 0001 0200123456", new DateTime(2025, 11, 30), 1975m), (releve.Compte, releve.Fin!.Value, releve.SoldeFinal));
        Assert.Equal([-12.5m, -12.5m, 1000m], releve.Mouvements.Select(m => m.Montant));
        // Sans libellé, la référence en tient lieu ; deux mouvements identiques se distinguent par leur rang.
        Assert.Equal(("RECIBO", "|1", "|2"), (releve.Mouvements[0].Libelle, releve.Mouvements[0].Cle[^2..], releve.Mouvements[1].Cle[^2..]));
        Assert.Equal("Transferencia de obra Valencia", releve.Mouvements[2].Libelle);

        // Totaux qui ne tombent pas juste, type d'enregistrement inconnu, fichier sans compte : refusés.
        Assert.Throws<FormatException>(() => Norma43.Lire(Fichier(entete, Mouvement('1', 1250, "X"), Totaux(1, 1200, 0, 0))));
        Assert.Throws<FormatException>(() => Norma43.Lire(Fichier(entete, "99")));
        Assert.Throws<FormatException>(() => Norma43.Lire(Fichier("")));
        // Un fichier qu'on ne peut pas ouvrir n'importe rien et dit pourquoi.
        var absent = Assert.Single(ImportReleves.Importer([Path.Combine(Path.GetTempPath(), "absent-dalsalix.n43")]));
        Assert.Null(absent.Fiche);
        Assert.NotEqual("", absent.Probleme);
    }

    static string Achat(string libelle, long centimes, char signe = ' ', string devise = "") =>
        Ligne(200, (0, "10"), (4, "05112025"), (54, "1234"), (64, "MADRID"), (89, "03112025"), (106, libelle),
              (146, devise), (175, $"{centimes:D12}{signe}"));

    [Fact]
    public void ReleveCarteLitLesAchats()
    {
        var lecture = ReleveCarte.Lire(Fichier(Ligne(200, (0, "0010 RELACI")), Achat("BRICO  DEPOT", 4550),
            Achat("AVANCE DE PAGO", 20000), Achat("HOTEL", 1000, '-', "USD 11,20")));

        Assert.Equal(1, lecture.PaiementsCarte);
        Assert.Equal([(-45.5m, "BRICO DEPOT ••1234"), (10m, "HOTEL (USD 11,20) ••1234")], lecture.Achats.Select(a => (a.Montant, a.Libelle)));
        var achat = lecture.Achats[0];
        Assert.Equal((new DateTime(2025, 11, 3), new DateTime(2025, 11, 5), "CB|MADRID|20251103|-45.5"), (achat.Date!.Value, achat.DateValeur!.Value, achat.Cle));

        // Une ligne d'achat tronquée ou un montant illisible arrêtent la lecture ; un relevé vide ne donne rien.
        Assert.Throws<FormatException>(() => ReleveCarte.Lire(Fichier("10 court")));
        Assert.Throws<FormatException>(() => ReleveCarte.Lire(Fichier(Achat("X", 0).Remove(175, 3).Insert(175, "1,2"))));
        Assert.Empty(ReleveCarte.Lire(Fichier(Ligne(200, (0, "0010 RELACI")))).Achats);
    }
}
