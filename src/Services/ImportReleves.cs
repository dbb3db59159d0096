using System.Text;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>Importation des relevés de compte (Norma 43, PDF bancaire) et des relevés de carte :
/// les mouvements nouveaux sont enregistrés et résumés par compte.</summary>
public static class ImportReleves
{
    /// <summary>Autorise l'import des relevés texte (Norma 43, carte) ; les PDF reconnus
    /// s'importent sans cette autorisation.</summary>
    internal static bool TexteAutorise { get; set; }

    /// <summary>Les extensions reconnues pour les relevés texte.</summary>
    public static readonly IReadOnlyList<string> Extensions = [".txt", ".665", ".n43", ".q43"];

    /// <summary>Vrai pour un relevé de carte, en texte ou lu depuis un PDF.</summary>
    internal static bool EstCarte(string[]? lignes) =>
        lignes is not null && ((lignes.Length >= 1 && ReleveCarte.Reconnait(lignes[0])) || ReleveCartePdf.Reconnait(lignes));

    public record Lu(List<MouvementBancaire> Nouveaux, string Libelle);

    /// <summary>Dit si le fichier est un relevé reconnu ; un fichier illisible n'en est pas un.</summary>
    public static bool EstReleve(string chemin)
    {
        try
        {
            if (Path.GetExtension(chemin).Equals(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                // Comme à l'import : le texte des rangées positionnées.
                var texte = LecturePdfLocale.Rangees(chemin).Select(r => r.Texte).ToList();
                return ReleveCaixaPdf.Reconnait(texte) || ReleveCartePdf.Reconnait(texte);
            }
            // La première ligne suffit à reconnaître le format (la ligne d'ouverture commence
            // toujours par 11) : inutile de relire un relevé annuel tout entier.
            var premiere = File.ReadLines(chemin, Encoding.Latin1).FirstOrDefault() ?? "";
            // A Norma 43 opening line starts with 11; text formats are recognized only when text
            // import is allowed, and any read error counts as not a statement.
            return TexteAutorise && (premiere.StartsWith("11") || ReleveCarte.Reconnait(premiere));
        }
        catch { return false; }
    }

    public static List<ImportPdf.Resultat> Importer(IReadOnlyList<string> chemins) =>
        chemins.Order()
            .Select(c =>
            {
                // Un PDF alimente deux traitements : la lecture par rangées positionnées et la
                // lecture du texte.
                try
                {
                    if (Path.GetExtension(c).Equals(".pdf", StringComparison.OrdinalIgnoreCase))
                    {
                        var rangees = LecturePdfLocale.Rangees(c);
                        return (c, rangees.Select(r => r.Texte).ToArray(), rangees, "");
                    }
                    // Text statements are read as Latin-1 and have no positioned rows, so no PDF
                    // is kept for them.
                    return (c, File.ReadAllLines(c, Encoding.Latin1), (List<LecturePdfLocale.Rangee>?)null, "");
                }
                catch (Exception e) when (e is IOException or UnauthorizedAccessException or InvalidOperationException
                    or ArgumentException)
                    { return (c, (string[]?)null, (List<LecturePdfLocale.Rangee>?)null, e.Message); }
            })
            .OrderBy(l => l.Item2 is null || !EstCarte(l.Item2))
            .Select(l => l.Item2 is null
                ? new ImportPdf.Resultat(Path.GetFileName(l.Item1), null, Langues.F(T.Fen_ImportImpossible, l.Item4), "")
                : ImporterUn(Path.GetFileName(l.Item1), l.Item2, l.Item3, l.Item3 is null ? null : l.Item1))
            .ToList();

    /// <param name="fichier">Nom affiché dans le résultat.</param>
    /// <param name="pdf">Le PDF d'origine, conservé avec les mouvements qu'il porte. Null pour
    /// les relevés txt.</param>
    private static ImportPdf.Resultat ImporterUn(string fichier, string[] lignes, List<LecturePdfLocale.Rangee>? rangees, string? pdf)
    {
        ImportPdf.Resultat echec(string motif) => new(fichier, null, motif, "");
        // Le PDF est gardé dans le stockage sous son nom d'origine, et chaque mouvement y renvoie.
        void conserver(IEnumerable<MouvementBancaire> mouvements)
        {
            if (pdf is null) return;
            var id = Stockage.GarderRelevePdf(Donnees.SocieteId, Path.GetFileName(pdf), File.ReadAllBytes(pdf));
            foreach (var m in mouvements) m.RelevePdfId = id;
        }

        List<Norma43.Releve> releves;
        try
        {
            // A text card statement is refused unless text import is allowed; it then falls
            // through and, not being a bank PDF, fails with the Norma 43 message.
            if (lignes.Length > 0 && ReleveCarte.Reconnait(lignes[0]) && TexteAutorise)
                return Carte(fichier, ReleveCarte.Lire(lignes));
            // Un relevé de carte en PDF se lit par ses rangées positionnées.
            if (rangees is not null && ReleveCartePdf.Reconnait(lignes))
            {
                var lecture = ReleveCartePdf.Lire(rangees);
                conserver(lecture.Achats);
                return Carte(fichier, lecture);
            }
            // Without text permission only a recognized bank PDF goes on; any other file stops
            // here.
            if (!ReleveCaixaPdf.Reconnait(lignes) && !TexteAutorise)
                return echec(T.Fen_Norma43Coupe);

            releves = ReleveCaixaPdf.Reconnait(lignes)
                ? new List<Norma43.Releve> { ReleveCaixaPdf.Lire(lignes, rangees) }
                : Norma43.Lire(lignes);
            // Only PDFs are kept with their movements; this runs before the known-key filter, so
            // movements later skipped as duplicates still receive the stored PDF id.
            if (rangees is not null) conserver(releves.SelectMany(r => r.Mouvements));
        }
        catch (Exception e) when (e is FormatException or ArgumentOutOfRangeException)
            { return echec(Langues.F(T.Fen_ImportImpossible, e.Message)); }

        var connus = Donnees.Mouvements.Select(m => m.Cle).ToHashSet();
        var libelle = "";
        var nouveaux = new List<MouvementBancaire>();
        var journal = new List<object>();
        // Chaque compte du relevé est importé séparément.
        foreach (var r in releves)
        {
            // connus.Add returns false for a key already recorded or already seen earlier in this
            // file, so a movement repeated across two accounts of the same statement is kept only
            // once.
            var achats = r.Mouvements.Where(m => connus.Add(m.Cle)).ToList();
            // Une opération déjà présente par le relevé de carte est rapprochée plutôt
            // qu'enregistrée une deuxième fois.
            var pairees = ReleveCarte.Correspondances(achats, Donnees.Mouvements.Where(ReleveCarte.VientDuReleveCarte));
            // Paired account lines are dropped from the new movements; the set keeps the count
            // shown in the summary.
            var reprises = pairees.Select(p => p.Item1).ToHashSet();
            achats.RemoveAll(reprises.Contains);
            // L'opération de la carte reprend l'annotation de l'achat ; modifiée, elle est enregistrée.
            foreach (var (achat, operation) in pairees)
                if (ReleveCarte.ReprendreAnnotation(operation, achat)) journal.Add(operation);
            // Ids are reserved in one request for exactly the new lines; with none left, nothing
            // is reserved or added.
            foreach (var (m, id) in achats.Zip(Stockage.NouveauxIds("mouvement_bancaire", achats.Count)))
            {
                m.Id = id;
                Donnees.Mouvements.Add(m);
            }
            // Only the new lines are classed, with no settlements offered for matching.
            foreach (var liq in RapprochementBancaire.LiquidationsCarte(
                         achats, Array.Empty<Reglement>()))
                liq.Classement = "Paiement de la carte";
            journal.AddRange(achats);
            nouveaux.AddRange(achats);
            // The already-present count excludes both new and paired lines: with 10 lines, 6 new
            // and 3 paired, one line is reported as already present.
            libelle += Langues.F(T.Fen_ReleveCompte, r.Compte, Impression.Date(r.Debut), Impression.Date(r.Fin), achats.Count) + (achats.Count + reprises.Count < r.Mouvements.Count ? Langues.F(T.Fen_ReleveDejaPresents, r.Mouvements.Count - achats.Count - reprises.Count) : "")
                + (reprises.Count > 0 ? Langues.F(T.Fen_ReleveDejaCarte, reprises.Count) : "")
                + Langues.F(T.Fen_ReleveSolde, Impression.Euro(r.SoldeFinal));
        }
        // Nothing is saved unless the whole journal is written; a refusal returns an empty result
        // with no message; the refusal itself takes the new movements, never saved, back out of memory.
        if (!Donnees.EnregistrerOuAnnuler([.. journal])) return new(fichier, null, "", "");
        // Un échec de l'enregistrement des soldes n'annule pas l'import déjà enregistré.
        try
        {
            // Balances are noted after the movements are saved, so a database error or timeout
            // here only adds its message to the summary.
            foreach (var r in releves) Donnees.NoterSolde(r);
        }
        catch (Exception e) when (e is Npgsql.NpgsqlException or TimeoutException)
        {
            libelle += "\n" + Base.Message(e);
        }
        var comptes = string.Join(", ", releves.Select(r =>
            Tresorerie.Joindre(r.Compte, Impression.Date(r.Debut) + " – " + Impression.Date(r.Fin))));
        return new(fichier, new Lu(nouveaux, comptes), "", Langues.F(T.Fen_ReleveImporte, libelle));
    }

    private static ImportPdf.Resultat Carte(string fichier, ReleveCarte.Lecture lecture)
    {
        // Rapprochement avec les achats déjà saisis : voir ReleveCarte.Importer.
        if (ReleveCarte.Importer(lecture) is not (var nouveaux, var remplaces))
            return new(fichier, null, "", "");
        // DefaultIfEmpty keeps Min and Max from throwing; they are read only when at least one
        // movement is new.
        var dates = nouveaux.Select(m => m.Date!.Value).DefaultIfEmpty();
        var libelle = Langues.F(T.Fen_CarteImportee, nouveaux.Count) + (nouveaux.Count > 0 ? Langues.F(T.Fen_CarteDates, Impression.Date(dates.Min()), Impression.Date(dates.Max())) : "")
            + (remplaces > 0 ? Langues.F(T.Fen_CarteRemplaces, remplaces) : "")
            + (lecture.Achats.Count > nouveaux.Count ? Langues.F(T.Fen_CarteDeja, lecture.Achats.Count - nouveaux.Count) : "")
            + (lecture.PaiementsCarte > 0 ? Langues.F(T.Fen_CartePaiements, lecture.PaiementsCarte) : "")
            + T.Fen_CarteFin;
        // L'encadrement se lit sur les achats datés du relevé.
        var periode = lecture.Achats.Where(a => a.Date is not null).Select(a => a.Date!.Value);
        // The period comes from every dated purchase read, not only the new ones, so a fully known
        // statement still shows its dates.
        var encadre = periode.Any() ? Impression.Date(periode.Min()) + " – " + Impression.Date(periode.Max()) : "";
        return new(fichier, new Lu(nouveaux, encadre), "", libelle);
    }
}
