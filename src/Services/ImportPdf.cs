using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>Import par dépôt de PDF ou d'image : le rôle (devis, facture, fournisseur ou client)
/// se lit sur le document, le tiers se reconnaît ou se crée, les lignes se chiffrent. Tout ce
/// qu'un import crée s'enregistre d'un bloc, ou rien si la sauvegarde échoue.</summary>
public static partial class ImportPdf
{
    /// <summary>Plafond de la taille d'un PDF accepté, vérifié à la lecture comme au téléversement.</summary>
    public const long LimitePdf = 30_000_000;

    /// <summary>Extensions des images acceptées, converties en PDF avant lecture.</summary>
    public static readonly string[] ExtensionsImage = [".png", ".jpg", ".jpeg"];

    public record Resultat(string Fichier, object? Fiche, string Probleme, string Info = "");

    /// <summary>Lit les PDF puis ajoute tout en une seule fois : jamais d'ajout partiel.
    /// Null si la sauvegarde échoue.</summary>
    public static async Task<List<Resultat>?> Importer(IReadOnlyList<string> chemins,
        TypeDocument type, Sens sens, Action<int, string>? progression = null, List<string>? bulletins = null)
    {
        var resultats = new List<Resultat>();
        var crees = new List<object>();
        foreach (var chemin in chemins)
        {
            var fichier = Path.GetFileName(chemin);
            // Progress counts results plus payslips set aside, so the number shown keeps growing
            // even when a file goes to the payslip list.
            progression?.Invoke(resultats.Count + (bulletins?.Count ?? 0), fichier);
            // Détail d'une opération de compte : les frais bancaires rejoignent l'opération,
            // le reste relève de la Banque.
            if (type == TypeDocument.Facture && sens == Sens.Fournisseur && EstDetail(chemin))
            {
                var releve = ReleveDuDetail(chemin);
                // Only an operation found uniquely and labelled as a bank fee is imported; a card
                // payment and anything else get a message and create nothing.
                resultats.Add(releve != null && EstFraisBancaire(releve.Libelle) ? ImporterFrais(chemin, releve, crees)
                    : new(fichier, null, releve?.Libelle.Contains("TARJETA", StringComparison.OrdinalIgnoreCase) == true
                        ? T.Pdf_PaiementCarte : T.Pdf_Banque));
            }
            // Déclaration AEAT reconnue sur le texte du PDF.
            else if (type == TypeDocument.Facture && sens == Sens.Fournisseur && Declaration(chemin) is { } decl)
                resultats.Add(ImporterImpot(chemin, decl, crees));
            // Ordre de virement vers le compte courant de l'associé : une ligne de compte courant,
            // pas une charge.
            else if (type == TypeDocument.Facture && sens == Sens.Fournisseur && EstCompteCourant(chemin))
                resultats.Add(ImporterCompteCourant(chemin, crees));
            else if (LecturePdfLocale.EstVirement(chemin))
                resultats.Add(new(fichier, null, T.Pdf_Banque));
            else if (!LecturePdfLocale.EstImage(chemin) && !LecturePdfLocale.SembleFacture(chemin))
                resultats.Add(new(fichier, null, T.Pdf_PasFacture));
            else
            {
                DonneesPdf p;
                try { p = await LecturePdf.Lire(chemin); }
                catch (BulletinException) when (bulletins != null) { bulletins.Add(chemin); continue; }
                catch (Exception e)
                {
                    resultats.Add(new(fichier, null, Langues.F(T.Pdf_LectureImpossible, e.Message)));
                    continue;
                }
                p = DuNomFichier(p, fichier);
                resultats.Add(CreerDepuisLecture(chemin, fichier, p, type, sens, crees));
            }
        }
        progression?.Invoke(resultats.Count + (bulletins?.Count ?? 0), "");
        // Nothing is written until every file has been handled; one save failure discards all of
        // them and the caller gets null.
        if (!Donnees.EnregistrerOuAnnuler(crees.ToArray())) return null;
        Donnees.Signaler();
        return resultats;
    }

    /// <summary>Import des ordres de virement vers le compte courant de l'associé.</summary>
    public static List<Resultat>? ImporterCompteCourant(IReadOnlyList<string> chemins,
        Action<int, string>? progression = null)
    {
        var resultats = new List<Resultat>();
        var crees = new List<object>();
        foreach (var chemin in chemins)
        {
            progression?.Invoke(resultats.Count, Path.GetFileName(chemin));
            resultats.Add(ImporterCompteCourant(chemin, crees));
        }
        progression?.Invoke(resultats.Count, "");
        if (!Donnees.EnregistrerOuAnnuler(crees.ToArray())) return null;
        Donnees.Signaler();
        return resultats;
    }

    /// <summary>Le PDF détaille une opération de compte (voir <see cref="LecturePdfLocale.DetailMouvement"/>).</summary>
    private static bool EstDetail(string chemin)
    {
        try { return LecturePdfLocale.DetailMouvement(chemin) != null; }
        catch (Exception e) when (e is InvalidOperationException or IOException) { return false; }
    }

