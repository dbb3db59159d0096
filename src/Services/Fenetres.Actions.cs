using System.Globalization;
using System.Threading;
using DalsaLix.Views;

namespace DalsaLix.Services;

/// <summary>Les actions menées depuis les menus et les listes : imports, export, transformations, fusion.</summary>
public static partial class Fenetres
{
    // ── Imports ───────────────────────────────────────────────

    /// <summary>Les relevés en texte (Norma 43, carte) s'importent ; les PDF reconnus, toujours.</summary>
    public static bool RelevesTexteAutorises => ImportReleves.TexteAutorise;

    /// <summary>Importe des relevés ; le compte rendu de chaque fichier, ou son problème.</summary>
    public static List<string?> ImporterReleves(IReadOnlyList<string> chemins)
        => ImportReleves.Importer(chemins).Select(r => r.Probleme != "" ? $"{r.Fichier} : {r.Probleme}" : r.Info).ToList<string?>();

    /// <summary>Importe des relevés, rapproche les mouvements nouveaux, et en rend compte.</summary>
    private static async Task ImporterRelevesEtRapprocher(IReadOnlyList<string> chemins)
    {
        if (chemins.Count == 0) return;
        var rapports = ImporterReleves(chemins);
        Donnees.Signaler();
        var compteRendu = new List<string>();
        await new BanqueViewModel().Rapprocher(compteRendu);
        await Informer(string.Join("\n\n", rapports) + "\n\n" + T.Tout_TitreRapprochement + "\n" + string.Join("\n", compteRendu));
    }

    /// <summary>Lance un import sous sa progression, puis en rend compte fichier par fichier.</summary>
    private static async Task<List<ImportPdf.Resultat>?> Importer(IReadOnlyList<string> chemins,
        Func<IReadOnlyList<string>, Action<int, string>, Task<List<ImportPdf.Resultat>?>> importer)
    {
        if (chemins.Count == 0) return null;
        var avancement = new ProgressionViewModel { Total = chemins.Count };
        var fenetre = Progresser(avancement);
        List<ImportPdf.Resultat>? resultats;
        try { resultats = await importer(chemins, (fait, fichier) => (avancement.Fait, avancement.Texte) = (fait, fichier)); }
        catch (Exception e) { fenetre.Terminer(); await Informer(Base.Message(e)); return null; }
        fenetre.Terminer();
        // Un enregistrement refusé a déjà été annoncé.
        if (resultats is null) return null;
        await Informer(string.Join("\n", resultats.Select(r =>
            $"• {r.Fichier}" + (r.Probleme != "" ? " : " + r.Probleme : r.Info != "" ? " : " + r.Info : ""))));
        return resultats;
    }

    /// <summary>Les dépenses (factures fournisseurs) ; les bulletins reconnus au passage s'importent comme tels.</summary>
    private static Task ImporterDepenses(IReadOnlyList<string> chemins) => Importer(chemins, async (c, progression) =>
    {
        var bulletins = new List<string>();
        var resultats = await ImportPdf.Importer(c, TypeDocument.Facture, Sens.Fournisseur, progression, bulletins);
        if (resultats is null || bulletins.Count == 0) return resultats;
        var lus = await ImportBulletins.Importer(bulletins, progression);
        return [.. resultats, .. (lus ?? []).Select(b => new ImportPdf.Resultat(b.Fichier, b.Bulletin, b.Probleme ?? ""))];
    });

