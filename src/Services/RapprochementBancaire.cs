using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using DalsaLix.Models;
using static DalsaLix.Services.RapprochementManuel;

namespace DalsaLix.Services;

/// <summary>
/// Rapprochement automatique du relevé : les lignes de liquidation de la carte, les impôts et les
/// lignes de compte courant reconnus, puis les factures et bulletins d'un reste égal au montant
/// de la ligne, quand la correspondance est unique. Le tiers d'une ligne se devine par les mots de
/// son libellé : ceux du nom, ceux des libellés de banque déjà rapprochés pour lui (appris), sa ville.
/// </summary>
public static class RapprochementBancaire
{
    /// <summary>Les mots d'un libellé, en majuscules et sans accents.</summary>
    public static IEnumerable<string> Mots(string texte)
    {
        var sansAccent = new string(texte.Normalize(NormalizationForm.FormD)
            .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray());
        return Regex.Matches(sansAccent.ToUpperInvariant(), @"[\p{L}\p{N}]+").Select(m => m.Value);
    }

    /// <summary>Un mot qui peut reconnaître : quatre lettres au moins, sans chiffre.</summary>
    private static bool Parlant(string mot) => mot.Length >= 4 && !mot.Any(char.IsDigit);

    /// <summary>Le mot du libellé désigne le mot cherché : le même, ou son début (libellé tronqué).</summary>
    private static bool Designe(string motLibelle, string mot) => mot == motLibelle || Parlant(motLibelle) && mot.StartsWith(motLibelle);

    /// <summary>Le libellé de banque tel qu'il s'apprend : ses mots, sans ceux qui portent des chiffres.</summary>
    private static string NomBanque(string libelle) => string.Join(" ", Mots(libelle).Where(m => !m.Any(char.IsDigit)));

    /// <summary>Les libellés de banque des lignes rapprochées d'un tiers (ou notées à son nom), sans
    /// ceux que l'utilisateur a fait oublier, par tiers.</summary>
    public static Dictionary<int, List<string>> LibellesAppris(IEnumerable<MouvementBancaire> mouvements, IEnumerable<Reglement> reglements)
    {
        var parMouvement = reglements.Where(r => r.MouvementId != null && r.TiersId != 0).ToLookup(r => r.MouvementId!.Value, r => r.TiersId);
        return mouvements
            .SelectMany(m => parMouvement[m.Id].Append(m.TiersId ?? 0).Where(t => t != 0).Distinct().Select(t => (Tiers: t, Libelle: NomBanque(m.Libelle))))
            .Where(x => x.Libelle != "")
            .GroupBy(x => x.Tiers)
            .ToDictionary(g => g.Key, g =>
            {
                var oublies = (Donnees.Tiers(g.Key)?.LibellesBanqueOublies ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries);
                return g.Select(x => x.Libelle).Distinct().Except(oublies).ToList();
            });
    }

    /// <summary>Les mots appris de chaque tiers : ceux de ses libellés de banque qu'aucun autre
    /// tiers n'a, les seuls qui le distinguent.</summary>
    public static Dictionary<int, HashSet<string>> Appris(IEnumerable<MouvementBancaire> mouvements, IEnumerable<Reglement> reglements)
    {
        var mots = LibellesAppris(mouvements, reglements)
            .ToDictionary(x => x.Key, x => x.Value.SelectMany(Mots).Where(Parlant).ToHashSet());
        var communs = mots.SelectMany(x => x.Value).GroupBy(m => m).Where(g => g.Count() > 1).Select(g => g.Key).ToHashSet();
        foreach (var x in mots.Values) x.ExceptWith(communs);
        return mots;
    }

    /// <summary>Pourquoi un libellé désigne ce tiers : les mots du libellé, ceux du nom qu'il porte,
    /// les mots appris qu'il porte, les villes, et les libellés appris en cause.</summary>
    public record Explication(List<string> MotsLibelle, List<string> MotsNom, List<string> MotsAppris, List<string> Villes, List<string> EnCause);

