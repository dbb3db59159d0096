using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// Couche métier entre les vues et <see cref="Stockage"/> : numéros, pièces jointes,
/// lecture des PDF et passage du devis à la facture.
/// </summary>
public static partial class Donnees
{
    public static Commande NouvelleCommande(int tiersId)
    {
        var prefixe = $"CF{DateTime.Today.Year}-";
        // The next number is the year's highest plus one, not the count, so gaps stay gaps. A
        // suffix that does not parse counts as 0. Example: CF2025-0007 as the highest gives
        // CF2025-0008. The format pads to four digits, and past 9999 the number simply grows
        // longer.
        var max = Commandes.Where(c => c.Numero.StartsWith(prefixe))
                           .Select(c => int.TryParse(c.Numero[prefixe.Length..], out var n) ? n : 0)
                           .DefaultIfEmpty(0).Max();
        var c = new Commande { Id = Stockage.NouvelId("commande"), Numero = $"{prefixe}{max + 1:0000}",
                               TiersId = tiersId, CategorieId = CategorieDuTiers(tiersId) };
        Commandes.Add(c);
        Signaler();
        return c;
    }

    /// <summary>Encaissement ou paiement, pré-rempli pour solder une facture (montant restant, échéance)</summary>
    public static Reglement NouveauReglement(Sens sens, int tiersId = 0, Document? facture = null)
    {
        var r = new Reglement
        {
            Id = Stockage.NouvelId("reglement"),
            Sens = sens,
            TiersId = tiersId,
            FactureId = facture?.Id,
            Montant = facture is null ? 0 : Math.Max(0, facture.Reste),
            Date = facture?.Echeance ?? DateTime.Today
        };
        Reglements.Add(r);
        Signaler();
        return r;
    }

    /// <summary>Joint le PDF d'un fichier du disque à un document</summary>
    public static PdfJoint AttacherPdf(Document d, string source)
        => Attacher(d, $"{d.Id}", d.PiecesJointes, source);

    /// <summary>Remplace un PDF joint par un autre fichier du disque, sous le même titre</summary>
    public static PdfJoint RemplacerPdf(Document d, PdfJoint ancien, string source)
    {
        // The new file is attached before the old one is removed, so a failed copy leaves the old
        // attachment in place. Both carry the same prefix, so NomOrigine still recognises them.
        var nouvelle = Attacher(d, $"{d.Id}", d.PiecesJointes, source, ancien.Designation);
        RetirerPdf(d, d.PiecesJointes, ancien);
        return nouvelle;
    }

    /// <summary>Joint le PDF d'un fichier du disque à un bulletin de salaire</summary>
    public static PdfJoint AttacherPdf(BulletinSalaire b, string source)
        => Attacher(b, $"B{b.Id}", b.PiecesJointes, source);

    /// <summary>Joint le PDF d'un fichier du disque à un règlement</summary>
    public static PdfJoint AttacherPdf(Reglement r, string source)
        => Attacher(r, $"R{r.Id}", r.PiecesJointes, source);

    /// <summary>Joint le PDF d'un fichier du disque à une commande fournisseur</summary>
    public static PdfJoint AttacherPdf(Commande c, string source)
        => Attacher(c, $"C{c.Id}", c.PiecesJointes, source);

    /// <summary>Joint le PDF d'un fichier du disque à une fiche salarié</summary>
    public static PdfJoint AttacherPdf(Salarie s, string source)
        => Attacher(s, $"S{s.Id}", s.PiecesJointes, source);

    /// <summary>Joint le PDF d'un fichier du disque à une demande de prix</summary>
    public static PdfJoint AttacherPdf(DemandePrix d, string source)
        => Attacher(d, $"P{d.Id}", d.PiecesJointes, source);

    /// <summary>Joint le PDF d'un fichier du disque à une ligne du compte courant</summary>
    public static PdfJoint AttacherPdf(LigneCompteCourant l, string source)
        => Attacher(l, $"K{l.Id}", l.PiecesJointes, source);