    /// <summary>Les fichiers déposés sur une liste s'importent selon ce qu'elle montre.</summary>
    public static Task DeposerSurListe(object liste, IReadOnlyList<string> fichiers) => liste switch
    {
        BanqueViewModel => ImporterRelevesEtRapprocher(fichiers),
        CommandesFournisseursViewModel => Importer(fichiers, (c, p) => ImportPdf.ImporterCommandes(c, p)),
        ImpotsViewModel impots => Importer(fichiers, (c, p) => Task.FromResult(ImportPdf.ImporterImpots(c, p, impots.Frais ? "Banque" : null))),
        CompteCourantViewModel => Importer(fichiers, (c, p) => Task.FromResult(ImportPdf.ImporterCompteCourant(c, p))),
        DevisClientsViewModel => Importer(fichiers, (c, p) => ImportPdf.Importer(c, TypeDocument.Devis, Sens.Client, p)),
        _ => ImporterDepenses(fichiers),
    };

    /// <summary>Des dépenses choisies dans les fichiers du poste.</summary>
    private static async Task ChoisirDepenses() => await ImporterDepenses([.. (await ChoisirPdfs(false, true)).Select(ImportPdf.EnPdf)]);

    /// <summary>Un devis client lu d'un PDF, ouvert aussitôt ; un seul à la fois.</summary>
    private static async Task ChoisirDevis()
    {
        var chemins = await ChoisirPdfs(false, true);
        if (chemins.Count > 1) { await Informer(T.Fen_UnDevisALaFois); return; }
        var resultats = await Importer([.. chemins.Select(ImportPdf.EnPdf)], (c, p) => ImportPdf.Importer(c, TypeDocument.Devis, Sens.Client, p));
        if (resultats?.FirstOrDefault()?.Fiche is { } devis) Ouvrir(devis);
    }

    /// <summary>Des relevés choisis dans les fichiers du poste.</summary>
    private static async Task ChoisirReleves() => await ImporterRelevesEtRapprocher(await ChoisirPdfs(RelevesTexteAutorises, false));

    /// <summary>Les charges sociales recalculées depuis les bulletins de l'an dernier et de cette année, puis montrées.</summary>
    private static void RattraperSociales()
    {
        var annee = DateTime.Today.Year;
        if (Donnees.RattraperImpotsSociaux(annee - 1) is null || Donnees.RattraperImpotsSociaux(annee) is null) return;
        AfficherDepuis("banque.impots", new ImpotsViewModel());
    }

    // ── Export Gestor ─────────────────────────────────────────

    /// <summary>
    /// Exporte les mois donnés pour le gestionnaire, dans un dossier choisi : une progression
    /// annulable, puis le bilan de chaque mois.
    /// </summary>
    public static async Task ExporterGestor(IReadOnlyList<DateTime> mois)
    {
        if (mois.Count == 0 || await ChoisirDossier() is not { } parent) return;
        using var annulation = new CancellationTokenSource();
        var avancement = new ProgressionViewModel { Titre = T.Exp_Titre, Annulation = annulation };
        var fenetre = Progresser(avancement);
        var bilans = new List<ExportGestor.Bilan>();
        try
        {
            foreach (var m in mois)
            {
                avancement.Titre = Langues.F(T.Exp_Avancement, m.ToString("MMMM yyyy", CultureInfo.CurrentUICulture));
                bilans.Add(await ExportGestor.Exporter(m, parent,
                    (fait, total, texte) => (avancement.Fait, avancement.Total, avancement.Texte) = (fait, total, texte), annulation.Token));
            }
        }
        catch (OperationCanceledException) { fenetre.Terminer(); await Informer(T.Exp_Annule); return; }
        catch (Exception e) { fenetre.Terminer(); await Informer(Base.Message(e)); return; }
        fenetre.Terminer();
        await Informer(string.Join("\n\n", bilans.Select(BilanExport)));
    }

