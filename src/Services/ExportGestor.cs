using System.Text.RegularExpressions;
using ClosedXML.Excel;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// Export mensuel vers Gestor : numérotation des pièces rapprochées (numeroGestor), marquage et copie de leurs PDF
/// et des relevés dans le dossier du mois, classeur récapitulatif avec les incidences.
/// </summary>
public static class ExportGestor
{
    public const string FacturesFournisseurs = "Factures Fournisseurs";
    public const string FacturesClients = "Factures Clients";
    public const string Bulletins = "Bulletins";
    public const string Impots = "Impots";
    public const string FraisBancaires = "Frais bancaires";
    public const string CompteCourant = "Compte Courant";
    public const string ReleveBancaire = "Releve Bancaire";
    public const string ReleveCarte = "Releve Carte";

    private static readonly string[] SousDossiers =
        [FacturesFournisseurs, FacturesClients, Bulletins, Impots, FraisBancaires, CompteCourant,
         ReleveBancaire, ReleveCarte];

    /// <summary>Les mois (le 1er de chaque) où il y a des mouvements bancaires, du plus récent au plus ancien.</summary>
    public static List<DateTime> Mois()
        => Donnees.Mouvements
            .Where(m => m.Date != null)
            .Select(m => new DateTime(m.Date!.Value.Year, m.Date.Value.Month, 1))
            .Distinct().OrderDescending().ToList();

    /// <summary>Une facture est-elle entièrement rapprochée ?</summary>
    private static bool Rapprochee(Document d) => Donnees.EtatRapprochement(d, Donnees.Reglements) == Donnees.EtatsRapprochement[3];

    private static bool Rapproche(BulletinSalaire b) => b.NetAPayer > 0 && b.Rapproche >= b.NetAPayer - 0.01m;
    private static bool Rapprochee(LigneCompteCourant l) => l.Montant != 0 && l.Rapproche >= Math.Abs(l.Montant) - 0.01m;
    private static bool Rapproche(Impot i) => i.Montant != 0 && i.Rapproche >= Math.Abs(i.Montant) - 0.01m;

    private static Calcul Calculer(DateTime mois)
    {
        var debut = new DateTime(mois.Year, mois.Month, 1);
        var fin = debut.AddMonths(1);
        bool DansLeMois(DateTime? d) => d is { } x && x >= debut && x < fin;

        var factures = Donnees.Documents.Where(d => d is { Type: TypeDocument.Facture, Provisoire: false } && DansLeMois(d.Date))
            .OrderBy(d => d.Date).ThenBy(d => d.Id).ToList();
        var bulletins = Donnees.Bulletins.Where(b => DansLeMois(b.Periode))
            .OrderBy(b => b.Periode).ThenBy(b => b.Id).ToList();
        var comptes = Donnees.ComptesCourants.Where(l => !l.Report && DansLeMois(l.Date))
            .OrderBy(l => l.Date).ThenBy(l => l.Id).ToList();
        var impots = Donnees.Impots.Where(i => DansLeMois(i.Date)).OrderBy(i => i.Date).ThenBy(i => i.Id).ToList();
        return new Calcul(debut, factures, bulletins, comptes, impots,
            factures.Where(Rapprochee).ToList(), bulletins.Where(Rapproche).ToList(), comptes.Where(Rapprochee).ToList(), impots.Where(Rapproche).ToList());
    }

    /// <summary>Le montant réglé par le relevé, signé sur le sens de la facture (tranches en attente non), plus le
    /// reste à affecter des mouvements qui ne règlent qu'elle. Pas de règlement → rien.</summary>
    private static decimal? PayeSurReleve(Document f)
    {
        var regles = Donnees.ReglementsPar.Facture[f.Id].Where(r => !r.EnAttente).ToList();
        if (regles.Count == 0) return null;
        return regles.Sum(r => r.Sens == f.Sens ? r.Montant : -r.Montant)
             + regles.GroupBy(r => r.MouvementId).Sum(g => g.Key is { } id
                    && Donnees.ReglementsPar.Mouvement[id].All(r => r.FactureId == f.Id)
                    && Donnees.Mouvements.FirstOrDefault(m => m.Id == id) is { } mvt && mvt.ResteAAffecter > 0.01m
                    ? Math.Sign(g.Sum(r => r.Sens == f.Sens ? r.Montant : -r.Montant)) * mvt.ResteAAffecter : 0);
    }

    /// <summary>Pièce non rapprochée : partiellement si un rapprochement a démarré, sinon pas du tout.</summary>
    private static Incidence PasRapproche(object piece, string nom, decimal montant, decimal rapproche, DateTime? date)
        => rapproche <= 0.01m
            ? new Incidence("Xls_NoConciliada", nom, montant, piece, date)
            : new Incidence("Xls_RapprochementPartiel", nom, montant, piece, date, (montant < 0 ? -1 : 1) * rapproche);