    /// <summary>Explique le libellé de la ligne pour le tiers donné par son nom ; sans tiers,
    /// tous les mots appris et toutes les villes connues comptent.</summary>
    public static Explication Expliquer(MouvementBancaire releve, string nom, int? tiersId,
        Dictionary<int, HashSet<string>> appris, List<string> libelles)
    {
        var libelle = Mots(releve.Libelle).ToList();
        List<string> Portes(IEnumerable<string> mots) =>
            mots.Where(Parlant).Distinct().Where(m => libelle.Any(l => Designe(l, m))).ToList();
        var motsNom = Portes(Mots(nom));
        var motsAppris = Portes((tiersId is int id ? appris.GetValueOrDefault(id) ?? [] : appris.Values.SelectMany(x => x))
            .Except(motsNom));
        var villes = Portes((tiersId is int t ? [Donnees.Tiers(t)?.Ville ?? ""] : Donnees.TousLesTiers.Select(x => x.Ville))
            .SelectMany(Mots));
        var enCause = libelles.Where(l => Mots(l).Any(motsAppris.Contains)).ToList();
        return new(libelle, motsNom, motsAppris, villes, enCause);
    }

    /// <summary>La force d'une explication : nom et mots appris comptent double, une ville seule ne
    /// reconnaît rien.</summary>
    private static int Score(Explication e) =>
        e.MotsNom.Count + e.MotsAppris.Count == 0 ? 0 : 2 * (e.MotsNom.Count + e.MotsAppris.Count) + e.Villes.Count;

    /// <summary>Le tiers le plus probable de la ligne parmi les candidats, seul en tête ; null si
    /// aucun ne se reconnaît ou si deux se valent.</summary>
    public static Tiers? Fournisseur(MouvementBancaire m, IEnumerable<Tiers> candidats, Dictionary<int, HashSet<string>>? appris = null)
    {
        appris ??= Appris(Donnees.Mouvements, Donnees.Reglements);
        var notes = candidats.Select(t => (Tiers: t, Score: Score(Expliquer(m, t.Societe + " " + t.Nom, t.Id, appris, []))))
            .Where(x => x.Score > 0).OrderByDescending(x => x.Score).Take(2).ToList();
        return notes.Count == 1 || notes.Count == 2 && notes[0].Score > notes[1].Score ? notes[0].Tiers : null;
    }

    /// <summary>Les lignes de liquidation de la carte encore libres : ni classées, ni rapprochées.</summary>
    public static List<MouvementBancaire> LiquidationsCarte(IEnumerable<MouvementBancaire> mouvements, IEnumerable<Reglement> reglements)
    {
        var pris = reglements.Where(r => r.MouvementId != null).Select(r => r.MouvementId!.Value).ToHashSet();
        return mouvements.Where(m => m.Classement == "" && !pris.Contains(m.Id) && MouvementBancaire.EstLiquidationCarte(m.Libelle)).ToList();
    }

    /// <summary>
    /// Les prélèvements de la Sécurité sociale ou du Trésor qui paient une charge sociale calculée
    /// encore sans règlement : même modèle lu dans le libellé, échéance à <see cref="ImpotsBanque.JoursModele"/>
    /// jours près, sans condition de montant (le prélevé fait foi). Paire unique dans les deux sens.
    /// </summary>
    public static List<(MouvementBancaire Mouvement, Impot Impot)> Sociales(IEnumerable<MouvementBancaire> mouvements,
        IEnumerable<Reglement> reglements, IEnumerable<Impot> impots)
    {
        var regles = reglements.ToList();
        var libres = mouvements.Where(m => m.Montant < 0 && m.Date != null && m.Classement == ""
            && !regles.Any(r => r.MouvementId == m.Id)).ToList();
        var aPayer = impots.Where(i => i.Date != null && i.Modele != "" && !regles.Any(r => r.ImpotId == i.Id)).ToList();
        bool Paye(MouvementBancaire m, Impot i) =>
            string.Equals(ImpotsBanque.ModeleDuLibelle(m.Libelle), i.Modele, StringComparison.OrdinalIgnoreCase)
            && Math.Abs((m.Date!.Value - i.Date!.Value).TotalDays) <= ImpotsBanque.JoursModele;
        return aPayer.Select(i => (Impot: i, Mouvements: libres.Where(m => Paye(m, i)).ToList()))
            .Where(x => x.Mouvements.Count == 1 && aPayer.Count(i => Paye(x.Mouvements[0], i)) == 1)
            .Select(x => (x.Mouvements[0], x.Impot)).ToList();
    }

