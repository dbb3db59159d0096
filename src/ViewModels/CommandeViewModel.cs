using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;
namespace DalsaLix.ViewModels;
/// <summary>Un document d'achat : fournisseur, designation, montant ; ses factures
/// de contrepartie se lient par leur CommandeIds.</summary>
public partial class CommandeViewModel : ViewModelBase, IAccepteLesPdf
{
    /// <summary>
    /// Window in days before the order date in which an invoice may still be linked.
    /// </summary>
    const int JoursAvantCommande = 30;

    public CommandeViewModel(Commande commande)
    {
        Commande = commande;
        _tiersListe = Donnees.TiersDuSens(Sens.Fournisseur);
        _categories = Donnees.Categories.OrderBy(c => c.Nom).ToList();
        // Only an order already saved (Version above 0) keeps its site as accepted at opening; a
        // new order records none.
        chantierAOuverture = commande.Version > 0 ? commande.ChantierId : null;
        _chantiers = Depenses.ChantiersPourCommande(Donnees.Chantiers, commande.ChantierId);
        _factures = [];
        _reglements = [];
        _bilan = "";
        _etatLecture = "";
    }
    public Commande Commande { get; }
    public override object Element => Commande;

    protected override object NouvelleFiche() => Donnees.NouvelleCommande(Commande.TiersId);

    [ObservableProperty] List<Tiers> _tiersListe = [];

    /// <summary>Un fournisseur cree ici (fenetre de modification) finit dans la liste et
    /// le choix.</summary>
    [RelayCommand]
    void NouveauTiers() => Fenetres.Creer(
        Donnees.NouveauTiers(fournisseur: true),
        (Tiers t) => { TiersListe = Donnees.TiersDuSens(Sens.Fournisseur); Tiers = t; OnPropertyChanged(nameof(Tiers)); });