    /// <summary>Joint le PDF d'un fichier du disque à une échéance fiscale</summary>
    public static PdfJoint AttacherPdf(Impot i, string source)
        => Attacher(i, $"I{i.Id}", i.PiecesJointes, source);

    /// <summary>
    /// Titre d'une pièce modifié : une pièce en attente le garde jusqu'à l'enregistrement
    /// de sa fiche ; sinon il est inscrit en base et la fiche propriétaire est
    /// enregistrée. Faux si la base l'a refusé.
    /// </summary>
    public static bool DesignationChangee(PdfJoint p)
    {
        // An attachment still on disk only gets its title when its record is saved. Writing it now
        // would fail, since the row does not exist yet.
        if (piecesEnAttente.ContainsKey(p.Nom)) return true;
        try { Stockage.RenommerPiece(p.Nom, p.Designation); }
        catch (Exception ex) { Prevenir(ex); return false; }

        // The owner is saved after the rename so that its version follows the change in the
        // database.
        object? proprietaire = Proprietaire(p.Nom);
        if (proprietaire != null) Enregistrer(proprietaire);
        return true;
    }

    /// <summary>La fiche dont la pièce vit en base, toutes natures confondues</summary>
    static object? Proprietaire(string nom)
        => Documents.FirstOrDefault(d => d.PiecesJointes.Any(x => x.Nom == nom))
        ?? (object? )Commandes.FirstOrDefault(c => c.PiecesJointes.Any(x => x.Nom == nom))
        ?? Bulletins.FirstOrDefault(b => b.PiecesJointes.Any(x => x.Nom == nom))
        ?? Reglements.FirstOrDefault(r => r.PiecesJointes.Any(x => x.Nom == nom))
        ?? Salaries.FirstOrDefault(s => s.PiecesJointes.Any(x => x.Nom == nom))
        ?? DemandesPrix.FirstOrDefault(d => d.PiecesJointes.Any(x => x.Nom == nom))
        ?? (object?)ComptesCourants.FirstOrDefault(l => l.PiecesJointes.Any(x => x.Nom == nom))
        ?? Impots.FirstOrDefault(i => i.PiecesJointes.Any(x => x.Nom == nom));

    /// <summary>Les pièces neuves et en attente de cette fiche, avec leurs octets</summary>
    static IEnumerable<(string Nom, string Designation, byte[] Contenu)> PiecesEnAttente(object fiche)
        => piecesEnAttente.Where(p => p.Value == fiche)
                          .Select(p => (p.Key, Pieces(fiche).FirstOrDefault(x => x.Nom == p.Key)?.Designation ?? "",
                                        File.ReadAllBytes(Path.Combine(DossierPdf, p.Key))))
                          .ToList();
    public static IEnumerable<PdfJoint> Pieces(object? fiche) => fiche switch
    {
        Document d => d.PiecesJointes,
        Commande c => c.PiecesJointes,
        BulletinSalaire b => b.PiecesJointes,
        Reglement r => r.PiecesJointes,
        Salarie s => s.PiecesJointes,
        DemandePrix d => d.PiecesJointes,
        LigneCompteCourant l => l.PiecesJointes,
        Impot i => i.PiecesJointes,
        _ => new ObservableCollection<PdfJoint>()
    };

    /// <summary>
    /// Nom d'origine d'une pièce jointe : le préfixe de la fiche et l'horodatage
    /// ajoutés à l'attachement sont retirés.
    /// </summary>
    public static string NomOrigine(string nom)
    {
        // The letter is optional because document attachments use the bare id. A name that does
        // not match is returned unchanged.
        var m = System.Text.RegularExpressions.Regex.Match(nom, @"^[A-Z]?\d+-\d{8}-\d{6}(?:-\d{3})?-(.+)$");
        return m.Success ? m.Groups[1].Value : nom;
    }

