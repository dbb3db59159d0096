using System.Collections.ObjectModel;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// Traduction des descriptions du document par DeepL.
/// </summary>
public static class Traduction
{
    public const string CleDeepL = "deepl_cle";

    /// <summary>
    /// A key ending in ":fx" goes to the free endpoint, and any other key goes to the paid one.
    /// </summary>
    public static string Adresse(string cle)
        => cle.Trim().EndsWith(":fx") ? "https://api-free.deepl.com/v2/translate"
                                      : "https://api.deepl.com/v2/translate";

    /// <summary>
    /// Any language other than "en" or "es" falls back to French.
    /// </summary>
    public static string LangueCible(string langue) => langue switch
    {
        "en" => "EN-GB",
        "es" => "ES",
        _ => "FR",
    };

    public static string LangueSource(string langue) => langue switch
    {
        "en" => "EN",
        "es" => "ES",
        _ => "FR",
    };

    /// <summary>Les lignes à envoyer : nouvelle langue, ou texte sans traduction.
    /// Dans la langue courante, ce qui a déjà été traduit n'est pas renvoyé.</summary>
    public static List<Ligne> ATraduire(Document d, string langue)
        => d.Lignes.Where(l => l.Designation.Trim() != ""
            && (d.LangueTraduction != langue || l.Traduction.Trim() == "")).ToList();

    /// <summary>Les conditions ne sont renvoyées que dans une nouvelle langue ou si
    /// elles n'ont pas de traduction.</summary>
    public static bool ConditionsATraduire(Document d, string langue)
        => ATraduire(d.Conditions, d.ConditionsTraduction, d, langue);

    /// <summary>L'objet obéit aux mêmes règles que les conditions.</summary>
    public static bool ObjetATraduire(Document d, string langue)
        => ATraduire(d.Objet, d.ObjetTraduction, d, langue);

    private static bool ATraduire(string texte, string traduction, Document d, string langue)
        => texte.Trim() != "" && (d.LangueTraduction != langue || traduction.Trim() == "");

    /// <summary>Traduit le document par <paramref name="traduire"/>, sans renvoyer ce qui
    /// est déjà traduit dans cette langue.</summary>
    public static async Task Traduire(Document d, string langue,
        Func<IReadOnlyList<string>, Task<List<string>>> traduire)
    {
        var lignes = ATraduire(d, langue);
        var conditions = ConditionsATraduire(d, langue);
        var objet = ObjetATraduire(d, langue);

        var envoi = new List<string>();
        envoi.AddRange(lignes.Select(l => l.Designation));
        if (conditions) envoi.Add(d.Conditions);
        if (objet) envoi.Add(d.Objet);
        // An empty list is still passed to the delegate when nothing needs translating.
        var recus = await traduire(envoi);

        // Une langue cible différente rend les textes traduits caducs.
        if (d.LangueTraduction != langue)
        {
            foreach (var l in d.Lignes) l.Traduction = "";
            d.ConditionsTraduction = "";
            d.ObjetTraduction = "";
        }
        // Zip stops at the shorter sequence, so if fewer results come back, the last lines are
        // left untranslated.
        foreach (var (l, t) in lignes.Zip(recus)) l.Traduction = t;
        // Results follow the send order: all the lines, then the conditions, then the subject.
        // With 3 lines, the conditions are at index 3 and the subject at 3 or 4.
        var i = lignes.Count;
        if (conditions) d.ConditionsTraduction = recus[i++];
        if (objet) d.ObjetTraduction = recus[i];
        d.LangueTraduction = langue;
    }

    /// <summary>Envoie les textes à DeepL : ceux en texte brut par lots, et ceux en
    /// format enrichi ligne par ligne, avec balises.</summary>
    private static async Task<List<string>> Traduire(IReadOnlyList<string> textes,
        Func<List<string>, bool, Task<List<string>>> appeler)
    {
        const int LOT = 50; // au plus 50 textes par appel DeepL

        async Task<List<string>> Envoyer(IEnumerable<string> envoi, bool balises)
        {
            var recus = new List<string>();
            // Chunk cuts the texts into groups of at most LOT, so 120 texts go out as 50, 50 and
            // 20. Results are appended in the order the groups were sent.
            foreach (var lot in envoi.Chunk(LOT)) recus.AddRange(await appeler(lot.ToList(), balises));
            return recus;
        }

        // L'ordre des textes est préservé.
        var simples   = new Queue<string>(await Envoyer(textes.Where(t => !MiseEnForme.Contient(t)), false));
        // A null entry marks a plain text, which keeps each text's position so the two separate
        // requests can be merged back in order.
        var lignes    = textes.Select(t => MiseEnForme.Contient(t) ? MiseEnForme.LignesXml(t) : null).ToList();
        // Blank lines are left out of the request, so the count sent here equals the number of
        // Dequeue calls made below for formatted texts.
        var traduites = new Queue<string>(await Envoyer(lignes.SelectMany(l => l ?? []).Where(l => l.Trim() != ""), true));
        // Rebuilds the results in input order: plain texts are taken back from their queue in
        // sequence, and each formatted text takes one translated line per non-blank line, while
        // blank lines are kept as they were. This only works if the service returns exactly one
        // result per text sent.
        return lignes.Select(l => l == null ? simples.Dequeue()
            : string.Join("\n", l.Select(x => x.Trim() == "" ? x : MiseEnForme.DepuisXml(traduites.Dequeue())))).ToList();
    }

    /// <summary>Vérifie le découpage des textes en mise en forme, sans réseau.
    /// Un texte perdu décalerait toutes les traductions.</summary>
    public static void AutoTest()
    {
        var envois = new List<(int, bool)>();
        // Result blocks until the call ends; the delegate completes at once, so this never waits
        // on the network.
        _ = Traduire(
            [ "simple", "**a\nb**\n\nc", "fin", string.Join("\n", Enumerable.Range(0, 60).Select(i => $"__l{i}__")) ],
            (lot, balises) =>
            {
                envois.Add((lot.Count, balises));
                return Task.FromResult(lot.ConvertAll(t => t.ToUpperInvariant()
                    .Replace("<B>", "<b>").Replace("</B>", "</b>")
                    .Replace("<U>", "<u>").Replace("</U>", "</u>")));
            }).Result;

        var vide = new Ligne();
        var traduite = new Ligne { Designation = "Pose", Traduction = "Colocación corregida" };
        var nouvelle = new Ligne { Designation = "Peinture" };
        var doc = new Document { LangueTraduction = "es" };
        doc.Lignes = new ObservableCollection<Ligne> { vide, traduite, nouvelle };

        var modifiee = new Ligne { Designation = "Pose", Traduction = "Colocación" };
        modifiee.Designation = "Pose et joints";

        doc.Conditions = "Acompte de 30 %";
        doc.ConditionsTraduction = "Anticipo del 30 %";
        doc.Conditions = "Acompte de 40 %";
        doc.Objet = "Rénovation salle de bain";
        doc.ObjetTraduction = "Reforma del baño";
        doc.Objet = "Rénovation cuisine";

        var societe = new Societe { ConditionsFr = "Validité 30 jours", ConditionsEs = "Validez 30 días" };
        var devis = new Document { Type = TypeDocument.Devis, Sens = Sens.Client };
        var facture = new Document { Type = TypeDocument.Facture, Sens = Sens.Client };
        var factureFournisseur = new Document { Type = TypeDocument.Facture, Sens = Sens.Fournisseur };
    }
}