    public Tiers? Tiers
    {
        get => Donnees.Tiers(Commande.TiersId);
        set
        {
            var avant = Commande.TiersId;
            Commande.TiersId = value?.Id ?? 0;
            // The category follows the supplier's default only when the supplier actually changes
            // and has one; otherwise the current category is kept.
            if (value?.Id != avant && value?.CategorieId is int cat)
                Categorie = Donnees.Categorie(cat);
            OnPropertyChanged(nameof(Titre));
            Donnees.Signaler();
        }
    }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(CategoriesChoix))]
    List<Categorie> _categories = [];
    /// <summary>Le choix « aucune » est offert en tete : il vide la categorie.</summary>
    public List<Categorie> CategoriesChoix => [new Categorie { Nom = T.Doc_ChoixAucune }, .. Categories];
    public Categorie? Categorie
    {
        get => Donnees.Categorie(Commande.CategorieId);
        // The "none" entry at the head of the choices has no positive Id, so choosing it stores
        // null.
        set { Commande.CategorieId = value?.Id is > 0 ? value.Id : null; OnPropertyChanged(); }
    }

    /// <summary>Une categorie creee ici (fenetre de modification) finit dans la liste et
    /// le choix, comme un fournisseur cree en ligne.</summary>
    [RelayCommand]
    void NouvelleCategorie() => Fenetres.Creer(Donnees.NouvelleCategorie(), (Categorie c) =>
    {
        RechargerCategories(); Categorie = c;
    });

    void RechargerCategories()
    {
        var plus = Donnees.Categories.OrderBy(c => c.Nom).ToList();
        if (!Categories.SequenceEqual(plus))
        {
            // Swapping the list can reset the bound choice, so the stored category id is restored
            // afterwards and the selection re-announced. The swap only happens when the sorted
            // list actually changed.
            var choisie = Commande.CategorieId;
            Categories = plus;
            Commande.CategorieId = choisie;
            OnPropertyChanged(nameof(Categorie));
        }
    }

    /// <summary>Les chantiers possibles pour la commande.</summary>
    [ObservableProperty] List<Chantier> _chantiers = [];
    public Chantier? Chantier
    {
        get => Donnees.Chantier(Commande.ChantierId);
        set { Commande.ChantierId = value?.Id; OnPropertyChanged(); }
    }

    [RelayCommand]
    void NouveauChantier() => Fenetres.Creer(Donnees.NouveauChantier(TypeChantier.Client),
                                             ChoisirChantierCree);

    /// <summary>Recharge les choix en gardant le chantier choisi.</summary>
    void RechargerChantiers()
    {
        var plus = Depenses.ChantiersPourCommande(Donnees.Chantiers, Commande.ChantierId);
        if (!Chantiers.SequenceEqual(plus))
        {
            // Same rule as for categories: the chosen site id survives the list swap.
            var choisie = Commande.ChantierId;
            Chantiers = plus;
            Commande.ChantierId = choisie;
            OnPropertyChanged(nameof(Chantier));
        }
    }

    /// <summary>Le chantier d'une commande deja enregistree, a l'ouverture : meme ferme,
    /// il reste accepte.</summary>
    readonly int? chantierAOuverture;
    /// <summary>
    /// A closed site is refused only if it differs from the site the order had when opened. An
    /// unsaved order recorded null at opening, so any closed site is refused for it.
    /// </summary>
    public bool ChantierFermeRefuse => Chantier is { Ouvert: false } c && c.Id != chantierAOuverture;

    /// <summary>Le chantier fraichement cree (<see cref="ChantierViewModel"/>) bascule
    /// dans la liste et le choix, sans écraser les saisies de la commande.</summary>
    public void ChoisirChantierCree(Chantier c)
    {
        RechargerChantiers();
        // The created site is selected only if the reloaded list offers it; otherwise the choice
        // is cleared.
        Chantier = Chantiers.Contains(c) ? c : null;
    }

    public bool ChoixTiers => true;

    public string NomTiers => Tiers?.ToString() ?? "";

    [ObservableProperty] List<Document> _factures = [];
    /// <summary>Le montant facture, lu sur la commande.</summary>
    public decimal Facture => Commande.MontantFacture;
    /// <summary>
    /// Example: 1000 HT ordered and 400 invoiced leaves 600. The result goes negative when more was
    /// invoiced than ordered.
    /// </summary>
    public decimal ResteAFacturer => Commande.MontantHT - Commande.MontantFacture;
    public decimal ResteARegler => Depenses.ResteARegler(Commande,
                                                         Donnees.Commandes, Donnees.Documents, Donnees.Reglements);
    public string Etat => Commande.Etat;
    [ObservableProperty] List<Reglement> _reglements = [];
    [ObservableProperty] string _bilan;

    /// <summary>Un acompte vise cette commande, comme un reglement lie a sa facture.</summary>
    public Reglement NouvelAcompte()
    {
        var r = Donnees.NouveauReglement(Sens.Fournisseur, Commande.TiersId);
        r.CommandeId = Commande.Id;
        // The proposed deposit is never negative. If the order is overpaid (ResteAPayer of -50),
        // it starts at 0.
        r.Montant = Math.Max(0, Commande.ResteAPayer);
        return r;
    }

    [RelayCommand]
    async Task NouveauReglement()
    {
        // An unsaved order has no usable Id for the deposit to point at, so saving comes first.
        if (Donnees.EstNeuve(Commande))
        { await Fenetres.Informer(T.CVM_EnregistrezCommande); return; }
        Fenetres.Ouvrir(NouvelAcompte(), Portee, singleton: false);
    }

    /// <summary>La facture selectionnee dans le tableau.</summary>
    [ObservableProperty] Document? _factureSelectionnee;
    /// <summary>La facture a lier (choisie au menu).</summary>
    [ObservableProperty] Document? _factureALier;
    /// <summary>Les factures encore libres a lier — du meme tiers, datees au plus 30 jours
    /// avant la commande.</summary>
    public List<Document> FacturesLiables =>
        Donnees.Documents
               .Where(d => d is { Type: TypeDocument.Facture, Sens: Sens.Fournisseur }
                        && d.TiersId == Commande.TiersId
                        && d.CommandeIds.Count == 0
                        && (Commande.Date is not DateTime c
                            || d.Date is not DateTime f
                            || f >= c.AddDays(-JoursAvantCommande)))
               .OrderByDescending(d => d.Date).ToList();

    /// <summary>Lie la facture choisie a cette commande : le lien vit cote facture
    /// (Document.CommandeIds), le Rafraichir repart de tout et les totaux suivent.</summary>
    [RelayCommand]
    void LierFacture()
    {
        if (FactureALier is not { } f) return;
        // An unsaved order has no usable Id for the invoice to point at, so saving comes first.
        if (Donnees.EstNeuve(Commande))
        { _ = Fenetres.Informer(T.CVM_EnregistrezCommande); return; }
        // The link is added before saving so that the save includes it; if the save is refused,
        // the link is removed again so the invoice stays as it was.
        f.CommandeIds.Add(Commande.Id);
        if (Donnees.EnregistrerOuAnnuler(f))
        { FactureALier = null; Donnees.Signaler(); }
        else f.CommandeIds.Remove(Commande.Id);
    }

    /// <summary>Detache la facture du tableau : le lien retire cote facture (la facture
    /// reste).</summary>
    [RelayCommand]
    void DetacherFacture()
    {
        if (FactureSelectionnee is not { } f) return;
        // Mirror of LierFacture: the link is removed first and put back if the save is refused, so
        // the invoice never loses its link without the save going through.
        f.CommandeIds.Remove(Commande.Id);
        if (Donnees.EnregistrerOuAnnuler(f))
            Donnees.Signaler();
        else f.CommandeIds.Add(Commande.Id);
    }

    public override Func<object, bool>? Portee => DuTiers(Commande.TiersId);
    public override string Titre => Langues.F(T.CVM_Titre, Commande.Numero, Tiers?.ToString() ?? Langues.F(T.Mod_SansTiers, SensTexte.Nom(Sens.Fournisseur)));

    public override void Rafraichir()
    {
        // The notes are only reassigned when the state explanation actually changes them.
        var note = Donnees.NoterEtatCommande(Commande.Notes, Donnees.ExplicationCommande(Commande));
        if (note != Commande.Notes) Commande.Notes = note;
        Factures = Commande.Factures;
        RechargerCategories();
        RechargerChantiers();
        // A set of the linked invoice ids makes the payment filter below a direct lookup.
        var factures = Factures.Select(f => f.Id).ToHashSet();
        // Payments count if they target the order directly (deposits) or one of its linked
        // invoices.
        Reglements = Donnees.Reglements
                            .Where(r => r.CommandeId == Commande.Id
                                     || r.FactureId is int f && factures.Contains(f))
                            .OrderBy(r => r.Date).ToList();
        // Pending payments are summed separately so the summary shows them only when there are
        // some.
        var enAttente = Reglements.Where(r => r.EnAttente).Sum(r => r.Montant);
        Bilan = Langues.F(T.CVM_Bilan, Impression.Euro(Commande.TotalTTC),
                           Impression.Euro(Donnees.MontantFacture(Commande, Donnees.Commandes,
                                       Donnees.Documents, d => d.TotalTTC)),
                           Impression.Euro(Depenses.RegleCommande(Commande,
                                      Donnees.Commandes, Donnees.Documents, Donnees.Reglements)),
                           enAttente > 0 ? Langues.F(T.CVM_EnAttente, Impression.Euro(enAttente)) : "",
                           Impression.Euro(ResteARegler));
        OnPropertyChanged(nameof(Facture));
        OnPropertyChanged(nameof(ResteAFacturer));
        OnPropertyChanged(nameof(ResteARegler));
        OnPropertyChanged(nameof(Etat));
        OnPropertyChanged(nameof(FacturesLiables));
        OnPropertyChanged(nameof(ChoixTiers));
        OnPropertyChanged(nameof(NomTiers));
        base.Rafraichir();
    }

    /// <summary>Nouvelle facture : liee d'office a cette commande, sur son fournisseur.
    /// Commande neuve : enregistrement d'abord.</summary>
    [RelayCommand]
    async Task NouvelleFacture()
    {
        // Same rule as for deposits: the new invoice links by Commande.Id, which needs a saved
        // order.
        if (Donnees.EstNeuve(Commande))
        { await Fenetres.Informer(T.CVM_EnregistrezCommande); return; }
        var f = Donnees.NouveauDocument(TypeDocument.Facture, Sens.Fournisseur, Commande.TiersId);
        f.CommandeIds.Add(Commande.Id);
        Fenetres.Ouvrir(f, Portee, singleton: false);
    }

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(OuvrirPdfCommand),
     nameof(EnregistrerPdfCommand), nameof(RetirerPdfCommand), nameof(AnalyserPdfCommand))]
    PdfJoint? _pieceSelectionnee;   // le PDF selectionne, cible des actions
    bool PdfChoisi => PieceSelectionnee is not null;

    [ObservableProperty] bool _enCours;
    [ObservableProperty] string _etatLecture;

    /// <summary>Un PDF choisi a la fenetre, ou depose sur l'ecran (chemin transmis) :
    /// on le joint puis on le lit dans la foulee.</summary>
    [RelayCommand]
    async Task AjouterPdf(string? depose = null)
    {
        var chemin = depose ?? await Fenetres.ChoisirPdf();
        if (chemin is null) return;
        // The attached piece becomes the selection before reading, which also enables the PDF
        // commands.
        await Analyser((PieceSelectionnee = Donnees.AttacherPdf(Commande, chemin)).Nom);
    }

    [RelayCommand(CanExecute = nameof(PdfChoisi))]
    async Task AnalyserPdf()
    { if (PieceSelectionnee is { } p) await Analyser(p.Nom); }

    [RelayCommand(CanExecute = nameof(PdfChoisi))]
    void OuvrirPdf() { if (PieceSelectionnee?.Nom is { } n) Fenetres.OuvrirPiece(n); }

    [RelayCommand(CanExecute = nameof(PdfChoisi))]
    Task EnregistrerPdf() => PieceSelectionnee?.Nom is { } n ? Fenetres.EnregistrerPdf(n) : Task.CompletedTask;

    /// <summary>Retire le PDF du document apres confirmation, et le note dans la commande.</summary>
    [RelayCommand(CanExecute = nameof(PdfChoisi))]
    async Task RetirerPdf()
    {
        var piece = PieceSelectionnee;   // null = plus rien a retirer
        // Nothing happens without a selected piece or the user's confirmation.
        if (piece is null || !await Fenetres.Confirmer(Langues.F(T.DocVM_RetirerPdf, piece.Designation), T.Commun_Retirer)) return;
        // The name is taken before removal so the notes can still record which file was withdrawn.
        var nom = piece.Nom;
        Donnees.RetirerPdf(Commande, Commande.PiecesJointes, piece);
        Commande.Notes = ImportPdf.Noter(Commande.Notes, nom, []);
    }

    /// <summary>Lit le PDF joint (nom = son fichier) et reporte les champs pertinents ;
    /// la trace va dans les notes de la commande. Un montant deja saisi n'est remplace
    /// qu'avec accord.</summary>
    public async Task Analyser(string nom)
    {
        // Guard against a second read starting while one is still running; EnCours is cleared in
        // the finally block.
        if (EnCours) return;
        // An amount already entered (not zero) is only replaced after the user agrees; refusing
        // stops before anything is read.
        if (Commande.MontantHT != 0 && !await Fenetres.Confirmer(Langues.F(T.CVM_MontantExiste, Impression.Euro(Commande.MontantHT)), T.Commun_Remplacer)) return;

        EnCours = true; EtatLecture = T.DocVM_LecturePdf;
        try
        {
            var donnees = await LecturePdf.Lire(Donnees.FichierPieceJointe(nom));
            // Noted before applying so the code can tell whether the PDF itself supplied the
            // supplier.
            var fournisseurChoisi = Tiers is not null;
            var manques = Donnees.AppliquerPdf(Commande, donnees);
            // The PDF may have filled in the supplier when none was chosen. Reloading the supplier
            // list can disturb the bound selection, so the chosen id is kept across the list swap.
            // Every property that depends on the supplier is then announced.
            if (!fournisseurChoisi && Tiers is not null)
            { var id = Commande.TiersId; TiersListe = Donnees.TiersDuSens(Sens.Fournisseur); Commande.TiersId = id;
                foreach (var p in new[] { nameof(Tiers), nameof(ChoixTiers), nameof(NomTiers), nameof(Titre), nameof(Categorie),
                                          nameof(FacturesLiables) })
                    OnPropertyChanged(p); }
            // The notes record which PDF was read and which fields could not be filled.
            Commande.Notes = ImportPdf.Noter(Commande.Notes, nom, manques);
            Donnees.Signaler();
            EtatLecture = T.DocVM_PdfLocal + (manques.Count == 0 ? T.CVM_Remplie : Langues.F(T.CVM_AVerifier, string.Join(", ", manques))) + T.DocVM_VerifiezEnregistrez;
        }
        catch (Exception e)
        {
            EtatLecture = "";
            // A failed read still leaves a trace in the notes, with the error message, and the
            // status line is emptied.
            Commande.Notes = ImportPdf.Noter(Commande.Notes, nom, ["lecture impossible : " + e.Message]);
            await Fenetres.Informer(Langues.F(T.DocVM_LectureEchouee, e.Message));
        }
        finally { EnCours = false; }
    }

    protected override string HtmlImpression()
    {
        var c = Commande;
        return $"""
            <div class=entete><div>{Impression.Coordonnees(Donnees.Societe, null)}</div>
              <div><h1>{Langues.F(T.CVM_Imprime, Impression.E(c.Numero))}</h1>{Langues.Deux(T.Commun_Date)}{Impression.Date(c.Date)}<br>{Langues.Deux(T.Commun_Etat)}{Impression.E(Langues.Affichage(Etat))}</div></div>
            <h2>{T.Commun_Fournisseur}</h2><p>{(Tiers is { } t ? Impression.Coordonnees(t, null) : "<i>" + T.CVM_AucunFournisseur + "</i>")}</p>
            <h2>{T.Commun_Designation}</h2><p>{Impression.E(c.Designation)}</p>
            <table class=totaux>
              <tr><td>{T.Commun_MontantHT}</td><td>{Impression.Euro(c.MontantHT)}</td></tr><tr><td>{Langues.F(T.CVM_TvaTaux, c.TauxTva.ToString("0.##"))}</td><td>{Impression.Euro(c.TotalTva)}</td></tr>
              <tr><td><b>{T.Commun_TotalTTC}</b></td><td><b>{Impression.Euro(c.TotalTTC)}</b></td></tr>
              <tr><td>{T.CVM_ResteAFacturer}</td><td>{Impression.Euro(ResteAFacturer)} HT</td></tr><tr><td><b>{T.CVM_ResteARegler}</b></td><td><b>{Impression.Euro(ResteARegler)}</b></td></tr>
            </table>
            {(Factures.Count == 0 ? "" : "<h2>" + Langues.F(T.CVM_FacturesFacture, Impression.Euro(Facture)) + "</h2>" + Impression.Tableau([T.Commun_Numero, T.Commun_Date, T.Commun_TotalHT],
                Factures.Select(f => new[] { Impression.E(f.Numero), Impression.Date(f.Date), Impression.Euro(f.TotalHT) })))}
            """;
    }
}