    private static decimal? MontantDe(object piece) => piece switch
    {
        Document d => d.TotalTTC,
        BulletinSalaire b => b.NetAPayer,
        LigneCompteCourant l => l.Montant,
        Impot i => i.Montant,
        _ => null
    };

    private static DateTime? DateDe(object piece) => piece switch
    {
        Document d => d.Date,
        BulletinSalaire b => b.Periode,
        LigneCompteCourant l => l.Date,
        Impot i => i.Date,
        _ => null
    };

    /// <summary>« CB0312 », « CB0312_1 », « cb0312-2 »… → 2003-12.</summary>
    public static DateTime? MoisDuNom(string? nom)
    {
        var m = Regex.Match(Path.GetFileName(nom ?? ""), @"^(?:CB)?(\d{2})(\d{2})(?!\d)", RegexOptions.IgnoreCase);
        return m.Success && int.Parse(m.Groups[2].Value) is >= 1 and <= 12
            ? new DateTime(2000 + int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), 1) : null;
    }

    /// <summary>Organisme + protagoniste d'un impôt, pour les fichiers et le classeur.</summary>
    private static string NomImpot(Impot i)
        => string.Join(" ", new[] { i.Organisme, i.Nom != "" ? i.Nom : i.Libelle }.Where(x => x != "")).Replace("/", "-");

    /// <summary>La pièce jointe dont le nom d'origine commence par le numéro ; à défaut, la dernière.</summary>
    private static PdfJoint? PdfDe(IEnumerable<PdfJoint> pieces, string numero)
        => pieces.FirstOrDefault(p => Donnees.NomOrigine(p.Nom).StartsWith(numero, StringComparison.OrdinalIgnoreCase))
           ?? pieces.LastOrDefault();

    /// <summary>Un nom de fichier sans caractères interdits (remplacés par « - »).</summary>
    private static string NomFichier(string nom)
    {
        var interdits = Path.GetInvalidFileNameChars().Concat(['/', '\\', ':']).ToHashSet();
        return new string(nom.Trim().Select(c => interdits.Contains(c) ? '-' : c).ToArray());
    }

    /// <summary>Le bilan d'un export : dossier, fichiers par sous-dossier, pièces numérotées, sans PDF, non rapprochées, non marquées.</summary>
    public record Bilan(string Dossier, Dictionary<string, int> Fichiers, List<string> Numerotees,
        List<string> SansPdf, int NonRapprochees, List<string> NonMarques)
    {
        /// <summary>Le classeur récapitulatif, renseigné une fois écrit.</summary>
        public string Classeur { get; set; } = "";

        /// <summary>Les incidences, que l'écran montre en liste et le classeur dans son résumé.</summary>
        public List<Incidence> Incidences { get; set; } = [];
    }

    /// <summary>Les pièces du mois et, parmi elles, celles qui sont rapprochées.</summary>
    private record Calcul(DateTime Debut, List<Document> Factures, List<BulletinSalaire> Bulletins,
        List<LigneCompteCourant> Comptes, List<Impot> Impots, List<Document> FacturesOk,
        List<BulletinSalaire> BulletinsOk, List<LigneCompteCourant> ComptesOk, List<Impot> ImpotsOk);

    /// <summary>Une ligne de la grille des incidences, partagée par l'écran et le classeur.</summary>
    public record Incidence(string Cle, string Piece, decimal? Montant, object? Objet = null, DateTime? Date = null,
        decimal? Releve = null)
    {
        /// <summary>La phrase dans la langue courante.</summary>
        public string Texte => Langues.Texte(Cle, Langues.Courante);

        /// <summary>L'écart entre ce que le relevé a imputé et le montant de la pièce, signé sur le sens de la pièce.</summary>
        public decimal? Ecart => Releve is { } r && Montant is { } m ? m < 0 ? m - r : r - m : null;

        /// <summary>Le type de la pièce concernée.</summary>
        public string Type => Objet switch
        {
            Document => T.Exp_TypeFacture,
            BulletinSalaire => T.Exp_TypeBulletin,
            Impot => T.Exp_TypeImpot,
            LigneCompteCourant => T.Exp_TypeCompteCourant,
            _ => ""
        };
    }

    // ------------------------------------------------------------------
    //  Marquer les PDF de ce mois
    // ------------------------------------------------------------------

    /// <summary>Les incidences d'un export, sans rien écrire : pièces non rapprochées ou partiellement, écarts avec
    /// le relevé, factures à plusieurs numéros, et PDF qu'on ne saurait marquer (essai de marquage sans enregistrement).
    /// <paramref name="progression"/> : (fait, total, libellé de l'étape).</summary>
    public static async Task<List<Incidence>> Analyser(DateTime mois, Action<int, int, string>? progression = null,
        CancellationToken annulation = default)
    {
        var c = Calculer(mois);
        var nonMarques = new List<(string, object?)>();
        var total = c.FacturesOk.Count + c.BulletinsOk.Count + c.ComptesOk.Count + c.ImpotsOk.Count;
        var fait = 0;

        async Task Rougir(object? piece, string? numero, string nom, IEnumerable<PdfJoint> pieces)
        {
            var texte = ((numero + " " + nom).Trim());
            annulation.ThrowIfCancellationRequested();
            progression?.Invoke(fait++, total, texte);
            await Task.Delay(1); // fenêtre libérée avant le travail long
            if (PdfDe(pieces, numero ?? "?") is not { } pdf) return;
            try { var avant = await Task.Run(() => Stockage.LirePiece(pdf.Nom)); await Task.Run(() => AnnotationsPdf.Marquer(avant, numero ?? "A0000000")); }
            catch { nonMarques.Add((texte, piece)); }
        }

        foreach (var d in c.FacturesOk)
            await Rougir(d, d.NumerosGestorFacture.FirstOrDefault() ?? d.NumeroGestor, d.NomTiers, d.PiecesJointes);
        foreach (var b in c.BulletinsOk) await Rougir(b, b.NumeroGestor, b.NomSalarie, b.PiecesJointes);
        foreach (var l in c.ComptesOk) await Rougir(l, l.NumeroGestor, l.Contrepartie != "" ? l.Contrepartie : l.Libelle, l.PiecesJointes);
        foreach (var i in c.ImpotsOk) await Rougir(i, i.NumeroGestor, NomImpot(i), i.PiecesJointes);

        return Incidences(c, nonMarques);
    }

    /// <summary>Numérote les pièces rapprochées du mois et l'enregistre, marque leurs PDF et les copie avec les relevés
    /// dans le dossier du mois sous <paramref name="parent"/>, puis écrit le classeur récapitulatif.
    /// <paramref name="progression"/> : (fait, total, libellé de l'étape) pour la barre de la fenêtre.</summary>
    public static async Task<Bilan> Exporter(DateTime mois, string parent, Action<int, int, string>? progression = null,
        CancellationToken annulation = default)
    {
        var (debut, factures, bulletins, comptes, impots, facturesOk, bulletinsOk, comptesOk, impotsOk)
            = Calculer(mois);
        var bilan = new Bilan(Path.Combine(parent, $"{debut:yyyy-MM}"),
            SousDossiers.ToDictionary(s => s, _ => 0),
            [],
            [],
            (factures.Count - facturesOk.Count) + (bulletins.Count - bulletinsOk.Count)
            + (comptes.Count - comptesOk.Count) + (impots.Count - impotsOk.Count),
            []);
        var classeur = Path.Combine(bilan.Dossier, $"{debut:yyyy-MM}-Resumen.xlsx");

        // Les mouvements qui règlent une pièce rapprochée du mois, présents sur un relevé PDF et sans référence Gestor
        var lignes = Donnees.Reglements.Where(r => r.MouvementId.HasValue
                && (r.FactureId is { } f && facturesOk.Any(d => d.Id == f)
                    || r.BulletinId is { } bu && bulletinsOk.Any(b => b.Id == bu)
                    || r.CompteCourantId is { } cc && comptesOk.Any(l => l.Id == cc)
                    || r.ImpotId is { } ip && impotsOk.Any(i => i.Id == ip)))
            .Select(r => Donnees.Mouvements.FirstOrDefault(m => m.Id == r.MouvementId))
            .OfType<MouvementBancaire>().Distinct()
            .Where(m => m.RelevePdfId.HasValue && string.IsNullOrWhiteSpace(m.ReferenceGestor)).ToList();
        // Les relevés du mois : d'après leur nom de fichier, sinon d'après la date de leur dernier mouvement
        var releves = Donnees.Mouvements.Where(m => m is { RelevePdfId: not null, Date: not null })
            .GroupBy(m => m.RelevePdfId!.Value)
            .Where(g => MoisDuNom(Stockage.NomRelevePdf(g.Key)) is { } nom ? nom >= debut && nom < debut.AddMonths(1)
                    : g.Max(m => m.Date) is { } d && d >= debut && d < debut.AddMonths(1))
            .Select(g => g.Key).ToList();
        var total = lignes.Count + facturesOk.Count + bulletinsOk.Count + comptesOk.Count + impotsOk.Count + releves.Count;
        var fait = 0;
        void Avancer(string texte) { annulation.ThrowIfCancellationRequested(); progression?.Invoke(fait++, total, texte); }
        progression?.Invoke(0, total, T.Exp_Numerotation);
        await Task.Delay(1); // la fenêtre se redessine avant le premier travail synchrone
        annulation.ThrowIfCancellationRequested();

        var compteurs = new NumerosGestor.Compteurs(NumerosGestor.Utilises());
        var aMarquer = new List<(object, string?)>();

        void Piece(object piece, string? numero, string nom)
        {
            aMarquer.Add((piece, numero));
            if (numero != null) bilan.Numerotees.Add(numero + " " + nom);
        }

        // 1) Les numéros d'abord, en base puis sur les pièces : l'export des fichiers s'en sert
        foreach (var d in facturesOk) Piece(d, d.NumerosGestorFacture.Count == 0 && string.IsNullOrEmpty(d.NumeroGestor)
            ? compteurs.Suivant(NumerosGestor.Serie(d), d.Date!.Value) : null, d.NomTiers);
        foreach (var b in bulletinsOk) Piece(b, string.IsNullOrEmpty(b.NumeroGestor) ? compteurs.Suivant(b) : null, b.NomSalarie);
        foreach (var l in comptesOk) Piece(l, string.IsNullOrEmpty(l.NumeroGestor) ? compteurs.Suivant(l) : null, l.Libelle);
        foreach (var i in impotsOk) Piece(i, string.IsNullOrEmpty(i.NumeroGestor) ? compteurs.Suivant(i) : null, NomImpot(i));

        var societe = Donnees.SocieteId;
        Dictionary<string, Dictionary<int, int>> compteursEtTaux;
        try { compteursEtTaux = await Task.Run(() => Stockage.MarquerExportGestor(societe, aMarquer)); }
        catch (Exception ex) { throw new InvalidOperationException(T.Exp_RienEnregistre + "\n" + Base.Message(ex), ex); }
        foreach (var (piece, numero) in aMarquer)
        {
            switch (piece)
            {
                case Document d: d.NumeroGestor = numero ?? d.NumeroGestor; d.ExportGestor = true; break;
                case BulletinSalaire b: b.NumeroGestor = numero ?? b.NumeroGestor; b.ExportGestor = true; break;
                case LigneCompteCourant l: l.NumeroGestor = numero ?? l.NumeroGestor; l.ExportGestor = true; break;
                case Impot i: i.NumeroGestor = numero ?? i.NumeroGestor; i.ExportGestor = true; break;
            }
            Stockage.Reporter(piece, compteursEtTaux);
        }
        Donnees.Signaler();

        // 2) Les mouvements des relevés qui règlent ces pièces reçoivent leur marque
        foreach (var m in lignes)
        {
            Avancer($"{m.Date:dd/MM/yyyy} {m.Libelle}");
            await Task.Delay(1);
            var marque = RougeReleve.Proposer(m, out var librement);
            if (marque != "")
                RougeReleve.Ecrire(m, marque, librement);
        }

        // 3) Les factures, les bulletins, les comptes courants, les impôts — chaque PDF est marqué de son numéro
        //    et recopié dans son sous-dossier
        foreach (var s in SousDossiers) Directory.CreateDirectory(Path.Combine(bilan.Dossier, s));
        var nonMarques = new List<(string, object?)>();

        async Task Copier(object piece, string sousDossier, string numero, string nom, PdfJoint? pdf)
        {
            Avancer(numero + " " + nom);
            if (pdf is null) { bilan.SansPdf.Add(numero + " " + nom); return; }
            var avant = await Task.Run(() => Stockage.LirePiece(pdf.Nom));
            byte[] apres;
            try { apres = await Task.Run(() => AnnotationsPdf.Marquer(avant, numero)); }
            catch { apres = avant; bilan.NonMarques.Add(numero + " " + nom); nonMarques.Add((numero + " " + nom, piece)); }
            if (apres != avant) Donnees.RemplacerContenuPiece(pdf.Nom, apres);
            File.WriteAllBytes(Path.Combine(bilan.Dossier, sousDossier,
                NomFichier(numero + "-" + nom) + ".pdf"), apres);
            bilan.Fichiers[sousDossier]++;
        }

        foreach (var d in facturesOk)
        {
            var numero = d.NumerosGestorFacture.FirstOrDefault() ?? d.NumeroGestor;
            await Copier(d, d.Sens == Sens.Client ? FacturesClients : FacturesFournisseurs, numero, d.NomTiers,
                PdfDe(d.PiecesJointes, numero));
        }
        foreach (var b in bulletinsOk) await Copier(b, Bulletins, b.NumeroGestor, b.NomSalarie, PdfDe(b.PiecesJointes, b.NumeroGestor));
        foreach (var l in comptesOk) await Copier(l, CompteCourant, l.NumeroGestor, l.Contrepartie != "" ? l.Contrepartie : l.Libelle, PdfDe(l.PiecesJointes, l.NumeroGestor));
        foreach (var i in impotsOk) await Copier(i, i.Organisme == "Banque" ? FraisBancaires : Impots, i.NumeroGestor, NomImpot(i), PdfDe(i.PiecesJointes, i.NumeroGestor));

        // 3bis) Les relevés du mois
        foreach (var id in releves)
        {
            var nom = Path.GetFileNameWithoutExtension(Stockage.NomRelevePdf(id));
            Avancer(nom);
            var pdf = await Task.Run(() => Stockage.LireRelevePdf(id));
            // Le nom du relevé ne dit pas toujours le compte : ses mouvements tranchent — relevé de carte
            // si l'un d'eux vient de la carte
            var pjDossier = Donnees.Mouvements.Any(m => m.RelevePdfId == id && m.EstCarte) ? ReleveCarte : ReleveBancaire;
            File.WriteAllBytes(Path.Combine(bilan.Dossier, pjDossier, NomFichier(nom) + ".pdf"), pdf);
            bilan.Fichiers[pjDossier]++;
        }

        annulation.ThrowIfCancellationRequested();
        bilan.Incidences = Incidences(
            new Calcul(debut, factures, bulletins, comptes, impots, facturesOk, bulletinsOk, comptesOk, impotsOk),
            nonMarques);

        await Task.Run(() => Classeur(classeur, debut, facturesOk, bulletinsOk, comptesOk, impotsOk, bilan.Incidences));
        bilan.Classeur = classeur;
        progression?.Invoke(total, total, "");
        Donnees.Signaler();
        return bilan;
    }

    /// <summary>Le jeu d'incidences des exports : pièces non rapprochées ou partiellement, pièces rapprochées dont
    /// le relevé diffère du montant (&gt; 0,01), factures à plusieurs numéros Gestor, et PDF impossibles à marquer.
    /// Partagé par l'analyse (avant export) et l'export (après).</summary>
    private static List<Incidence> Incidences(Calcul c, IEnumerable<(string Numero, object? Piece)> nonMarques)
    {
        var incidences = new List<Incidence>();

        incidences.AddRange((c.Factures.Except(c.FacturesOk)).Select(d =>
        {
            var paye = PayeSurReleve(d);
            return paye is { } p && Math.Abs(p - d.TotalTTC) > 0.01m
                ? new Incidence("Xls_RapprochementPartiel", d.Numero + " " + d.NomTiers, d.TotalTTC, d, d.Date, p)
                : new Incidence("Xls_NoConciliada", d.Numero + " " + d.NomTiers, d.TotalTTC, d, d.Date);
        }));
        incidences.AddRange(c.Bulletins.Except(c.BulletinsOk).Select(b => PasRapproche(b, $"{b.NomSalarie} {b.Periode:MM/yyyy}", b.NetAPayer, b.Rapproche, b.Periode)));
        incidences.AddRange(c.Comptes.Except(c.ComptesOk).Select(l => PasRapproche(l, l.Libelle, l.Montant, l.Rapproche, l.Date)));
        incidences.AddRange(c.Impots.Except(c.ImpotsOk).Select(i => PasRapproche(i, NomImpot(i), i.Montant, i.Rapproche, i.Date)));

        incidences.AddRange(c.BulletinsOk.Where(b => b.Rapproche - b.NetAPayer > 0.01m).Select(b => new Incidence("Xls_EcartReleve",
            (b.NumeroGestor ?? b.NomSalarie) + " " + b.NomSalarie, b.NetAPayer, b, b.Periode, b.Rapproche)));
        incidences.AddRange(c.ComptesOk.Where(l => l.Rapproche - Math.Abs(l.Montant) > 0.01m).Select(l =>
            new Incidence("Xls_EcartReleve", (l.NumeroGestor + " " + l.Libelle).Trim(), l.Montant, l, l.Date,
                Math.Sign(l.Montant) * l.Rapproche)));
        incidences.AddRange(c.ImpotsOk.Where(i => i.Rapproche - Math.Abs(i.Montant) > 0.01m).Select(i =>
            new Incidence("Xls_EcartReleve", (i.NumeroGestor + " " + NomImpot(i)).Trim(), i.Montant, i, i.Date,
                Math.Sign(i.Montant) * i.Rapproche)));
        incidences.AddRange(c.FacturesOk.Select(d => (d, paye: PayeSurReleve(d))).Where(x => x.paye != null
                && Math.Abs(x.paye!.Value - x.d.TotalTTC) > 0.01m)
            .Select(x => new Incidence("Xls_EcartReleve",
                (x.d.NumerosGestorFacture.FirstOrDefault() ?? x.d.NumeroGestor ?? x.d.Numero) + " " + x.d.NomTiers,
                x.d.TotalTTC, x.d, x.d.Date, x.paye)));

        // Les factures qui portent plusieurs numéros Gestor
        incidences.AddRange(c.FacturesOk.Where(d => d.NumerosGestorFacture.Count > 1).Select(d => new Incidence("Xls_VariosNumeros",
            string.Join(" = ", d.NumerosGestorFacture) + " " + d.NomTiers, d.TotalTTC, d, d.Date)));

        // Les PDF impossibles à marquer, en dernier
        incidences.AddRange(nonMarques.Select(x => new Incidence("Xls_SinRojo", x.Numero, MontantDe(x.Piece), x.Piece, DateDe(x.Piece))));

        return incidences;
    }

    private static void Classeur(string chemin, DateTime mois, List<Document> factures, List<BulletinSalaire> bulletins,
        List<LigneCompteCourant> comptes, List<Impot> impots, List<Incidence> incidences)
    {
        using var classeur = new XLWorkbook();

        // Le résumé du mois : nombre de pièces, TVA par taux, totaux des bulletins, puis la grille des incidences ;
        // ensuite un onglet par type de pièce.
        var factsMois = factures.Where(d => d.PeriodeGeneree == "").ToList();
        var taux = factsMois.SelectMany(d => d.TvaParTaux.Select(t => t.Taux)).Distinct().OrderDescending().ToList();
        var payesPerso = factures.SelectMany(d => PayesPerso(d).Select(rg => new object[] {
                d.NumerosGestorFacture.FirstOrDefault() ?? d.NumeroGestor, rg.Date,
                Langues.F(L("CC_PayePerso"), rg.NomTiers), rg.NomTiers, rg.Montant }))
            .ToList();
        var facturesRecues = factsMois.Where(d => d.Sens == Sens.Fournisseur).OrderBy(d => d.NumeroGestor).ToList();
        var facturesEmises = factsMois.Where(d => d.Sens == Sens.Client).OrderBy(d => d.NumeroGestor).ToList();
        var resume = classeur.AddWorksheet(L("Xls_Resumen"));
        var r = 0; // la ligne courante du résumé
        Titre($"{L("Xls_Mes")} {mois:MM/yyyy}");
        Ecrire(resume, ++r, L("Xls_Recibidas"), facturesRecues.Count);
        Ecrire(resume, ++r, L("Xls_Emitidas"), facturesEmises.Count);
        Ecrire(resume, ++r, L("Xls_Nominas"), bulletins.Count);
        Ecrire(resume, ++r, L("Xls_Impuestos"), impots.Count);
        Ecrire(resume, ++r, L("Xls_CuentaSocia"), comptes.Count + payesPerso.Count);

        foreach (var (titre, liste) in new[] { (L("Xls_IvaSoportado"), facturesRecues),
                                               (L("Xls_IvaRepercutido"), facturesEmises) })
        {
            Titre(titre);
            Ecrire(resume, ++r, L("Xls_Tipo"), L("Xls_Base"), L("Xls_Iva"));
            foreach (var groupe in liste.SelectMany(d => d.TvaParTaux).GroupBy(t => t.Taux).OrderByDescending(g => g.Key))
                Ecrire(resume, ++r, $"{groupe.Key:0.##} %", groupe.Sum(x => x.Base), groupe.Sum(x => x.Tva));
        }

        Titre(L("Xls_Nominas"));
        Ecrire(resume, ++r, L("Xls_Bruto"), bulletins.Sum(b => b.Brut));
        Ecrire(resume, ++r, L("Xls_SsTrabajador"), bulletins.Sum(b => b.CotisationsSalariales));
        Ecrire(resume, ++r, L("Xls_Irpf"), bulletins.Sum(b => b.RetenueIrpf));
        Ecrire(resume, ++r, L("Xls_Neto"), bulletins.Sum(b => b.NetAPayer));
        Ecrire(resume, ++r, L("Xls_SsEmpresa"), bulletins.Sum(b => b.CotisationsPatronales));

        // Le même jeu d'incidences que l'écran
        Titre(L("Xls_Incidencias"));
        if (incidences.Count == 0)
            Ecrire(resume, ++r, L("Xls_SinIncidencias"));
        if (incidences.Count > 0)
            Ecrire(resume, ++r, "", "", L("Xls_Total"), L("Xls_Diferencia"));
        foreach (var x in incidences)
            Ecrire(resume, ++r, L(x.Cle), x.Piece, x.Montant, x.Ecart);
        resume.Columns().AdjustToContents();

        AjouterOnglet(L("Xls_Recibidas"), Entetes(L("Xls_Proveedor"), recibidas: true), facturesRecues.Select(d => Ligne(d, true)));
        AjouterOnglet(L("Xls_Emitidas"), Entetes(L("Xls_Cliente"), recibidas: false), facturesEmises.Select(d => Ligne(d, false)));
        AjouterOnglet(L("Xls_Nominas"),
            [L("Xls_NumGestor"), L("Xls_Periodo"), L("Xls_Trabajador"), L("Xls_Bruto"), L("Xls_SsTrabajador"), L("Xls_Irpf"), L("Xls_Neto"), L("Xls_SsEmpresa")],
            bulletins.OrderBy(b => b.NumeroGestor).Select(b => new object[] { b.NumeroGestor, b.Periode, b.NomSalarie,
                b.Brut, b.CotisationsSalariales, b.RetenueIrpf, b.NetAPayer, b.CotisationsPatronales }));
        AjouterOnglet(L("Xls_Impuestos"),
            [L("Xls_NumGestor"), L("Xls_Fecha"), L("Xls_Organismo"), L("Xls_Modelo"), L("Xls_Periodo"), L("Xls_Concepto"), L("Xls_Importe")],
            impots.OrderBy(i => i.NumeroGestor).Select(i => new object[] { i.NumeroGestor, i.Date, i.Organisme, i.Modele, i.Periode,
                    i.Nom != "" ? i.Nom : i.Libelle, i.Montant })
                .Concat(factures.Where(d => d.PeriodeGeneree != "")
                    .Select(d => new object[] { d.NumeroGestor, d.Date, d.NomTiers, "", d.PeriodeGeneree, d.Numero, -d.TotalTTC })));
        AjouterOnglet(L("Xls_CuentaSocia"),
            [L("Xls_NumGestor"), L("Xls_Fecha"), L("Xls_Concepto"), L("Xls_Contrapartida"), L("Xls_Importe")],
            comptes.Select(l => new object[] { l.NumeroGestor, l.Date, l.Libelle, l.Contrepartie, l.Montant })
                .Concat(payesPerso)
                .OrderBy(x => x[0] as string, StringComparer.Ordinal));

        classeur.SaveAs(chemin);

        void Titre(string texte)
        {
            r += r == 0 ? 1 : 2;
            Ecrire(resume, r, texte);
            resume.Row(r).Style.Font.Bold = true;
        }

        IXLWorksheet AjouterOnglet(string nom, List<string> entetes, IEnumerable<object[]> lignes)
        {
            var f = classeur.AddWorksheet(nom);
            Ecrire(f, 1, [.. entetes]);
            f.Row(1).Style.Font.Bold = true;

            var n = 1;
            foreach (var l in lignes) Ecrire(f, ++n, l);
            f.Range(1, 1, Math.Max(n, 2), entetes.Count).SetAutoFilter();
            f.SheetView.FreezeRows(1);
            f.Columns().AdjustToContents();
            return f;
        }

        // Les colonnes des onglets de factures : une paire base/TVA par taux du mois
        List<string> Entetes(string tiers, bool recibidas = false) =>
        [
            L("Xls_NumGestor"), L("Xls_OtrosNumeros"), L("Xls_Fecha"), L("Xls_NumFactura"), L("Xls_Nif"), tiers,
            .. taux.SelectMany(t => new[] { $"{L("Xls_Base")} {t:0.##} %", $"{L("Xls_Iva")} {t:0.##} %" }),
            L("Xls_Total"), L("Xls_FechaPago"), .. (recibidas ? new[] { L("Xls_FechaCargoTarjeta") } : []),
            L("Xls_MedioPago")
        ];

        // Une ligne d'onglet de factures, avec la date et le moyen de paiement relevés
        object[] Ligne(Document d, bool recibida)
        {
            var tva = d.TvaParTaux;
            var (date, moyen) = Paiement(d);
            var perso = PayesPerso(d).Sum(rg => rg.Montant);
            if (perso != 0)
                moyen = (moyen == "" ? "" : moyen + " + ") + L("Code_PayePerso") + " (" + Impression.EuroFr(perso) + ")";
            return
            [
                d.NumerosGestorFacture.FirstOrDefault() ?? d.NumeroGestor, string.Join(" ", d.NumerosGestorFacture.Skip(1)),
                d.Date, d.Numero, Nif(d), d.NomTiers,
                .. taux.SelectMany(t => tva.FirstOrDefault(x => x.Taux == t) is { } v ? new object?[] { v.Base, v.Tva } : new object?[2]),
                d.TotalTTC, date, .. (recibida ? new object?[] { DateCarte(d) } : []), moyen
            ];
        }

        static void Ecrire(IXLWorksheet f, int ligne, params object?[] valeurs)
        {
            for (var i = 0; i < valeurs.Length; i++)
            {
                var cellule = f.Cell(ligne, i + 1);
                switch (valeurs[i])
                {
                    case decimal m:
                        cellule.Value = m;
                        cellule.Style.NumberFormat.Format = "#,##0.00";
                        break;
                    case int n:
                        cellule.Value = n;
                        break;
                    case DateTime d:
                        cellule.Value = d;
                        cellule.Style.DateFormat.Format = "dd/mm/yyyy";
                        break;
                    case string s:
                        cellule.Value = s;
                        break;
                }
            }
        }

        static string Nif(Document d) => Donnees.Tiers(d.TiersId)?.NumeroFiscal ?? "";

        // La date du dernier mouvement qui règle la facture, et si ce fut par carte ou par banque
        static (DateTime? date, string moyen) Paiement(Document d)
        {
            var mouvements = Donnees.ReglementsPar.Facture[d.Id].Where(rg => !rg.EnAttente)
                .Select(rg => Donnees.Mouvements.FirstOrDefault(m => m.Id == rg.MouvementId))
                .OfType<MouvementBancaire>().ToList();
            return (mouvements.Max(m => m.Date),
                mouvements.Count == 0 ? "" : mouvements.All(m => m.EstCarte) ? L("Xls_Tarjeta") : L("Xls_Banco"));
        }

        // La date de débit de la carte (date de valeur, sinon date) pour une facture réglée par carte
        static DateTime? DateCarte(Document d)
            => Donnees.ReglementsPar.Facture[d.Id].Where(rg => !rg.EnAttente)
                .Select(rg => Donnees.Mouvements.FirstOrDefault(m => m.Id == rg.MouvementId))
                .OfType<MouvementBancaire>()
                .Where(m => m.EstCarte)
                .Select(m => m.DateValeur ?? m.Date)
                .Max();

        static IEnumerable<Reglement> PayesPerso(Document d)
            => Donnees.ReglementsPar.Facture[d.Id].Where(rg => rg.Mode == "Payé perso");
    }

    private static string L(string cle) => Langues.Texte(cle, "es");

    /// <summary>Efface tous les numéros Gestor : en base, sur les pièces et les mouvements, puis dans les PDF des
    /// pièces et des relevés. Renvoie le nombre de pièces et de mouvements remis à zéro, de PDF modifiés, et les
    /// PDF qui n'ont pu être traités.</summary>
    public static async Task<(int factures, int releves, int modifies, List<string> nonEffaces)> ToutEffacer(
        Action<int, int, string>? progression = null, CancellationToken annulation = default)
    {
        var pieces = new List<object>();
        pieces.AddRange(Donnees.Documents.Where(d => d.NumerosGestorTexte != "" || d.ExportGestor));
        pieces.AddRange(Donnees.Bulletins.Where(b => !string.IsNullOrEmpty(b.NumeroGestor) || b.ExportGestor));
        pieces.AddRange(Donnees.ComptesCourants.Where(l => !string.IsNullOrEmpty(l.NumeroGestor) || l.ExportGestor));
        pieces.AddRange(Donnees.Impots.Where(i => !string.IsNullOrEmpty(i.NumeroGestor) || i.ExportGestor));
        var lignes = Donnees.Mouvements.Where(m => !string.IsNullOrWhiteSpace(m.ReferenceGestor)).ToList();

        progression?.Invoke(0, 0, T.Sup_EnBase);
        await Task.Delay(1);
        annulation.ThrowIfCancellationRequested();
        var societe = Donnees.SocieteId;
        Dictionary<string, Dictionary<int, int>> compteursEtTaux;
        try { compteursEtTaux = await Task.Run(() => Stockage.EffacerNumerosGestor(societe)); }
        catch (Exception ex) { throw new InvalidOperationException(T.Exp_RienEnregistre + "\n" + Base.Message(ex), ex); }
        foreach (var piece in pieces)
        {
            NumerosGestor.Retirer(piece);
            Stockage.Reporter(piece, compteursEtTaux);
        }
        foreach (var m in lignes) { m.ReferenceGestor = ""; Stockage.Reporter(m, compteursEtTaux); }

        // Tous les PDF joints, une fois chacun
        var pdfs = Donnees.Documents.SelectMany(d => d.PiecesJointes)
            .Concat(Donnees.Bulletins.SelectMany(b => b.PiecesJointes))
            .Concat(Donnees.ComptesCourants.SelectMany(l => l.PiecesJointes))
            .Concat(Donnees.Impots.SelectMany(i => i.PiecesJointes))
            .Select(p => p.Nom).Distinct().ToList();
        var releves = Stockage.RelevesPdf(Donnees.SocieteId);
        var nonEffaces = new List<string>();
        int modifies = 0, total = pdfs.Count + releves.Count, fait = 0;
        // Un PDF qui échoue est noté et sauté ; les suivants sont traités quand même
        async Task Effacer(string nom, Func<byte[]> lire, Action<byte[]> remplacer)
        {
            annulation.ThrowIfCancellationRequested();
            progression?.Invoke(fait++, total, nom);
            try
            {
                var avant = await Task.Run(lire);
                var apres = await Task.Run(() => AnnotationsPdf.EffacerNumeros(avant));
                if (apres != avant) { remplacer(apres); modifies++; }
            }
            catch { nonEffaces.Add(nom); }
        }
        foreach (var nom in pdfs)
            await Effacer(Donnees.NomOrigine(nom), () => Stockage.LirePiece(nom), b => Donnees.RemplacerContenuPiece(nom, b));
        foreach (var (id, nom) in releves)
            await Effacer(nom, () => Stockage.LireRelevePdf(id), b => Stockage.ModifierRelevePdf(id, b));

        progression?.Invoke(total, total, "");
        Donnees.Signaler();
        return (pieces.Count, lignes.Count, modifies, nonEffaces);
    }
}