    static PdfJoint Attacher(object fiche, string prefixe, ICollection<PdfJoint> pieces, string source,
                             string? designation = null)
    {
        // Millisecond precision keeps two attachments of the same file to the same record
        // distinct. NomOrigine depends on exactly this layout: an optional letter, the id, 8
        // digits, 6 digits, optionally 3 digits, then the file name.
        var nom = $"{prefixe}-{DateTime.Now:yyyyMMdd-HHmmss-fff}-{Path.GetFileName(source)}";

        // un export Gestor porte dans son nom le numéro de sa facture : il est repris
        // sur la facture client qui n'en a pas encore
        if (fiche is Document { Type: TypeDocument.Facture, Sens: Sens.Client, NumeroGestor: null or "" } doc
            && Models.Document.NumeroGestorDuFichier(Path.GetFileName(source)) is { } numeroGestor)
            doc.NumeroGestor = numeroGestor;

        var piece = new PdfJoint(nom, designation ?? PdfJoint.DesignationParDefaut(Path.GetFileName(source)))
        {
            // Only price requests keep the text of the PDF. LireTexte may be missing, and then the
            // text is empty.
            Texte = fiche is DemandePrix ? Stockage.LireTexte?.Invoke(File.ReadAllBytes(source)) ?? "" : ""
        };

        // une fiche neuve n'est pas encore en base : la pièce attend son enregistrement
        if (EstNeuve(fiche))
        {
            Directory.CreateDirectory(DossierPdf);
            // The file is copied, not referenced, so the source may disappear, as the temporary
            // files of JoindrePdfGenere do.
            File.Copy(source, Path.Combine(DossierPdf, nom), overwrite: true);
            piecesEnAttente[nom] = fiche;
            pieces.Add(piece);
        }
        else
        {
            // The database write comes before the in-memory add, so if storage throws, nothing is
            // added to the collection.
            Stockage.AjouterPiece(SocieteId, fiche, nom, piece.Designation, File.ReadAllBytes(source));
            pieces.Add(piece);
            Enregistrer(fiche);
        }

        return piece;
    }

    /// <summary>
    /// Nom de fichier du PDF produit par l'impression d'une fiche : son numéro, les
    /// caractères interdits dans un nom de fichier remplacés par un tiret.
    /// </summary>
    public static string NomPdfGenere(Document d)
    {
        // Slash, backslash and colon are added explicitly because the platform list does not
        // include all of them on every system.
        var interdits = Path.GetInvalidFileNameChars().Concat(['/', '\\', ':']).ToHashSet();
        var nom = new string(d.Numero.Trim().Select(c => interdits.Contains(c) ? '-' : c).ToArray());
        // A blank or whitespace-only number gives "document.pdf".
        return (nom is "" ? "document" : nom) + ".pdf";
    }

    /// <summary>Joint le PDF produit par l'impression de la fiche, sous son numero ; les versions precedemment jointes sont retirees</summary>
    public static PdfJoint JoindrePdfGenere(Document d, byte[] pdf)
    {
        var nom = NomPdfGenere(d);
        // The temporary file carries the number as its name, so the attachment keeps a readable
        // original name. The folder is deleted even if the attachment fails, because Attacher has
        // already copied or stored the bytes.
        var dossier = Directory.CreateTempSubdirectory("DalsaLix-pdf").FullName;
        try
        {
            var fichierTemp = Path.Combine(dossier, nom);
            File.WriteAllBytes(fichierTemp, pdf);

            // une seule version du PDF généré : les précédentes ne l'encombrent pas
            var prefixe = $"G{d.Id}";
            var piece = Attacher(d, prefixe, d.PiecesJointes, fichierTemp, d.Numero);
            // The new attachment is skipped by reference, since it carries the same G prefix.
            foreach (var p in d.PiecesJointes.Where(p => p != piece && p.Nom.StartsWith(prefixe + "-")).ToList())
                RetirerPdf(d, d.PiecesJointes, p);
            return piece;
        }
        finally { Directory.Delete(dossier, recursive: true); }
    }

    /// <summary>Joint un PDF genere (bulletin de salaire) a la fiche du salarie</summary>
    public static PdfJoint JoindrePdfSalarie(Salarie s, byte[] pdf, string designation)
    {
        var dossier = Directory.CreateTempSubdirectory("DalsaLix-pdf").FullName;
        try
        {
            var fichierTemp = Path.Combine(dossier, "genere.pdf");
            File.WriteAllBytes(fichierTemp, pdf);
            return Attacher(s, $"S{s.Id}", s.PiecesJointes, fichierTemp, designation);
        }
        finally { Directory.Delete(dossier, recursive: true); }
    }