    /// <summary>Les noms d'origine des fichiers déjà en base : pièces jointes de toutes les fiches
    /// et relevés PDF gardés.</summary>
    public static HashSet<string> NomsEnBase()
    {
        var pieces = Donnees.Documents.SelectMany(x => x.PiecesJointes)
            .Concat(Donnees.Impots.SelectMany(x => x.PiecesJointes))
            .Concat(Donnees.ComptesCourants.SelectMany(x => x.PiecesJointes))
            .Concat(Donnees.Bulletins.SelectMany(x => x.PiecesJointes))
            .Concat(Donnees.Commandes.SelectMany(x => x.PiecesJointes))
            .Concat(Donnees.Reglements.SelectMany(x => x.PiecesJointes));
        return pieces.Select(pj => Donnees.NomOrigine(pj.Nom))
            .Concat(Stockage.NomsRelevesPdf(Donnees.SocieteId)).ToHashSet();
    }

    /// <summary>L'opération de compte que ce PDF détaille, retrouvée par sa date et son montant.
    /// Null si le PDF ne reprend pas une opération seule.</summary>
    private static MouvementBancaire? ReleveDuDetail(string chemin)
    {
        (DateTime Date, decimal Montant)? d;
        try { d = LecturePdfLocale.DetailMouvement(chemin); }
        catch { return null; }
        if (d == null) return null;
        var m = Donnees.Mouvements.Where(m => m.Date == d.Value.Date && m.Montant == d.Value.Montant).ToList();
        // Zero or several operations with the same date and amount are treated as not found, so
        // the PDF is never attached to a guessed operation.
        return m.Count == 1 ? m[0] : null;
    }

    /// <summary>Opération de compte qui n'est à aucun tiers : un frais bancaire, reconnu au début
    /// de son libellé. Filtre volontairement serré : une autre mention reste à rapprocher à la main.</summary>
    public static bool EstFraisBancaire(string libelle)
        => Regex.IsMatch(libelle, @"^(PRECIO|COMISI[OÓ]N|SERVICIO|MANTENIMIENTO|CUOTA|GASTOS)\b",
            RegexOptions.IgnoreCase);

    /// <summary>Les frais sont déjà lus et classés : leur PDF rejoint l'opération de Banque au lieu de
    /// devenir un deuxième document saisi à la main.</summary>
    private static Resultat ImporterFrais(string chemin, MouvementBancaire ligne, List<object> crees)
    {
        var fichier = Path.GetFileName(chemin);
        var dejaPris = Donnees.Impots.FirstOrDefault(i => i.PiecesJointes.Any(pj => Donnees.NomOrigine(pj.Nom) == fichier));
        if (dejaPris != null) return new(fichier, dejaPris, T.Pdf_DejaImpot);
        // Un impôt déjà réglé par cette opération reçoit le PDF ; sans lui, une opération déjà
        // rapprochée ailleurs reste à traiter à la main.
        var i = Donnees.ReglementsPar.Mouvement[ligne.Id].Where(r => r.ImpotId != null)
            .Select(r => Donnees.Impots.FirstOrDefault(x => x.Id == r.ImpotId)).OfType<Impot>().FirstOrDefault();
        // An operation already partly or fully matched elsewhere, with no tax of its own to
        // receive the PDF, is left alone rather than double-counted.
        if (i == null && ligne.Affecte != 0)
            return new(fichier, null, T.Pdf_ReleveDejaRapproche);
        if (i == null)
        {
            i = Donnees.NouvelImpot();
            i.Date = ligne.Date;
            i.Montant = ligne.Montant;
            i.Libelle = ligne.Libelle;
            i.Organisme = "Banque";
            // The new tax is matched against whatever amount of the operation is still unassigned,
            // in the same save as the tax.
            crees.AddRange(RapprochementManuel.Appliquer(RapprochementManuel.Repartir(
                [RapprochementManuel.Decrire(i)], [(ligne, ligne.ResteAAffecter)])!));
        }
        // Inserted at the front rather than appended, so that the tax comes before the settlements
        // created for it in the same save.
        crees.Insert(0, i);
        Donnees.AttacherPdf(i, chemin);
        if (string.IsNullOrEmpty(i.NumeroGestor)) i.NumeroGestor = Document.NumeroGestorDuFichier(fichier);
        return new(fichier, i, "");
    }

    /// <summary>Même lecture que pour l'attribution : déclaration AEAT reconnue sur le texte du PDF.</summary>
    private static LecturePdfLocale.DeclarationLue? Declaration(string chemin)
    {
        try { return LecturePdfLocale.DeclarationAeat(chemin); } catch { return null; }
    }

