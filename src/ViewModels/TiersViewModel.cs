using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>Fiche d'un tiers (client ou fournisseur) avec ses documents.</summary>
public partial class TiersViewModel : ViewModelBase, IAvecDemandesPrix
{
    public TiersViewModel(Tiers tiers)
    {
        Tiers = tiers;
        Devis = new List<Document>();
        Commandes = new List<Commande>();
        Factures = new List<Document>();
        Chantiers = new List<Chantier>();
        Affaires = new List<Affaire>();
        Notes = new List<NoteSuivi>();
        Documents = new List<Document>();
        LibellesAppris = new List<string>();
        Categories = Donnees.Categories.OrderBy(c => c.Nom).ToList();
        Reclamations = new List<MouvementBancaire>();
        CommandesAVoir = new List<CommandeAVoir>();
        Reglements = new List<Reglement>();
        DemandesPrix = new List<DemandePrix>();
        DepensesParAnnee = new List<Donnees.TotalAnnee>();
        RechercheDocuments = "";
    }

    public Tiers Tiers { get; }

    public string PaysAffiche
    {
        get => ListePays.Nom(Tiers.Pays, Langues.Courante);
        set
        {
            // Nothing happens when the code is unchanged, so choosing the same country does not
            // send change notices or reset the language of a new record.
            if (ListePays.Code(value) == Tiers.Pays) return;
            Tiers.Pays = ListePays.Code(value);
            // Seulement à la création : un changement de pays ne fait plus basculer
            // la langue des documents d'un fichier déjà enregistré.
            if (Tiers.Version == 0)
            {
                Tiers.Langue = ListePays.LangueDe(Tiers.Pays);
                OnPropertyChanged(nameof(LangueTiers));
            }
            OnPropertyChanged(nameof(PaysAffiche));
        }
    }
    public string LangueTiers { get => Tiers.Langue; set { Tiers.Langue = value; OnPropertyChanged(); } }
    public static List<string> NomsPays => ListePays.Noms(Langues.Courante);

    private PhotosViewModel? _photos;
    /// <summary>
    /// Built on first use; the read-only flag is taken at that moment and is not updated if
    /// PeutEcrire changes later.
    /// </summary>
    public PhotosViewModel Photos => _photos ??= new PhotosViewModel(Tiers, !PeutEcrire);
    public bool AvecPhotos => true;

    public override object? Element => Tiers;
    protected override object NouvelleFiche() => Donnees.NouveauTiers(Tiers.Fournisseur);
    private Sens SensDocuments => Tiers.Fournisseur ? Sens.Fournisseur : Sens.Client;

    [ObservableProperty] private List<Document> _devis;
    [ObservableProperty] private List<Commande> _commandes;
    [ObservableProperty] private List<Document> _factures;

    /// <summary>Les chantiers suivis pour ce contact : les chantiers de ses affaires.</summary>
    [ObservableProperty] private List<Chantier> _chantiers;

    public string LibelleFiche => Tiers.Fournisseur ? T.Sens_TitreFournisseur : T.Contact_Singulier;