    public static void RetirerPdf(object fiche, ICollection<PdfJoint> pieces, PdfJoint piece)
    {
        var nom = piece.Nom;
        // A pending attachment has no row in the database, and one that was saved has no entry in
        // the pending list, so exactly one of the two is cleaned up.
        if (!piecesEnAttente.Remove(nom))
            Stockage.RetirerPiece(nom);
        pieces.Remove(piece);

        // A Gestor number taken from the file name of this attachment is removed along with it.
        if (fiche is Document doc) doc.RetirerNumeroGestor(NomOrigine(nom));

        // Deleting a missing file does not throw, so this also covers attachments never written to
        // disk.
        File.Delete(Path.Combine(DossierPdf, nom));

        // une fiche pas encore enregistrée n'est pas dans la base
        if (Stockage.Version(fiche) > 0)
            Enregistrer(fiche);
    }

    public static void RemplacerContenuPiece(string nom, byte[] contenu)
    {
        Stockage.ModifierPiece(nom, contenu);
        // The local copy is deleted so that FichierPieceJointe rewrites it from the new content.
        File.Delete(Path.Combine(DossierPdf, nom));
    }

    /// <summary>
    /// Chemin du fichier d'une pièce jointe sur ce poste ; il est écrit depuis la base
    /// quand il n'y est pas encore.
    /// </summary>
    public static string FichierPieceJointe(string nom)
    {
        var chemin = Path.Combine(DossierPdf, nom);
        // The local copy serves as a cache. A stale copy stays stale unless it is deleted first,
        // as RemplacerContenuPiece does.
        if (!File.Exists(chemin))
        {
            Directory.CreateDirectory(DossierPdf);
            File.WriteAllBytes(chemin, Stockage.LirePiece(nom));
        }

        return chemin;
    }

    /// <summary>
    /// Complète un document depuis la lecture d'un PDF : numéro (s'il n'est pas déjà pris),
    /// dates, objet, conditions, lignes et total ; un tiers absent est retrouvé ou créé.
    /// Vrai si un tiers a été créé.
    /// </summary>
    public static bool AppliquerPdf(Document d, DonneesPdf p)
    {
        var numero = p.Numero.Trim();
        // The number read from the PDF is taken only if no other document already uses it, which
        // keeps numbers unique. This document's own number does not count as taken.
        if (numero is { Length: > 0 } && !Documents.Any(x => !ReferenceEquals(x, d) && x.Numero == numero)) d.Numero = numero;
        d.Date = LecturePdf.Date(p.Date) ?? d.Date;
        d.Echeance = LecturePdf.Date(p.Echeance) ?? LecturePdf.Date(p.Date) ?? d.Echeance;
        if (p.Objet != "") d.Objet = p.Objet;
        if (p.Conditions != "") d.Conditions = p.Conditions;

        if (p.Lignes.Count > 0)
        {
            d.Lignes.Clear();
            // Lines whose quantity or unit price reaches a billion in absolute value are dropped
            // as misreadings. An empty list from the PDF keeps the existing lines.
            foreach (var l in p.Lignes.Where(l => Math.Abs(l.Quantite) < 1_000_000_000 && Math.Abs(l.PrixUnitaireHT) < 1_000_000_000))
                d.Lignes.Add(new Ligne { Designation = l.Designation, Quantite = l.Quantite,
                                         PrixUnitaire = l.PrixUnitaireHT, TauxTva = l.TauxTva });
        }

        // le total TTC du PDF est gardé quand il égale la somme de ses propres lignes,
        // ou le total calculé diminué de la retenue IRPF
        var marqueMoins = p.Lignes.Count > 0
            && Math.Abs(p.TotalTTC - p.Lignes.Sum(l => l.Quantite * l.PrixUnitaireHT * (1 + l.TauxTva / 100))) <= 0.005m;

        // This test uses the total computed from the lines just copied in, so it must run after
        // the lines are replaced. Example: computed 1210.00, withholding 150.00, PDF total 1060.00
        // gives a match.
        var marqueIrpf = p.RetenueIrpf != 0 && Math.Abs(d.TotalTtcCalcule - p.RetenueIrpf - p.TotalTTC) <= 0.005m;
        // The PDF total is kept only when it differs from the computed one and is explained: a
        // rounding gap of at most half a cent, a match with the PDF's own lines, or the computed
        // total minus the IRPF withholding. Otherwise it is cleared and the computed total stands.
        d.TotalTtcDocument = p.TotalTTC is not 0 and var ttc && ttc != d.TotalTtcCalcule
                          && (Math.Abs(ttc - d.TotalTtcCalcule) <= 0.005m || marqueMoins || marqueIrpf)
                                ? ttc : null;

        // The count of third parties before the lookup is the only way to tell a creation from a
        // match, since the call below returns either one.
        var nombreTiersAvant = TousLesTiers.Count;
        if (Tiers(d.TiersId) == null)
        {
            // tiers inconnu de la fiche : retrouvé ou créé d'après le PDF
            if (TrouverOuCreerTiers(p.Tiers, d.Sens) is { } fournisseur)
            {
                d.TiersId = fournisseur.Id;
                if (d is { Type: TypeDocument.Facture, Sens: Sens.Client } && fournisseur.CategorieId is { } cat)
                    d.CategorieId = cat;
                // Recurrence can only be picked up once the third party is known.
                ReprendreRecurrence(d);
            }
        }
        // This runs after a possible change of category, so new lines inherit the final one. Lines
        // that already have a category keep it.
        foreach (var l in d.Lignes) l.CategorieId ??= d.CategorieId;

        d.Notes = AvecNoteDevise(d.Notes, p);

        return TousLesTiers.Count > nombreTiersAvant;
    }