    /// <summary>Une déclaration importée à la main : elle porte le PDF, et si elle est saisie par
    /// ailleurs sans pièce, elle est complétée au lieu de faire doublon.</summary>
    private static Resultat ImporterImpot(string chemin, LecturePdfLocale.DeclarationLue d, List<object> crees)
    {
        var fichier = Path.GetFileName(chemin);
        var dejaPris = Donnees.Impots.FirstOrDefault(i => i.PiecesJointes.Any(pj => Donnees.NomOrigine(pj.Nom) == fichier));
        if (dejaPris != null) return new(fichier, dejaPris, T.Pdf_DejaImpot);
        // Une déclaration sans pièce du même modèle et de la même période : on la complète au
        // lieu de créer un doublon.
        var i = Donnees.Impots.FirstOrDefault(x => x.PiecesJointes.Count == 0 && x.Organisme == "AEAT"
            && x.Modele == d.Modele && x.Periode == d.Periode && d.Periode != "");
        if (i == null)
        {
            i = Donnees.NouvelImpot();
            i.Organisme = "AEAT";
            i.Modele = d.Modele;
            i.Periode = d.Periode;
            i.Libelle = "Modelo " + d.Modele;
            i.Date = d.Date ?? i.Date;
            // Taxes are stored as negatives of the amount read; a missing amount gives zero and is
            // reported by the result below.
            i.Montant = -(d.Montant ?? 0);
        }
        else if (d.Montant is { } m)
        {
            // Montant calculé et encore non réglé : le chiffre du document remplace la prévision,
            // un écart est noté.
            if (i.Calcule && i.Regle == 0)
            {
                // The old planned figure is kept in the notes before being replaced, but only when
                // it differs by more than half a cent.
                if (Math.Abs(-i.Montant - m) > 0.005m)
                    i.Notes = (i.Notes.TrimEnd() + "\n" + Langues.F(T.Ipt_MontantDeclare, Impression.EuroFr(-i.Montant))).Trim();
                i.Montant = -m;
                i.Calcule = false;
            }
        }
        crees.Add(i);
        Donnees.AttacherPdf(i, chemin);
        if (string.IsNullOrEmpty(i.NumeroGestor)) i.NumeroGestor = Document.NumeroGestorDuFichier(fichier);
        // A problem is reported only when no amount was read and the tax still holds zero, whether
        // it was created here or completed.
        return new(fichier, i, d.Montant is null && i.Montant == 0 ? T.Pdf_ImpotMontant : "");
    }

    /// <summary>Import de pièces d'impôt : une déclaration AEAT reconnue complète la sienne, sinon
    /// chaque PDF crée un impôt à compléter. Un organisme précisé remplace la reconnaissance des
    /// déclarations ; pour la Banque, le détail d'une opération rejoint cette opération.</summary>
    public static List<Resultat>? ImporterImpots(IReadOnlyList<string> chemins,
        Action<int, string>? progression = null, string? organisme = null)
    {
        var resultats = new List<Resultat>();
        var crees = new List<object>();
        foreach (var chemin in chemins)
        {
            var fichier = Path.GetFileName(chemin);
            progression?.Invoke(resultats.Count, fichier);
            if (organisme == null && Declaration(chemin) is { } decl) { resultats.Add(ImporterImpot(chemin, decl, crees)); continue; }
            // Un document de Banque qui détaille une opération rejoint cette opération.
            if (organisme == "Banque" && ReleveDuDetail(chemin) is { } releve) { resultats.Add(ImporterFrais(chemin, releve, crees)); continue; }
            var dejaPris = Donnees.Impots.FirstOrDefault(i => i.PiecesJointes.Any(pj => Donnees.NomOrigine(pj.Nom) == fichier));
            if (dejaPris != null) { resultats.Add(new(fichier, dejaPris, T.Pdf_DejaImpot)); continue; }
            var i = Donnees.NouvelImpot();
            crees.Add(i);
            Donnees.AttacherPdf(i, chemin);
            i.Libelle = PdfJoint.DesignationParDefaut(fichier);
            i.NumeroGestor = Document.NumeroGestorDuFichier(fichier);
            i.Organisme = organisme ?? "";
            resultats.Add(new(fichier, i, T.Pdf_ImpotNonLu));
        }
        progression?.Invoke(resultats.Count, "");
        if (!Donnees.EnregistrerOuAnnuler(crees.ToArray())) return null;
        Donnees.Signaler();
        return resultats;
    }

    /// <summary>Le texte du PDF est un ordre de virement vers le compte courant de l'associé :
    /// bénéficiaire connu, ou IBAN du compte courant présent dans le document.</summary>
    public static bool EstCompteCourant(string chemin)
    {
        try
        {
            var rangees = LecturePdfLocale.Rangees(chemin).Select(r => r.Texte).ToList();
            if (LecturePdfLocale.OrdreVirement(rangees) is not { } ordre) return false;
            var compte = SansEspaces(Donnees.Societe.IbanAssocieCompteCourant);
            return ContrepartieConnue(ordre.Beneficiaire)
                || compte.Length >= 15 && SansEspaces(string.Concat(rangees)).Contains(compte);
        }
        catch { return false; }
    }

    private static string SansEspaces(string texte) => string.Concat(texte.Where(c => !char.IsWhiteSpace(c))).ToUpperInvariant();

    /// <summary>Le bénéficiaire partage un mot propre, hors nom de la société, avec une contrepartie
    /// de compte courant déjà connue ou avec l'associé.</summary>
    public static bool ContrepartieConnue(string nom)
    {
        var siens = Mots(Donnees.Societe.Nom);
        // Words from the company's own name are removed, so a transfer to the company itself is
        // not taken for the partner.
        var personnels = Mots(nom).Except(siens).ToHashSet();
        return personnels.Count > 0 && Donnees.ComptesCourants.Select(l => l.Contrepartie)
            .Append(Donnees.Societe.AssocieCompteCourant)
            .Any(c => Mots(c).Any(personnels.Contains));
    }