    /// <summary>
    /// Rapproche les lignes libres du relevé (toutes, la seule donnée, ou celles de
    /// <paramref name="parmi"/>) et enregistre. Chaque rapprochement s'écrit au compte rendu ; sans
    /// compte rendu, le bilan s'affiche. Null : rien à rapprocher ; faux : l'enregistrement a échoué.
    /// </summary>
    public static async Task<bool?> Automatique(List<string>? compteRendu, MouvementBancaire? seul, IEnumerable<MouvementBancaire>? parmi = null)
    {
        List<MouvementBancaire> source = seul != null ? [seul] : [.. parmi ?? Donnees.Mouvements];
        List<MouvementBancaire> Libres() => source.Where(m => m.Classement == "" && m.Date != null && m.ResteAAffecter > 0.005m).ToList();
        var fiches = new List<object>();
        var lignes = new List<string>();
        void Noter(MouvementBancaire m, string cible) =>
            lignes.Add($"{Impression.Date(m.Date)} · {Impression.Euro(m.Montant)} · {m.Libelle} → {cible}");
        void Rapprocher(MouvementBancaire m, object fiche)
        {
            var ecritures = Appliquer(Repartir([Decrire(fiche)], [(m, m.ResteAAffecter)]));
            fiches.AddRange(ecritures.Prepend(fiche).Except(fiches));
            Noter(m, string.Join(", ", ecritures.OfType<Reglement>().Select(r => r.Cible).Distinct()));
        }

        foreach (var m in LiquidationsCarte(Libres().Where(m => m.Affecte == 0), Donnees.Reglements))
        {
            m.Classement = MouvementBancaire.PaiementCarte;
            fiches.Add(m);
            Noter(m, Langues.Affichage(m.Classement));
        }
        foreach (var l in ImpotsBanque.Rapprochements(Libres())) Rapprocher(l.Mouvement, l.Impot);
        foreach (var l in CompteCourant.Rapprochements(Libres())) Rapprocher(l.Mouvement, l.Ligne);
        foreach (var (m, fiche) in ParMontant(Libres())) Rapprocher(m, fiche);

        bool? fait = null;
        if (fiches.Count > 0)
        {
            fait = Donnees.EnregistrerOuAnnuler([.. fiches]);
            if (fait == true) Donnees.Signaler();
        }
        if (fait != false)
        {
            if (lignes.Count == 0) lignes.Add(T.RMV_AutoRien);
            if (compteRendu != null) compteRendu.AddRange(lignes);
            else await Fenetres.Informer(string.Join("\n", lignes));
        }
        return fait;
    }

    /// <summary>
    /// Les factures et les bulletins dont le reste à rapprocher égale, au demi-centime près et dans
    /// le bon sens, le reste d'une ligne libre. Entre plusieurs candidats, seul celui dont le
    /// libellé désigne le tiers (ou le salarié) reste ; la paire doit être unique dans les deux sens.
    /// </summary>
    private static List<(MouvementBancaire, object)> ParMontant(List<MouvementBancaire> libres)
    {
        var appris = Appris(Donnees.Mouvements, Donnees.Reglements);
        var fiches = Donnees.Documents.Where(d => d.Type == TypeDocument.Facture && !d.Provisoire).Cast<object>()
            .Concat(Donnees.Bulletins).Select(Decrire).Where(a => Math.Abs(a.ARapprocher) > 0.005m).ToList();
        bool Montant(MouvementBancaire m, FicheARapprocher a) =>
            Math.Abs(m.ResteAAffecter - Math.Abs(a.ARapprocher)) < 0.005m
            && m.Sens == (a.ARapprocher > 0) switch
            {
                true => a.Fiche is Document d ? d.Sens : Sens.Fournisseur,
                false => a.Fiche is Document { Sens: Sens.Client } ? Sens.Fournisseur : Sens.Client,
            };
        bool Reconnu(MouvementBancaire m, FicheARapprocher a)
        {
            var (nom, tiersId) = a.Fiche switch
            {
                Document d => (Donnees.Tiers(d.TiersId) is { } t ? t.Societe + " " + t.Nom : "", (int?)d.TiersId),
                BulletinSalaire b => (Donnees.Salarie(b.SalarieId)?.Nom ?? "", null),
                _ => ("", null),
            };
            return m.TiersId is int note ? note == tiersId : Score(Expliquer(m, nom, tiersId ?? 0, appris, [])) > 0;
        }
        // Several candidates on one side are narrowed to those whose name the label carries.
        List<T> Seul<T>(List<T> tous, Func<T, bool> reconnu) => tous.Count <= 1 ? tous : tous.Where(reconnu).ToList();
        var paires = new List<(MouvementBancaire, object)>();
        foreach (var m in libres)
        {
            var pour = Seul(fiches.Where(a => Montant(m, a)).ToList(), a => Reconnu(m, a));
            if (pour.Count != 1) continue;
            var a = pour[0];
            if (Seul(libres.Where(x => Montant(x, a)).ToList(), x => Reconnu(x, a)) is [var unique] && unique == m)
            {
                paires.Add((m, a.Fiche));
                fiches.Remove(a);
            }
        }
        return paires;
    }
}