    /// <summary>
    /// Mentionne dans les notes la conversion des montants du PDF ; la note d'une
    /// lecture précédente est remplacée.
    /// </summary>
    static string AvecNoteDevise(string notes, DonneesPdf p)
        => p.NoteDevise == "" ? notes
         : string.Join('\n', notes.Split('\n').Where(l => !l.StartsWith("Montants convertis de ")).Append(p.NoteDevise)).Trim('\n');

    /// <summary>
    /// Transporte la catégorie du document dans ses lignes : les lignes sans catégorie
    /// ou qui avaient encore l'ancienne prennent la nouvelle.
    /// </summary>
    public static void RecopierCategorie(Document d, int? ancienne, int? nouvelle)
    {
        foreach (var l in d.Lignes.Where(l => l.CategorieId is null || l.CategorieId == ancienne))
            l.CategorieId = nouvelle;
    }

    public static void RetirerLignesVides(Document d)
    {
        foreach (var l in d.Lignes)
        {
            // Empty items are collected into a list before removal, because the collection cannot
            // be changed while it is being enumerated.
            foreach (var m in l.MainOeuvre.Where(m => m.SalarieId == 0 && m.Heures == 0).ToList())
                l.MainOeuvre.Remove(m);
            foreach (var p in l.Detail.Where(p => string.IsNullOrWhiteSpace(p.Descriptif) && p.PrixUnitaire == 0).ToList())
                l.Detail.Remove(p);
        }
        // A line with a detail is kept even when empty. A price of zero, unlike a missing price,
        // also keeps the line.
        foreach (var l in d.Lignes.Where(l => string.IsNullOrWhiteSpace(l.Designation) && l.PrixUnitaire == null && !l.AvecDetail).ToList())
            d.Lignes.Remove(l);
    }

    /// <summary>
    /// Catégorie d'une nouvelle ligne : celle du document, sinon celle de la dernière ligne en place.
    /// </summary>
    public static int? CategorieNouvelleLigne(Document d) => d.CategorieId ?? d.Lignes.LastOrDefault()?.CategorieId;