    /// <summary>Les mots significatifs d'un nom : au moins quatre lettres, sans chiffre.</summary>
    private static IEnumerable<string> Mots(string texte)
        => RapprochementBancaire.Mots(texte ?? "").Where(m => m.Length >= 4 && !m.Any(char.IsDigit));

    private static Resultat ImporterCompteCourant(string chemin, List<object> crees)
    {
        var fichier = Path.GetFileName(chemin);
        var dejaPris = Donnees.ComptesCourants.FirstOrDefault(l => l.PiecesJointes.Any(pj => Donnees.NomOrigine(pj.Nom) == fichier));
        if (dejaPris != null) return new(fichier, dejaPris, T.Pdf_DejaCompteCourant);
        var l = Donnees.NouvelleLigneCompteCourant();
        crees.Add(l);
        Donnees.AttacherPdf(l, chemin);
        l.NumeroGestor = Document.NumeroGestorDuFichier(fichier);
        if (LecturePdfLocale.OrdreVirement(chemin) is not { } ordre)
        {
            l.Date = null; l.Libelle = PdfJoint.DesignationParDefaut(fichier);
            return new(fichier, l, T.Pdf_CompteCourantNonLu);
        }
        l.Date = ordre.Date;
        // A debit order is recorded as a negative amount in the current account.
        l.Montant = ordre.Cargo ? -ordre.Montant : ordre.Montant;
        l.Libelle = ordre.Concept;
        l.Contrepartie = ordre.Beneficiaire;
        // An order read without a date is still created, but flagged as unread so that the date
        // gets filled in.
        return new(fichier, l, ordre.Date is null ? T.Pdf_CompteCourantNonLu : "");
    }

    /// <summary>Import de bons de commande : chaque PDF lu crée une commande dont le chantier reste
    /// à choisir. Null si la sauvegarde échoue.</summary>
    public static async Task<List<Resultat>?> ImporterCommandes(IReadOnlyList<string> chemins,
        Action<int, string>? progression = null)
    {
        var resultats = new List<Resultat>();
        var crees = new List<object>();
        foreach (var chemin in chemins)
        {
            var fichier = Path.GetFileName(chemin);
            progression?.Invoke(resultats.Count, fichier);
            if (LecturePdfLocale.EstVirement(chemin)) { resultats.Add(new(fichier, null, T.Pdf_BanqueCourt)); continue; }
            var dejaPrise = Donnees.Commandes.FirstOrDefault(c => c.PiecesJointes.Any(pj => Donnees.NomOrigine(pj.Nom) == fichier));
            if (dejaPrise != null) { resultats.Add(new(fichier, dejaPrise, Langues.F(T.Pdf_DejaCommande, dejaPrise.Numero))); continue; }
            DonneesPdf p;
            try { p = await LecturePdf.Lire(chemin); }
            catch (Exception e)
            {
                resultats.Add(new(fichier, null, Langues.F(T.Pdf_LectureImpossible, e.Message)));
                continue;
            }
            p = DuNomFichier(p, fichier);
            var commande = Donnees.NouvelleCommande(0);
            crees.Add(commande);
            var piece = Donnees.AttacherPdf(commande, chemin).Nom;
            var problemes = Donnees.AppliquerPdf(commande, p);
            commande.Notes = Noter(commande.Notes, piece, problemes);
            // Every order is reported with the site still to be chosen, after any reading
            // problems.
            resultats.Add(new(fichier, commande, string.Join(", ", problemes.Append(T.Pdf_ChantierAChoisir))));
        }
        progression?.Invoke(resultats.Count, "");
        if (!Donnees.EnregistrerOuAnnuler(crees.ToArray())) return null;
        Donnees.Signaler();
        return resultats;
    }

    /// <summary>Le fichier est une image acceptée, d'après son extension.</summary>
    public static bool EstImageFichier(string chemin)
        => ExtensionsImage.Contains(Path.GetExtension(chemin).ToLowerInvariant());