    /// <summary>Le bilan d'un mois exporté : où, combien, et ce qui reste à reprendre.</summary>
    private static string BilanExport(ExportGestor.Bilan b)
        => Langues.F(T.Exp_Bilan, b.Dossier, b.Fichiers.Values.Sum())
           + (b.Numerotees.Count > 0 ? Langues.F(T.Exp_Numerotees, b.Numerotees.Count) : "")
           + (b.SansPdf.Count > 0 ? Langues.F(T.Exp_SansPdf, string.Join(", ", b.SansPdf)) : "")
           + (b.NonRapprochees > 0 ? Langues.F(T.Exp_NonRapprochees, b.NonRapprochees) : "")
           + (b.NonMarques.Count > 0 ? Langues.F(T.Exp_NonMarques, string.Join(", ", b.NonMarques)) : "")
           + (b.Classeur != "" ? Langues.F(T.Exp_Classeur, b.Classeur) : "");

    /// <summary>Efface toute la numérotation Gestor, après confirmation, et en rend compte.</summary>
    private static async Task SupprimerGestor()
    {
        if (!await Confirmer(T.Sup_Confirmer, T.Commun_Supprimer)) return;
        using var annulation = new CancellationTokenSource();
        var avancement = new ProgressionViewModel { Titre = T.Menu_SupprimerGestor.TrimEnd('…'), Annulation = annulation };
        var fenetre = Progresser(avancement);
        try
        {
            var (factures, releves, modifies, nonEffaces) = await ExportGestor.ToutEffacer(
                (fait, total, texte) => (avancement.Fait, avancement.Total, avancement.Texte) = (fait, total, texte), annulation.Token);
            fenetre.Terminer();
            await Informer(Langues.F(T.Sup_Bilan, factures, releves, modifies)
                + (nonEffaces.Count > 0 ? Langues.F(T.Sup_NonEffaces, string.Join(", ", nonEffaces)) : ""));
        }
        catch (OperationCanceledException) { fenetre.Terminer(); await Informer(T.Sup_Annule); }
        catch (Exception e) { fenetre.Terminer(); await Informer(Base.Message(e)); }
    }

    // ── Transformations et fusion ─────────────────────────────

    /// <summary>
    /// Fait d'une facture un suivi d'impôt (ou de frais bancaires), après confirmation : la facture
    /// disparaît, l'impôt s'ouvre.
    /// </summary>
    public static async Task TransformerEnImpot(Document facture, bool frais = false)
    {
        if (!await Confirmer(Langues.F(frais ? T.Ipt_FraisQuestion : T.Ipt_TransformerQuestion, facture.Numero, facture.NomTiers), T.Ipt_Transformer)) return;
        if (Donnees.TransformerEnImpot(facture, frais ? "Banque" : null) is not { } impot) return;
        FermerFiches(facture);
        Ouvrir(impot);
    }

    /// <summary>Fait d'une facture une facture client, pour un client choisi ou créé ; elle s'ouvre ensuite.</summary>
    public static async Task TransformerEnFactureClient(Document facture)
    {
        var choix = new ChoixClientViewModel(facture);
        if (await Feuille(() => new ChoixClientVue(), choix, T.Fcl_Titre) != true || choix.Resultat() is not { } client) return;
        if (!Donnees.TransformerEnFactureClient(facture, client)) return;
        FermerFiches(facture);
        Ouvrir(facture);
    }