    public bool EstFournisseur
    {
        get => Tiers.Fournisseur;
        set
        {
            if (value == Tiers.Fournisseur) return;
            Tiers.Fournisseur = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(LibelleFiche));
            OnPropertyChanged(nameof(FacturesOuvertes));
            // The change is also checked against the saved record so the modified state stays in
            // step.
            VerifierModifie();
        }
    }

    /// <summary>Les factures se saisissent depuis « Clients » (travaux) ou « Fournisseurs » (achats).</summary>
    public bool FacturesOuvertes => Modules.Ouvert(EstFournisseur ? Module.Fournisseurs : Module.Clients);

    public bool EstApporteur
    {
        get => Tiers.Apporteur;
        set { if (value == Tiers.Apporteur) return; Tiers.Apporteur = value; OnPropertyChanged(); VerifierModifie(); }
    }

    public bool EstParticulier
    {
        get => Tiers.Particulier;
        set { if (value == Tiers.Particulier) return; Tiers.Particulier = value; OnPropertyChanged(); VerifierModifie(); }
    }

    /// <summary>Les autres tiers de même nom ou de même numéro fiscal, fiches jumelles à fusionner ;
    /// vide quand il n'y en a pas.</summary>
    public string AideDoublon
    {
        get
        {
            static string Cle(string s) => s.Trim().ToUpperInvariant();
            var fiscal = Cle(Tiers.NumeroFiscal);
            // Sans aucun nom, le libellé est le numéro de la fiche, propre à chacune.
            var nom = Tiers.Societe.Trim() == "" && Tiers.Nom.Trim() == "" ? "" : Cle(Tiers.ToString());
            var doublons = Donnees.TousLesTiers.Where(t => !ReferenceEquals(t, Tiers)
                && (fiscal != "" && Cle(t.NumeroFiscal) == fiscal || nom != "" && Cle(t.ToString()) == nom)).ToList();
            return doublons.Count == 0 ? "" : Langues.F(T.Tiers_AideDoublon, string.Join(", ", doublons));
        }
    }

    /// <summary>Actif / prospect / inactif (champ calculé de la base).</summary>
    public string Statut => Tiers.Statut;

    [ObservableProperty] private List<Affaire> _affaires;
    [ObservableProperty] private List<NoteSuivi> _notes;
    [ObservableProperty] private List<Document> _documents;

    /// <summary>Le contact sélectionné dans la grille ; « Nouvel interlocuteur » y place celui qu'il ajoute.</summary>
    [ObservableProperty] private Interlocuteur? _interlocuteurChoisi;

    public string TitreAffaires => Langues.F(T.Contact_AffairesCompte, Affaires.Count);
    public string TitreNotes => Langues.F(T.Contact_SuiviCompte, Notes.Count);
    public string TitreDocuments => Langues.F(T.Contact_DocumentsCompte, Documents.Count);
    public string TitreInterlocuteurs => Langues.F(T.Contact_InterlocuteursCompte, Tiers.Interlocuteurs.Count);

    [RelayCommand]
    private void AjouterInterlocuteur()
    {
        // The contact is selected right away so the grid shows the new row ready to be filled in.
        var i = new Interlocuteur { Id = Stockage.NouvelId("interlocuteur") };
        Tiers.Interlocuteurs.Add(i);
        InterlocuteurChoisi = i;
        OnPropertyChanged(nameof(TitreInterlocuteurs));
        VerifierModifie();
    }

    [RelayCommand]
    private void SupprimerInterlocuteur(Interlocuteur? i)
    {
        if (i is null) return;
        Tiers.Interlocuteurs.Remove(i);
        OnPropertyChanged(nameof(TitreInterlocuteurs));
        VerifierModifie();
    }

    /// <summary>Les libellés de banque appris pour ce contact, affichés avec un bouton pour les
    /// effacer — sans quoi on ne peut pas rectifier un libellé appris par erreur.</summary>
    [ObservableProperty] private List<string> _libellesAppris;

    [RelayCommand]
    private void EffacerLibelleAppris(string? libelle)
    {
        // The label is added to the forgotten list, stored as newline-separated text; empty
        // entries are dropped and Distinct keeps a label from being stored twice when it is
        // cleared again.
        Tiers.LibellesBanqueOublies = string.Join("\n", Tiers.LibellesBanqueOublies
            .Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Append(libelle).Distinct());
        // Only the list on screen is updated here; the next refresh computes it again from bank
        // movements.
        LibellesAppris = LibellesAppris.Where(l => l != libelle).ToList();
        VerifierModifie();
    }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(CategoriesChoix))]
    private List<Categorie> _categories;

    /// <summary>Les catégories proposées au contact, avec « Aucune » en tête pour pouvoir l'enlever.</summary>
    public List<Categorie> CategoriesChoix =>
        new[] { new Categorie { Nom = T.Doc_ChoixAucune } }.Concat(Categories).ToList();

    public Categorie? Categorie
    {
        get => Donnees.Categorie(Tiers.CategorieId);
        // The "None" entry built in CategoriesChoix has no positive Id, so choosing it or null
        // clears the category.
        set { Tiers.CategorieId = value?.Id is > 0 ? value.Id : null; OnPropertyChanged(); }
    }

    [RelayCommand]
    private void NouvelleCategorie()
    {
        Fenetres.Creer(Donnees.NouvelleCategorie(), c => { RechargerCategories(); Categorie = c; });
    }

    private void RechargerCategories()
    {
        var c = Donnees.Categories.OrderBy(c => c.Nom).ToList();
        // The list is left alone when it has not changed, so the ComboBox does not reset the
        // selection on every refresh.
        if (c.SequenceEqual(Categories)) return;
        // Changing the list makes the ComboBox clear its value, which writes null back into
        // Tiers.CategorieId, so the id is saved first and restored once Categories is replaced.
        var choisie = Tiers.CategorieId;     // le ComboBox vide sa valeur au changement de liste
        Categories = c;
        Tiers.CategorieId = choisie;
        OnPropertyChanged(nameof(Categorie));
    }

    /// <summary>Les remboursements encaissés sur ce compte sans être rattachés à une facture de
    /// vente (un avoir de fournisseur) : à régler depuis la fiche de la facture contestée.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(TitreReclamations))]
    private List<MouvementBancaire> _reclamations;

    /// <summary>Les commandes pour lesquelles ce fournisseur nous a facturé moins que prévu.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(TitreReclamations))]
    private List<CommandeAVoir> _commandesAVoir;

    public string TitreReclamations => Langues.F(T.Tit_TitreReclamations, Reclamations.Count + CommandesAVoir.Count);

    /// <summary>Les paiements du contact : son crédit. Montant positif = encaissé.</summary>
    [ObservableProperty] private List<Reglement> _reglements;

    /// <summary>Les demandes de prix que ce fournisseur a répondu ou doit répondre.</summary>
    [ObservableProperty] private List<DemandePrix> _demandesPrix;

    /// <summary>Ce qu'on lui doit encore : factures à payer + commandes payées d'avance.</summary>
    [ObservableProperty] private decimal _totalDu;

    /// <summary>La dépense par année, pour un fournisseur.</summary>
    [ObservableProperty] private List<Donnees.TotalAnnee> _depensesParAnnee;

    public override string Titre => $"{LibelleFiche} — {Tiers}";
    public string TitreDevis => Langues.F(T.Grille_DevisDe, Tiers);
    public string TitreCommandes => Langues.F(T.Grille_CommandesDe, Tiers);
    public string TitreFactures => Langues.F(T.Grille_FacturesDe, Tiers);
    public string TitreReglements => Langues.F(T.Grille_ReglementsDe, Tiers);
    public string TitreChantiers => Langues.F(T.Grille_ChantiersDe, Tiers);
    public override System.Func<object, bool> Portee => DuTiers(Tiers.Id);

    /// <summary>Ce qu'on tape dans la case « Rechercher » ; les grilles en sont issues.</summary>
    public string RechercheDocuments { get; set; }

    /// <summary>Les recherches d'un document, d'une commande et d'un règlement dans les grilles.</summary>
    public static bool Correspond(string recherche, Document d) =>
        ListesViewModel.Correspond(recherche, d.Numero, d.NomTiers, d.Objet, d.Statut,
            Langues.Affichage(d.Statut), d.EtatPaiement, Langues.Affichage(d.EtatPaiement), ListesViewModel.NomsPdf(d));

    public static bool Correspond(string recherche, Commande c) =>
        ListesViewModel.Correspond(recherche, c.Numero, c.NomTiers, c.Designation, c.NumerosFactures,
            c.Etat, Langues.Affichage(c.Etat));

    public static bool Correspond(string recherche, Reglement r) =>
        ListesViewModel.Correspond(recherche, r.NomTiers, r.NumeroFacture, r.Mode, Langues.Affichage(r.Mode), r.Reference);

    public override void Rafraichir()
    {
        var documents = Donnees.DocumentsDuContact(Tiers.Id);
        // Factures is filtered by the search, but TotalDu and the yearly spending below use this
        // unfiltered list, so the totals do not depend on what was typed.
        var factures = documents.Where(d => d.Type == TypeDocument.Facture).ToList();
        var commandes = Donnees.Commandes.Where(c => c.TiersId == Tiers.Id)
            .OrderByDescending(c => c.Numero).ToList();

        // The search text is read once so every grid in this refresh is filtered with the same
        // value.
        var rech = RechercheDocuments;
        Devis = documents.Where(d => d.Type == TypeDocument.Devis && Correspond(rech, d)).ToList();
        Factures = factures.Where(d => Correspond(rech, d)).ToList();
        Commandes = commandes.Where(c => Correspond(rech, c)).ToList();
        DemandesPrix = Donnees.DemandesDuFournisseur(Tiers.Id);
        Affaires = Tiers.Affaires;     // déjà calculé par LesTiers : ne pas re-parcourir 3 producteurs
        // Documents and the count in its title are not filtered by the search.
        Documents = documents;
        Notes = Donnees.NotesDuContact(Tiers.Id);
        OnPropertyChanged(nameof(TitreAffaires));
        OnPropertyChanged(nameof(TitreNotes));
        OnPropertyChanged(nameof(TitreDocuments));
        OnPropertyChanged(nameof(TitreInterlocuteurs));
        // The grid titles name the tiers: a new record gets its name once saved.
        foreach (var titre in new[] { nameof(TitreDevis), nameof(TitreCommandes), nameof(TitreFactures), nameof(TitreReglements), nameof(TitreChantiers) })
            OnPropertyChanged(titre);

        // Les chantiers distincts des affaires du contact, sans chantier, dédoublonnés.
        Chantiers = Affaires.Select(a => Donnees.Chantier(a.ChantierId))
            .OfType<Chantier>().Distinct().OrderBy(c => c.Nom).ToList();

        Reglements = Donnees.Reglements.Where(x => x.TiersId == Tiers.Id && Correspond(rech, x))
            .OrderByDescending(x => x.Date).ToList();
        // A complaint is a movement on this account classed as "Facture à réclamer" with nothing
        // allocated to it yet.
        Reclamations = Donnees.Mouvements.Where(m =>
            m.TiersId == Tiers.Id && m.Classement == MouvementBancaire.AReclamer && m.Affecte == 0)
            .OrderBy(m => m.Date).ToList();

        CommandesAVoir = Donnees.ControleCommandes(Donnees.Commandes, Donnees.Documents)
            .Where(x => x.Commande.TiersId == Tiers.Id).ToList();
        // Unpaid invoice balances plus the positive part of each order's remaining balance; an
        // order with a negative ResteAPayer counts as zero rather than lowering the total.
        // Example: invoices with Reste 300 and 200, orders with ResteAPayer 150 and -40, gives 500
        // + 150 + 0 = 650.
        TotalDu = factures.Sum(f => f.Reste) + commandes.Sum(c => System.Math.Max(0, c.ResteAPayer));
        var lignes = Donnees.ParAnnee(commandes, c => c.Date, c => c.TotalTTC, c => c.MontantHT);
        // Invoices and orders are merged by year: invoice rows carry count, TTC and HT, order rows
        // carry only the committed HT and TTC, so each year sums both kinds into one row. Year 0
        // sorts last and the other years run newest first.
        DepensesParAnnee = Donnees.ParAnnee(factures, f => f.Date, f => f.TotalTTC, f => f.TotalHT)
            .Concat(lignes.Select(e => new Donnees.TotalAnnee(e.Annee, 0, 0, 0, e.TotalHT, e.Total)))
            .GroupBy(a => a.Annee).OrderBy(g => g.Key == 0).ThenByDescending(g => g.Key)
            .Select(g => new Donnees.TotalAnnee(g.Key, g.Sum(a => a.Nombre), g.Sum(a => a.Total), g.Sum(a => a.TotalHT),
                g.Sum(a => a.EngageHT), g.Sum(a => a.EngageTTC)))
            .ToList();

        RechargerCategories();
        // A contact with no learned labels gets an empty list, never null.
        LibellesAppris = RapprochementBancaire.LibellesAppris(Donnees.Mouvements, Donnees.Reglements)
            .GetValueOrDefault(Tiers.Id) ?? new();
        OnPropertyChanged(nameof(Statut));
        OnPropertyChanged(nameof(AideDoublon));
        base.Rafraichir();
    }

    /// <summary>
    /// Enregistre la fiche avant de créer un objet qui s'y rattache : une affaire ou une note créée
    /// en fiche nouvelle portait un <c>TiersId = 0</c> qui ne pointait vers rien. Refuse si la
    /// protection est active : enregistrer n'est plus « avant d'agir » mais agir.
    /// </summary>
    private async Task<bool> EnregistreeAvant()
    {
        // When writing is blocked, creating a linked item would mean saving the record, so the
        // action is refused instead.
        if (!PeutEcrire) { await Fenetres.Informer(T.DocVM_LectureSeule); return false; }
        VerifierModifie();
        // A record never saved (Version 0) is saved even when unchanged, so the new item gets a
        // real TiersId rather than 0.
        if (Modifie || Tiers.Version == 0) await EnregistrerCommand.ExecuteAsync(null);
        VerifierModifie();
        // Success requires a clean, saved record; a save that failed or left changes leaves
        // Modifie or Version 0 and stops the caller.
        return !Modifie && Tiers.Version > 0;
    }

    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private async Task NouvelleAffaire()
    {
        if (!await EnregistreeAvant()) return;
        Fenetres.Ouvrir(Donnees.NouvelleAffaire(Tiers.Id), Portee);
    }

    /// <summary>Une note rattachée d'emblée à ce tiers.</summary>
    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private async Task NouvelleNote()
    {
        if (!await EnregistreeAvant()) return;
        Fenetres.Ouvrir(Donnees.NouvelleNote(null, Tiers.Id, null), Portee);
    }

    [RelayCommand]
    private async Task NouvelleCommande()
    {
        if (Tiers.Version == 0 && !await EnregistreeAvant()) return;
        Fenetres.Ouvrir(Donnees.NouvelleCommande(Tiers.Id), Portee);
    }

    /// <summary>Une facture fournisseur, rattachée d'emblée à ce fournisseur.</summary>
    [RelayCommand] private async Task NouvelleFacture()
    {
        // The command does nothing for a customer record; customer invoices are not created from
        // this screen.
        if (!EstFournisseur || Tiers.Version == 0 && !await EnregistreeAvant()) return;
        Fenetres.Ouvrir(Donnees.NouveauDocument(TypeDocument.Facture, Sens.Fournisseur, Tiers.Id), Portee);
    }

    /// <summary>Un règlement rattaché d'emblée à ce tiers, dans le sens de ses documents.</summary>
    [RelayCommand]
    private async Task NouveauReglement()
    {
        if (Tiers.Version == 0 && !await EnregistreeAvant()) return;
        Fenetres.Ouvrir(Donnees.NouveauReglement(SensDocuments, Tiers.Id), Portee);
    }

    /// <summary>Comme pour la fiche d'un document : identité, coordonnées, les grilles du contact,
    /// puis les notes.</summary>
    protected override string HtmlImpression()
    {
        var t = Tiers;
        return $"<h1>{Impression.E(t.ToString())}</h1><p class=discret>{Langues.F(T.Imp_FicheTiers, LibelleFiche.ToLower(), t.Id, Impression.Date(System.DateTime.Today))}</p>\n" +
               $"<h2>{T.Soc_Identite}</h2><p>{Langues.Deux(T.Commun_Societe)}{Impression.E(t.Societe)}<br>{Langues.Deux(T.Imp_Contact)}{Impression.E(t.Nom)}<br>{Langues.Deux(T.Imp_NumFiscal)}{Impression.E(t.NumeroFiscal)}</p>\n" +
               $"<h2>{T.Commun_Coordonnees}</h2><p>{Impression.E(t.Adresse)}<br>{Impression.E(t.CodePostal)} {Impression.E(t.Ville)}<br>{Impression.E(ListePays.Nom(t.Pays, Langues.Courante))}<br>{Langues.Deux(T.Imp_Tel)}{Impression.E(t.Telephone)}<br>{Langues.Deux(T.Commun_Email)}{Impression.E(t.Email)}</p>\n" +
               $"<h2>{T.Commun_Devis}</h2>{Impression.Tableau(new[] { T.Commun_Numero, T.Commun_Date, T.Commun_Objet, T.Commun_Statut, T.Commun_TotalTTC }, Devis.Select(d => new[] { Impression.E(d.Numero), Impression.Date(d.Date), Impression.E(d.Objet), Impression.E(Langues.Affichage(d.Statut)), Impression.Euro(d.TotalTTC) }))}\n" +
               $"{(EstFournisseur ? $"<h2>{T.Imp_Commandes}</h2>" + Impression.Tableau(new[] { T.Commun_Numero, T.Commun_Date, T.Commun_Designation, T.Commun_MontantHT, T.Chantier_Regle, T.Commun_Factures, T.Commun_Etat }, Commandes.Select(x => new[] { Impression.E(x.Numero), Impression.Date(x.Date), Impression.E(x.Designation), Impression.Euro(x.MontantHT), Impression.Euro(x.DejaPaye), Impression.E(x.NumerosFactures), Impression.E(Langues.Affichage(x.Etat)) })) : "")}\n" +
               $"<h2>{T.Commun_Factures}</h2>{Impression.Tableau(new[] { T.Commun_Numero, T.Commun_Date, T.Commun_Objet, T.Commun_Paiement, T.Commun_TotalTTC, T.Commun_ResteDu }, Factures.Select(d => new[] { Impression.E(d.Numero), Impression.Date(d.Date), Impression.E(d.Objet), Impression.E(d.EtatPaiement), Impression.Euro(d.TotalTTC), Impression.Euro(d.Reste) }))}\n" +
               $"<p><b>{Langues.Deux(T.Imp_TotalDu)}{Impression.Euro(TotalDu)}</b></p>\n" +
               $"{(EstFournisseur ? $"<h2>{T.Commun_DepensesParAnnee}</h2>" + Impression.Tableau(new[] { T.Commun_Annee, T.Commun_EngageHT, T.Commun_EngageTTC, T.Commun_Factures, T.Commun_FactureHT, T.Commun_FactureTTC }, DepensesParAnnee.Select(a => new[] { a.Libelle, Impression.Euro(a.EngageHT), Impression.Euro(a.EngageTTC), a.Nombre.ToString(), Impression.Euro(a.TotalHT), Impression.Euro(a.Total) })) : "")}\n" +
               $"<h2>{T.Imp_Reglements}</h2>{Impression.Tableau(new[] { T.Commun_Date, T.Type_Facture, T.Commun_Mode, T.Commun_Reference, T.Commun_Montant }, Reglements.Select(r => new[] { Impression.Date(r.Date), Impression.E(r.NumeroFacture), Impression.E(Langues.Affichage(r.Mode)), Impression.E(r.Reference), Impression.Euro(r.Montant) }))}\n" +
               $"{(Reclamations.Count == 0 ? "" : $"<h2>{T.Imp_ReclamationsTitre}</h2>" + Impression.Tableau(new[] { T.Tiers_DatePaiement, T.Commun_Montant, T.Tiers_LibelleBancaire }, Reclamations.Select(m => new[] { Impression.Date(m.Date), Impression.Euro(-m.Montant), Impression.E(m.Libelle) })))}\n" +
               $"{(CommandesAVoir.Count == 0 ? "" : $"<h2>{T.Imp_CommandesNonValidees}</h2>" + Impression.Tableau(new[] { T.Commun_Commande, T.Commun_Date, T.Commun_Designation, T.Tiers_CommandeHT, T.Commun_FactureHT, T.Tiers_Ecart, T.Commun_Etat }, CommandesAVoir.Select(x => new[] { Impression.E(x.Commande.Numero), Impression.Date(x.Commande.Date), Impression.E(x.Commande.Designation), Impression.Euro(x.Commande.MontantHT), Impression.Euro(x.Facture), Impression.Euro(x.Ecart), Impression.E(Langues.Affichage(x.Etat)) })))}\n" +
               $"<h2>{T.Commun_Notes}</h2><p>{Impression.E(t.Notes)}</p>";
    }

}