    /// <summary>Une image devient un PDF d'une page à sa taille (144 points par pouce), écrit dans
    /// un dossier temporaire ; tout autre fichier, ou une image illisible, est rendu tel quel.</summary>
    public static string EnPdf(string chemin)
    {
        if (!EstImageFichier(chemin)) return chemin;
        try
        {
            var octets = File.ReadAllBytes(chemin);
            if (TailleImage(octets) is not { } taille) return chemin;
            var (largeur, hauteur, png) = taille;
            // Pixels are taken at 144 per inch and PDF points are 72 per inch, so a 2480 × 3508
            // scan becomes a 1240 × 1754 point page.
            double l = largeur * 72d / 144d, h = hauteur * 72d / 144d;
            var document = new UglyToad.PdfPig.Writer.PdfDocumentBuilder();
            var page = document.AddPage(l, h);
            var cadre = new UglyToad.PdfPig.Core.PdfRectangle(0d, 0d, l, h);
            if (png) page.AddPng(octets, cadre);
            else page.AddJpeg(octets, cadre);
            // Each image gets its own random folder, so two images with the same name never
            // overwrite each other's PDF.
            var dossier = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "telvavel-images", Guid.NewGuid().ToString("N"))).FullName;
            var pdf = Path.Combine(dossier, Path.GetFileNameWithoutExtension(chemin) + ".pdf");
            File.WriteAllBytes(pdf, document.Build());
            return pdf;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or InvalidOperationException or ArgumentException)
        {
            return chemin;
        }
    }

    /// <summary>Largeur, hauteur et format (PNG ou JPEG) lus dans l'en-tête de l'image ; null si
    /// le format n'est pas reconnu.</summary>
    internal static (int Largeur, int Hauteur, bool Png)? TailleImage(byte[] octets)
    {
        static int Mot(byte[] a, int i) => a[i] << 8 | a[i + 1];
        if (octets.Length > 24 && octets[0] == 0x89 && octets[1] == (byte)'P' && octets[2] == (byte)'N' && octets[3] == (byte)'G')
            return (Mot(octets, 16) << 16 | Mot(octets, 18), Mot(octets, 20) << 16 | Mot(octets, 22), true);
        if (octets.Length < 4 || octets[0] != 0xFF || octets[1] != 0xD8) return null;
        // Each JPEG segment is skipped by its two-byte length, which counts the length field but
        // not the marker, hence the step of 2 plus that length; the bound keeps the reads at i + 7
        // and i + 8 inside the array.
        for (var i = 2; i + 9 < octets.Length; i += 2 + Mot(octets, i + 2))
        {
            if (octets[i] != 0xFF) return null;
            var marqueur = octets[i + 1];
            // Start-of-frame markers carry height at offset 5 and width at offset 7 of the
            // segment, so the pair is returned swapped relative to reading order; C4, C8 and CC
            // share the range but are not frames.
            if (marqueur >= 0xC0 && marqueur <= 0xCF && marqueur != 0xC4 && marqueur != 0xC8 && marqueur != 0xCC)
                return (Mot(octets, i + 7), Mot(octets, i + 5), false);
        }
        return null;
    }

    /// <summary>Import des pièces scannées sur l'appareil mobile : même traitement qu'à l'envoi depuis le
    /// bureau, en facture fournisseur. Voir EnvoyerScan pour les causes transitoires.</summary>
    public static async Task<Resultat> ImporterScan(string chemin, int? societe = null)
    {
        var fichier = Path.GetFileName(chemin);
        // The size cap is checked before reading, so an oversized scan never reaches the reader.
        if (new FileInfo(chemin).Length > LimitePdf)
            return new(fichier, null, T.Err_PdfVolumineux);
        DonneesPdf p;
        try { p = await LecturePdf.Lire(chemin); }
        catch (Exception e) when (!Passagere(e))
        { return new(fichier, null, Langues.F(T.Pdf_LectureImpossible, MessageLecture(e))); }
        // La société active a pu changer pendant la lecture : on abandonne plutôt que d'enregistrer
        // le scan ailleurs, l'erreur d'entrée-sortie le fait reprendre.
        if (societe is { } s && Donnees.SocieteId != s)
            throw new IOException("société changée pendant la lecture du scan");
        var crees = new List<object>();
        var r = CreerDepuisLecture(chemin, fichier, DuNomFichier(p, fichier), TypeDocument.Facture, Sens.Fournisseur, crees);
        if (!Donnees.EnregistrerOuAnnuler(crees.ToArray()))
            return new(fichier, null, T.Scan_EnregistrementImpossible);
        Donnees.Signaler();
        return r;
    }

    /// <summary>Scan venu de l'appareil mobile : le PDF passe par le même import que ceux déposés
    /// depuis le bureau, et le compte rendu nomme le document créé ou déjà saisi. Une cause
    /// transitoire lève une erreur d'entrée-sortie pour que l'envoi soit repris ; un scan refusé
    /// lève une erreur d'argument.</summary>
    public static async Task<string> EnvoyerScan(string nom, byte[] pdf, int societe)
    {
        var dossier = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "scan-" + Guid.NewGuid().ToString("N"))).FullName;
        try
        {
            var fichier = Path.Combine(dossier, Path.GetFileName(nom));
            File.WriteAllBytes(fichier, pdf);
            // A snapshot of the documents before import tells a duplicate (already present) from a
            // newly created document.
            var avant = Donnees.Documents.ToHashSet();
            var r = await ImporterScan(fichier, societe);
            return r.Fiche is Document d
                ? Langues.F(avant.Contains(d) ? T.Scan_Doublon : T.Scan_Creee, d.NomTiers, d.Numero)
                : r.Probleme == T.Scan_EnregistrementImpossible
                    ? throw new IOException(r.Probleme) // transitoire : remise, pas pièce jetée
                    : throw new ArgumentException(r.Probleme.Contains(T.Iem_Illisible) ? T.Scan_Illisible
                        : r.Probleme.Contains(T.Err_PdfVolumineux) ? T.Err_PdfVolumineux
                        : Langues.F(T.Scan_Refuse, r.Probleme));
        }
        finally { Directory.Delete(dossier, true); }
    }

    /// <summary>Proposé seulement là où un scan peut aboutir : sur l'appareil, et hors connexion
    /// en lecture seule.</summary>
    public static bool PeutScanner(bool appareil) => appareil && !Base.LectureSeule;

    /// <summary>Les causes qui ne disent rien du scan lui-même : base injoignable ou mot de passe
    /// refusé, délai dépassé, schéma incompatible, trop d'essais.</summary>
    public static bool Passagere(Exception e) => (e is Npgsql.NpgsqlException n
        ? n is not Npgsql.PostgresException pg || pg.SqlState == "28P01"
        : e is TimeoutException or SchemaIncompatibleException) || e.Message == T.Err_TropEssais;

    /// <summary>Le message d'une lecture de scan : un fichier absent relève du serveur.</summary>
    public static string MessageLecture(Exception e)
        => e is FileNotFoundException ? T.Err_Serveur : Base.Message(e);

    /// <summary>Le scan dépasse le plafond de taille des PDF.</summary>
    public static bool ScanTropGros(byte[] pdf) => pdf.Length > LimitePdf;

    /// <summary>Création du document à partir d'une lecture déjà obtenue : même règle que le bouton
    /// « Lire le PDF » de la fiche, et aussi le chemin du scan depuis l'appareil mobile.</summary>
    private static Resultat CreerDepuisLecture(string chemin, string fichier, DonneesPdf p,
        TypeDocument type, Sens sens, List<object> crees)
    {
        var numero = p.Numero.Trim();
        // Le tiers lu est rapproché des tiers existants (fournisseurs seulement pour un achat).
        var connu = Donnees.TousLesTiers.FirstOrDefault(t => (sens == Sens.Client || t.Fournisseur) && Donnees.MemeTiers(t, p.Tiers));
        // Without a number or a recognised third party there is nothing to compare numbers
        // against, so only the file-name and number-anywhere checks can find a duplicate.
        var doublonsDuNumero = numero == "" || connu is null
            ? []
            : Donnees.Documents.Where(x => x.Sens == sens && x.Type == type && x.TiersId == connu.Id && x.Numero == numero).ToList();
        // Même TTC en valeur absolue : le signe d'une même facture peut être lu différemment
        // d'une page à l'autre, un avoir doit alors rejoindre la facture d'origine.
        var ttcLu = p.TotalTTC != 0 ? p.TotalTTC
            : p.Lignes.Sum(l => l.Quantite * l.PrixUnitaireHT * (1 + l.TauxTva / 100));
        // Absolute values on both sides, with a five-cent tolerance, so that 120.00 and -120.03
        // count as the same total.
        bool MemeTtc(Document x) => Math.Abs(Math.Abs(x.TotalTTC) - Math.Abs(ttcLu)) <= 0.05m;
        // Candidates are tried from strictest to loosest: same number at the known third party,
        // then same file already attached, then same number at any third party; each still needs a
        // matching TTC.
        var existant = doublonsDuNumero.FirstOrDefault(MemeTtc)
            ?? Donnees.Documents.FirstOrDefault(x => x.Sens == sens && x.Type == type
                                                     && MemeTtc(x) && x.PiecesJointes.Any(pj => Donnees.NomOrigine(pj.Nom) == fichier))
            ?? (numero != ""
                ? Donnees.Documents.FirstOrDefault(x => x.Sens == sens && x.Type == type
                    && x.Numero == numero && MemeTtc(x)) : null);
        if (existant != null)
        {
            var r = new Resultat(fichier, existant, Langues.F(T.Pdf_DejaFacture, (object?)Donnees.Tiers(existant.TiersId) ?? (object?)connu ?? "", existant.Numero));
            // Une facture déjà saisie reçoit le numéro gestor de chaque PDF qui la porte, et le PDF
            // lui-même s'il ne l'a pas encore.
            if (type == TypeDocument.Facture && Document.NumeroGestorDuFichier(fichier) is { } gestor && MemeTtc(existant))
            {
                // Numéro gestor déjà porté : rien à ajouter.
                if (!existant.NumerosGestorFacture.Contains(Document.NumerosGestorDans(gestor).FirstOrDefault() ?? gestor))
                {
                    if (string.IsNullOrEmpty(existant.NumeroGestor)) existant.NumeroGestor = gestor;
                    else existant.AutresNumerosGestor = (existant.AutresNumerosGestor + " " + gestor).Trim();
                    // The existing document goes into the save set only when its numbers change,
                    // so that the change is saved together with the rest of the import.
                    crees.Add(existant);
                }
                if (!existant.PiecesJointes.Any(pj => Donnees.NomOrigine(pj.Nom) == fichier)) Donnees.AttacherPdf(existant, chemin);
            }
            return r;
        }
        {
            var d = Donnees.NouveauDocument(type, sens, 0);
            crees.Add(d);
            var piece = Donnees.AttacherPdf(d, chemin);
            Donnees.AppliquerPdf(d, p);
            var problemes = Problemes(d, p);
            // « Avoir » dans le nom de fichier : les montants lus en positif passent en négatif.
            if (AvoirDuNom(d, fichier) is { } signe) problemes.Add(signe);
            // Même numéro pour un autre montant chez ce tiers : à vérifier à la main.
            if (doublonsDuNumero.Count > 0)
                problemes.Add("numéro " + numero + " déjà porté par une autre facture de ce fournisseur (autre TTC) : à vérifier");
            string? rattachement = null;
            // Automatic linking to an order only for a supplier invoice not yet linked; a single
            // candidate is attached, several are left to the user.
            if (type == TypeDocument.Facture && sens == Sens.Fournisseur && d.CommandeIds.Count == 0
                && Rattachement.CommandesPour(d, Donnees.Commandes.ToArray(), Donnees.Documents.ToArray()) is { } cmds)
            {
                if (cmds.Count == 1) { var c = cmds[0]; d.CommandeIds.Add(c.Id); rattachement = Langues.F(T.Pdf_RattacheeCommande, c.Numero); }
                else if (cmds.Count > 1) problemes.Add("plusieurs commandes du même montant : " + string.Join(", ", cmds.Select(c => c.Numero)) + ", à rattacher à la main");
            }
            Noter(d, piece.Nom, problemes);
            var r = new Resultat(fichier, d, string.Join(", ", problemes), rattachement ?? "");
            // Facture déjà payée hors banque (espèces, payée perso) : son règlement est créé dans la
            // même opération.
            if (type == TypeDocument.Facture)
                crees.AddRange(ReglementsHorsBanque(d, p, fichier));
            return r;
        }
    }

    /// <summary>Règlements d'une facture payée hors banque : des espèces lues sur le ticket, ou une
    /// facture dont le nom de fichier dit « payée perso ». Ils soldent la facture immédiatement.</summary>
    public static List<Reglement> ReglementsHorsBanque(Document facture, DonneesPdf p, string fichier)
    {
        var regles = new List<Reglement>();
        if (p.Especes > 0) regles.Add(ReglementHorsBanque(facture, "Espèces", p.Especes));
        // A "paid personally" settlement covers only what remains after any cash already read, and
        // nothing if the invoice is settled or negative.
        if (PayePersoDuNom(fichier) && facture.Reste > 0) regles.Add(ReglementHorsBanque(facture, "Payé perso", facture.Reste));
        return regles;
    }

    /// <summary>Nouveau règlement de la facture, au mode et au montant donnés, à la date de la facture.</summary>
    public static Reglement ReglementHorsBanque(Document facture, string mode, decimal montant)
    {
        var r = Donnees.NouveauReglement(facture.Sens, facture.TiersId, facture);
        r.Mode = mode;
        r.Montant = montant;
        r.Date = facture.Date;
        return r;
    }

    /// <summary>Le fichier est libellé « payée perso » : le nom de l'envoi dit ce que la facture
    /// elle-même ne dit pas.</summary>
    public static bool PayePersoDuNom(string fichier) => RePayePerso().IsMatch(NomSans(fichier));

    private static string NomSans(string fichier)
        => Path.GetFileNameWithoutExtension(fichier).Normalize(NormalizationForm.FormC);

    /// <summary>Le nom du fichier complète la lecture : il remplace le tiers lu s'il ne le nomme pas,
    /// et donne la date quand le PDF n'en a pas de lisible.</summary>
    public static DonneesPdf DuNomFichier(DonneesPdf p, string fichier)
    {
        var lu = p with { Tiers = AvecNomFichier(p.Tiers, FournisseurDuNom(fichier)) };
        // The date read from the PDF wins; the file-name date is used only when the read date
        // cannot be parsed, and the raw text is kept as the last resort.
        return lu with { Date = LecturePdf.Date(p.Date)?.ToString("yyyy-MM-dd") ?? DateDuNom(fichier)?.ToString("yyyy-MM-dd") ?? p.Date };
    }

    /// <summary>Date en tête du nom de fichier (« 20250918_… »), au format aaaammjj ; null s'il n'y
    /// en a pas ou qu'elle n'est pas valide.</summary>
    public static DateTime? DateDuNom(string fichier)
    {
        // Only eight digits beginning with 20 and not followed by another digit, so 202509181 is
        // not taken as a date.
        if (Regex.Match(NomSans(fichier), @"^\s*(20\d{6})(?!\d)") is { Success: true } m
            && DateTime.TryParseExact(m.Groups[1].Value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
            return d;
        return null;
    }

    /// <summary>Le nom du tiers porté par le fichier (« 20251231_REF10535_FOURNISSEUR_00.PDF ») :
    /// l'élément qui suit la référence, une fois écartée la mention « payée perso ». Vide là où le
    /// fichier n'en nomme pas.</summary>
    public static string FournisseurDuNom(string fichier)
    {
        // The "paid personally" mention and everything after it is removed first, so it never ends
        // up as the supplier name.
        var nom = RePayePerso().Replace(NomSans(fichier), "");
        return ReNomFichier().Match(nom) is { Success: true } m ? m.Groups[1].Value.Trim() : "";
    }

    /// <summary>Le nom tiré du fichier remplace le tiers lu, sans ses coordonnées, quand la lecture
    /// ne le nomme pas déjà.</summary>
    public static TiersPdf AvecNomFichier(TiersPdf lu, string nom)
    {
        if (nom == "" || LecturePdfLocale.Nomme(lu.Societe + " " + lu.Nom, nom)) return lu;
        // Contact details are cleared along with the name, so the address of the wrongly read
        // party is not given to the one named by the file.
        return lu with { Nom = nom, Societe = "", Adresse = "", CodePostal = "", Ville = "", Pays = "", Email = "", Telephone = "" };
    }

    /// <summary>« avoir » dans le nom du fichier et montants lus en positif : le signe est inversé.</summary>
    public static string? AvoirDuNom(Document d, string fichier)
    {
        if (!ReAvoir().IsMatch(NomSans(fichier)) || d.TotalTTC <= 0) return null;
        d.InverserSigne();
        return "avoir d'après le nom du fichier : montants lus en positif, passés en négatif";
    }

    [GeneratedRegex(@"(?<![\p{L}\p{N}])avoir(?![\p{L}\p{N}])", RegexOptions.IgnoreCase)] private static partial Regex ReAvoir();
    [GeneratedRegex(@"[\s_-]*(?<![\p{L}\p{N}])pay[ée]e?[\s_-]*perso(?![\p{L}\p{N}]).*$", RegexOptions.IgnoreCase)] private static partial Regex RePayePerso();
    /// <summary>
    /// A reference of up to three letters then at least four digits, an optional one- or two-digit
    /// index, then the name up to the next dash or underscore: "20251231_REF10535_FOURNISSEUR_00"
    /// gives "REF10535" as the reference and "FOURNISSEUR" as the name.
    /// </summary>
    [GeneratedRegex(@"^\s*(?:20\d{6}\s*[-_]\s*)?[A-Za-z]{0,3}\d{4,}(?:\s*[-_]\s*\d{1,2}(?=\s*[-_]))?\s*[-_]\s*([^-_]+)")] private static partial Regex ReNomFichier();

    /// <summary>Diagnostic d'une lecture ; vide s'il n'y a rien à vérifier.</summary>
    public static List<string> Problemes(Document d, DonneesPdf p)
    {
        var probleme = new List<string>();
        if (d.TiersId == 0)
            probleme.Add((d.Sens == Sens.Client ? "client" : "fournisseur") + " non reconnu");
        // Montants en devise étrangère sans taux de change trouvé : l'utilisateur doit le savoir.
        if (p.Devise != "" && p.NoteDevise == "")
            probleme.Add("montants en " + p.Devise + " non convertis (taux de change introuvable)");
        if (LecturePdf.Date(p.Date) == null) probleme.Add("date non lue sur le PDF : à saisir");
        // Montant remis à plus tard seulement quand ni lignes ni total n'ont été lus.
        var ttcCoherent = p.TotalTTC != 0 && Math.Abs(p.TotalTTC - d.TotalTTC) <= 0.05m;
        if (d.Lignes.Count == 0 && !ttcCoherent)
            probleme.Add("aucune ligne");
        else if (d.Lignes.Count == 1 && d.Lignes[0].Designation == "Montant de la facture (détail non lu automatiquement)")
        {
            if (!ttcCoherent) probleme.Add(DetailNonLu);
            if (p.TotalHT != 0 && Math.Abs(d.TotalHT - p.TotalHT) > 0.05m)
                probleme.Add("HT et TVA à vérifier (HT lu " + Impression.EuroFr(p.TotalHT) + ", ne va pas avec le TTC)");
        }
        // Ligne d'écart ajoutée pour retrouver le total : on le signale.
        var incomplet = d.Lignes.FirstOrDefault(l => l.Designation == "Écart avec le total de la facture (ligne non lue ou remise)");
        if (incomplet != null)
            probleme.Add("lignes incomplètes : écart de " + Impression.EuroFr(incomplet.Quantite * incomplet.PrixUnitaire.GetValueOrDefault()) + " HT ajouté pour retrouver le total");
        // Les lignes ne retrouvent pas le total du PDF : on le dit.
        if (p.TotalTTC != 0 && Math.Abs(p.TotalTTC - d.TotalTTC) > 0.05m)
            probleme.Add("total TTC " + Impression.EuroFr(d.TotalTTC) + " au lieu de " + Impression.EuroFr(p.TotalTTC));
        return probleme;
    }

    /// <summary>Constat d'une facture dont seul le montant a été lu, sans détail des lignes.</summary>
    public const string DetailNonLu = "détail des lignes non lu";

    /// <summary>Les problèmes de lecture d'un PDF remplacent les précédents du même fichier dans
    /// les notes du document.</summary>
    public static void Noter(Document d, string fichier, IEnumerable<string> problemes)
        => d.Notes = Noter(d.Notes, fichier, problemes);

    /// <summary>Même constat pour des notes tenues ailleurs (une commande) : renvoie les notes
    /// mises à jour.</summary>
    public static string Noter(string notes, string fichier, IEnumerable<string> problemes)
    {
        var prefixe = "⚠ Lecture du PDF « " + fichier + " » : ";
        // Earlier findings for the same file are dropped first, so a second reading replaces them
        // rather than piling up; with no problems, the old line simply disappears.
        var lignes = notes.Split('\n').Where(l => !l.StartsWith(prefixe)).ToList();
        if (problemes.Any()) lignes.Add(prefixe + string.Join(", ", problemes));
        return string.Join('\n', lignes).Trim('\n');
    }

    /// <summary>Constats de lecture présents dans des notes ; sauf, un problème donné est retiré
    /// et les lignes restées vides disparaissent.</summary>
    public static string Erreurs(string notes, string? sauf = null)
        => string.Join('\n', notes.Split('\n')
            .Where(l => l.StartsWith("⚠ Lecture du PDF « "))
            .Select(l =>
            {
                var sep = l.IndexOf(" » : ", StringComparison.Ordinal);
                return sauf != null && sep >= 0
                    ? l[..(sep + 5)] + string.Join(", ", l[(sep + 5)..].Split(", ").Where(p => p != sauf))
                    : l;
            })
            .Where(l => !l.EndsWith(" » : ")));
}