    /// <summary>
    /// Fusionne deux contacts : celui qu'on garde reprend tout ce qui était rattaché à l'autre
    /// (pièces, règlements, mouvements, affaires, suivi, photos), puis l'autre disparaît.
    /// </summary>
    public static async Task Fusionner(Tiers a, Tiers b)
    {
        if (Donnees.BlocageFusion(a, b) is { } refus) { await Informer(refus); return; }
        if (await Demander(Donnees.QuestionFusion(a, b), Langues.F(T.Fus_Garder, a), Langues.F(T.Fus_Garder, b)) is not { } premier) return;
        var (garde, absorbe) = premier ? (a, b) : (b, a);
        var fiches = new List<object>();
        void Reprendre<TFiche>(IEnumerable<TFiche> elements, Func<TFiche, bool> rattache, Action<TFiche> reporter) where TFiche : notnull
        {
            foreach (var e in elements.Where(rattache).ToList()) { reporter(e); fiches.Add(e); }
        }
        Reprendre(Donnees.Documents, d => d.TiersId == absorbe.Id, d => d.TiersId = garde.Id);
        Reprendre(Donnees.Commandes, c => c.TiersId == absorbe.Id, c => c.TiersId = garde.Id);
        Reprendre(Donnees.Reglements, r => r.TiersId == absorbe.Id, r => r.TiersId = garde.Id);
        Reprendre(Donnees.DemandesPrix, p => p.TiersId == absorbe.Id, p => p.TiersId = garde.Id);
        Reprendre(Donnees.Mouvements, m => m.TiersId == absorbe.Id, m => m.TiersId = garde.Id);
        Reprendre(Donnees.Notes, n => n.TiersId == absorbe.Id, n => n.TiersId = garde.Id);
        Reprendre(Donnees.Affaires,
            x => x.TiersId == absorbe.Id || x.PayeurId == absorbe.Id || x.ApporteurId == absorbe.Id || x.Intervenants.Any(i => i.TiersId == absorbe.Id),
            x =>
            {
                if (x.TiersId == absorbe.Id) x.TiersId = garde.Id;
                if (x.PayeurId == absorbe.Id) x.PayeurId = garde.Id;
                if (x.ApporteurId == absorbe.Id) x.ApporteurId = garde.Id;
                foreach (var i in x.Intervenants.Where(i => i.TiersId == absorbe.Id)) i.TiersId = garde.Id;
            });
        if (!Donnees.EnregistrerOuAnnuler([.. fiches])) return;
        try { await Task.Run(() => Stockage.DeplacerPhotosClient(absorbe.Id, garde.Id)); }
        catch (Exception e) { await Informer(Base.Message(e)); }
        FermerFiches(absorbe);
        Donnees.Supprimer(absorbe);
        Donnees.Signaler();
    }

    /// <summary>Une fiche neuve proposée sous une ligne : son libellé et de quoi la créer.</summary>
    public sealed record NouvelleLigne(string Libelle, Func<object> Objet);

    /// <summary>
    /// La fiche neuve du même genre qu'une ligne dépliée ou d'un volet, rattachée à ce qui la porte
    /// (<paramref name="porteur"/> : la ligne parente ou l'élément du volet) ; null pour un genre
    /// qui ne se crée pas ainsi.
    /// </summary>
    public static NouvelleLigne? NouveauComme(object ligne, object? porteur)
    {
        var tiers = TiersDe(porteur);
        return Modele(ligne) switch
        {
            Document { Type: TypeDocument.Devis } d => new(T.Ctx_NouveauDevis, () => porteur is Affaire a
                ? Donnees.NouveauDevis(a) : Donnees.NouveauDocument(TypeDocument.Devis, d.Sens, tiers ?? d.TiersId)),
            Document { Type: TypeDocument.Facture } d => new(T.Ctx_NouvelleFacture,
                () => Donnees.NouveauDocument(TypeDocument.Facture, d.Sens, tiers ?? d.TiersId)),
            Commande c => new(T.Ctx_NouvelleCommande, () => Donnees.NouvelleCommande(tiers ?? c.TiersId)),
            BulletinSalaire b => new(T.Ctx_NouveauBulletin, () => Donnees.NouveauBulletin(b.SalarieId)),
            NoteSuivi n => new(T.Contact_NouvelleNote, () => Donnees.NouvelleNote(n.AffaireId, n.TiersId, n.ChantierId)),
            Reglement { SalarieId: { } salarie } => new(T.Commun_NouveauReglement,
                () => Donnees.NouveauReglementSalaire(salarie, porteur as BulletinSalaire)),
            Reglement r => new(T.Commun_NouveauReglement,
                () => Donnees.NouveauReglement(r.Sens, tiers ?? r.TiersId, porteur as Document)),
            _ => null,
        };
    }
}