    public static Document FactureDuDevis(Document devis)
    {
        // la facture va au payeur effectif de l'affaire, à défaut au tiers du devis
        var f = NouveauDocument(TypeDocument.Facture, devis.Sens, devis.Affaire?.PayeurEffectifId ?? devis.TiersId);
        f.Objet = devis.Objet;
        f.ObjetTraduction = devis.ObjetTraduction;
        f.Conditions = devis.Conditions;
        f.ConditionsTraduction = devis.ConditionsTraduction;
        f.DevisOrigineId = devis.Id;
        f.ChantierId = devis.ChantierId ?? devis.Affaire?.ChantierId;
        f.LangueTraduction = devis.LangueTraduction;
        f.AffaireId = devis.AffaireId;
        // The photos are loaded before they are copied, because the quote's photo list may not be
        // read yet.
        Stockage.LirePhotos(devis);
        // Each line is copied so that editing the invoice leaves the quote unchanged.
        foreach (var l in devis.Lignes) f.Lignes.Add(l.Copie());
        f.PhotosImprimees = [.. devis.PhotosImprimees];
        return f;
    }

    /// <summary>
    /// Complète une commande depuis un PDF fournisseur ; retourne les points à vérifier.
    /// </summary>
    public static List<string> AppliquerPdf(Commande c, DonneesPdf p)
    {
        var aVerifier = new List<string>();

        if (Tiers(c.TiersId) == null
            && TrouverOuCreerTiers(p.Tiers, Sens.Fournisseur) is { } f)
            (c.TiersId, c.CategorieId) = (f.Id, c.CategorieId ?? f.CategorieId);
        if (Tiers(c.TiersId) == null) aVerifier.Add("fournisseur non reconnu");

        c.Date = LecturePdf.Date(p.Date) ?? c.Date;

        c.Notes = AvecNoteDevise(c.Notes, p);
        if (p.Devise != "" && p.NoteDevise == "")
            aVerifier.Add("montants en " + p.Devise + " non convertis (taux de change introuvable)");
        // The rate kept is the one carrying the largest pre-tax amount. With no lines, the current
        // rate stays.
        if (p.Lignes.GroupBy(l => l.TauxTva).MaxBy(g => g.Sum(l => l.Quantite * l.PrixUnitaireHT))?.Key is { } taux)
            c.TauxTva = taux;

        // le HT n'est pas toujours le total des lignes : acompte, remise ou majoration propres au document
        decimal ht = p.TotalHT != 0 ? p.TotalHT
                   : p.Lignes.Count > 0 ? Calculs.Arrondi(p.Lignes.Sum(l => l.Quantite * l.PrixUnitaireHT))
                   : p.TotalTTC != 0 ? Calculs.Arrondi(p.TotalTTC / (1 + c.TauxTva / 100)) : 0;
        if (ht != 0) c.MontantHT = ht;
        else aVerifier.Add("montant non trouvé");

        if (c.Designation.Trim() == "")
            c.Designation = p.Objet != "" ? p.Objet
                : string.Join("\n", p.Lignes.Select(l => l.Designation.Split('\n')[0]).Take(5));

        // A gap is expected when the document mixes several VAT rates, because the order is
        // computed with one rate only.
        if (p.TotalTTC != 0 && Math.Abs(p.TotalTTC - c.TotalTTC) > 0.005m)
            aVerifier.Add($"total TTC {Impression.EuroFr(c.TotalTTC)} au lieu de {Impression.EuroFr(p.TotalTTC)} (plusieurs taux de TVA ?)");

        // The comparison runs only if the PDF names at least one of company, name or tax number.
        // Otherwise any third party would count as different.
        if (Tiers(c.TiersId) is { } t && (p.Tiers is { Nom: not "" } or { Societe: not "" } or { NumeroFiscal: not "" })
            && !MemeTiers(t, p.Tiers))
            aVerifier.Add($"fournisseur du PDF ({string.Join(" ", new[] { p.Tiers.Societe, p.Tiers.Nom, p.Tiers.NumeroFiscal }.Where(x => x != ""))}) différent de {t}");

        return aVerifier;
    }
}
