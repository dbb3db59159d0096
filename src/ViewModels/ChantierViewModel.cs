/*
 * Backs the form for one construction site (a `Chantier`), exposing its fields as bindable
 * properties that write straight to the entity and raise change notifications for every figure
 * derived from them. `Rafraichir` is the central recomputation: it rebuilds per-category expenses,
 * hours, margins, the budget lines of internal sites and the filtered orders, invoices and notes
 * from the shared `Donnees` store. Setters for type, VAT, purchase price and purchase costs call
 * it, so the totals follow every edit. Commands that create linked records refuse while the site
 * is unsaved or closed. `Sauver` writes the site together with its pending hour rows in one
 * `Donnees.Enregistrer` call.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;
using static DalsaLix.Services.BudgetChantier;
using static DalsaLix.Services.Depenses;

namespace DalsaLix.ViewModels;

public partial class ChantierViewModel : ViewModelBase
{
    /// <summary>
    /// Created on first read of `Planning` and `Photos`, then cached, so the read-only flag is
    /// fixed by `PeutEcrire` at that moment.
    /// </summary>
    private PlanningViewModel? _planning;
    private PhotosViewModel? _photos;

    /// <summary>
    /// The hours sub-model receives the entity directly and is kept for the life of this view
    /// model; `Rafraichir`, `Sauver` and `PeutFermer` all delegate to it.
    /// </summary>
    public ChantierViewModel(Chantier chantier) { Heures = new(chantier); Chantier = chantier; }

    public HeuresChantierViewModel Heures { get; }
    /// <summary>
    /// A planning opened by a user without write access is locked; the value is computed once
    /// because of the `??=` cache.
    /// </summary>
    public PlanningViewModel Planning => _planning ??= new PlanningViewModel(Chantier.Id, verrouille: !PeutEcrire);
    public PhotosViewModel Photos => _photos ??= new PhotosViewModel(Chantier, lectureSeule: !PeutEcrire);

    /// <summary>
    /// The checks run in order: an unsaved site first, then a closed one; only an open, saved site
    /// opens a new planning bar starting and ending today.
    /// </summary>
    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private async Task NouvelleBarre()
    {
        if (Donnees.EstNeuve(Chantier)) await Fenetres.Informer(T.Plan_EnregistrerFiche);
        else if (!Chantier.Ouvert) await Fenetres.Informer(Langues.F(T.Inc_PlanningChantierFerme, Chantier));
        else Fenetres.Ouvrir(Donnees.NouveauPlanning(0, Chantier.Id, DateTime.Today, DateTime.Today));
    }

    /// <summary>
    /// Rebuilt by `Rafraichir` only when the global list of responsables no longer matches, so an
    /// unchanged list keeps the same instance.
    /// </summary>
    [ObservableProperty] private List<ChoixResponsable> responsables = [];

    public Chantier Chantier { get; }
    public override object Element => Chantier;

    protected override object NouvelleFiche() => Donnees.NouveauChantier(Chantier.Type);

    public Tiers? Client => Chantier.Client;
    public string NomClient => Chantier.NomClient;

    /// <summary>
    /// `ToString` returns the label so a combo box bound to `Types` shows readable text.
    /// </summary>
    public record ChoixType(TypeChantier Type, string Libelle)
    {
        public override string ToString() => Libelle;
    }

    /// <summary>
    /// Built once, one entry for each value of the enum, in declaration order.
    /// </summary>
    public static List<ChoixType> Types { get; } =
        [.. Enum.GetValues<TypeChantier>().Select(t => new ChoixType(t, t.Libelle()))];

    public ChoixType Type
    {
        // `First` throws if `Chantier.Type` holds a value that is not a declared member of the
        // enum.
        get => Types.First(t => t.Type == Chantier.Type);
        set
        {
            // A null value from the binding and a re-selection of the same type are both ignored,
            // so no needless recomputation runs.
            if (value is null || value.Type == Chantier.Type) return;
            Chantier.Type = value.Type;
            // Every flag that reads `Chantier.Type` is re-raised. The invoice command depends on
            // `EstFraisGeneraux`, and `Rafraichir` takes its budget branch only for internal
            // sites, so both must follow the change.
            foreach (var p in new[] { nameof(Type), nameof(EstClient), nameof(SansTva), nameof(Titre),
                                      nameof(AvecResponsables), nameof(EstInterne), nameof(EstFraisGeneraux) })
            { OnPropertyChanged(p); }
            NouvelleFactureClientCommand.NotifyCanExecuteChanged();
            Rafraichir();
        }
    }
    /// <summary>Le chantier n'est pas encore enregistré : il n'a pas de factures à montrer.</summary>
    public bool EstNouveau => Donnees.EstNeuve(Chantier);
    public bool EstClient => Chantier.EstClient;
    public bool EstInterne => Chantier.Type == TypeChantier.Interne;
    public bool EstFraisGeneraux => Chantier.EstFraisGeneraux;
    public bool AvecResponsables => !Chantier.EstClient;
    /// <summary>
    /// True only for a non-client site whose VAT cannot be recovered; `HtmlImpression` then prints
    /// the TTC table with sale margins.
    /// </summary>
    public bool SansTva => !Chantier.EstClient && !Chantier.TvaRecuperable;
    public bool TvaRecuperable
    {
        get => Chantier.TvaRecuperable;
        set
        {
            if (value == Chantier.TvaRecuperable) return;
            Chantier.TvaRecuperable = value;
            OnPropertyChanged(nameof(TvaRecuperable));
            OnPropertyChanged(nameof(SansTva));
            Rafraichir();
        }
    }

    public decimal? BudgetPrevu
    {
        // Once any budget entry exists for this site, the figure comes from the last total poste
        // and the setter does nothing. It is null when no total poste exists. Otherwise it reads
        // and writes the entity field.
        get => ABudgetParPostes ? Postes.LastOrDefault(p => p.EstTotal)?.Actuel : Chantier.BudgetPrevu;
        set
        {
            if (ABudgetParPostes) return;
            Chantier.BudgetPrevu = value;
            OnPropertyChanged(nameof(BudgetPrevu));
        }
    }
    /// <summary>
    /// Scans every budget entry on each read. Its change notification comes from the `postes`
    /// setter.
    /// </summary>
    public bool ABudgetParPostes => Donnees.Budgets.Any(b => b.ChantierId == Chantier.Id);
    public bool BudgetSaisissable => !ABudgetParPostes;

    public DateTime? DateFinReelle
    {
        get => Chantier.DateFinReelle;
        // `Avancement` is derived from these dates inside the entity, so it is re-raised with each
        // one.
        set { Chantier.DateFinReelle = value; OnPropertyChanged(nameof(DateFinReelle)); OnPropertyChanged(nameof(Avancement)); }
    }

    public DateTime? DateReception
    {
        get => Chantier.DateReception;
        set { Chantier.DateReception = value; OnPropertyChanged(nameof(DateReception)); OnPropertyChanged(nameof(Avancement)); }
    }

    public string Avancement => Chantier.Avancement;

    [ObservableProperty] private List<Affaire> affaires = [];

    /// <summary>Ouvre l'affaire choisie dans l'onglet Affaires (double-clic sur sa ligne).</summary>
    public Action<Affaire>? AffaireAction { get; set; } = a => Fenetres.Ouvrir(a);

    /// <summary>
    /// Reads the list set by the last `Rafraichir`, which re-raises this title right after
    /// replacing `Affaires`.
    /// </summary>
    public string TitreAffaires => Langues.F(T.Chantier_AffairesCompte, Affaires.Count);
    public string Consolide
    {
        get
        {
            // The consolidation is computed first, but an empty string is returned unless at least
            // one listed affaire is won.
            var c = Relations.Consolider(Chantier, Donnees.Affaires, Donnees.Documents, Donnees.Reglements);
            if (!Affaires.Any(a => a.Gagnee)) return "";
            return Langues.F(T.Chantier_Consolide, Impression.Euro(c.Signe), Impression.Euro(c.FactureHT),
                Impression.Euro(c.Encaisse), Impression.Euro(c.ResteAFacturer));
        }
    }

    public List<Document> DevisValides => Chantier.DevisValides;
    public Document? PremierDevis => DevisValides.FirstOrDefault();

    /// <summary>
    /// This price only feeds the sale margins, so they are re-raised here without a full
    /// `Rafraichir`.
    /// </summary>
    public decimal? PrixVentePrevu
    {
        get => Chantier.PrixVentePrevu;
        set
        {
            Chantier.PrixVentePrevu = value;
            OnPropertyChanged(nameof(PrixVentePrevu));
            OnPropertyChanged(nameof(MargePrevueVente));
            OnPropertyChanged(nameof(MargePrevueVenteNegative));
        }
    }
    /// <summary>
    /// Purchase price and purchase costs trigger a full `Rafraichir`, so every total and margin is
    /// recomputed.
    /// </summary>
    public decimal? PrixAchat { get => Chantier.PrixAchat; set { Chantier.PrixAchat = value; OnPropertyChanged(nameof(PrixAchat)); Rafraichir(); } }
    public decimal? FraisAchat { get => Chantier.FraisAchat; set { Chantier.FraisAchat = value; OnPropertyChanged(nameof(FraisAchat)); Rafraichir(); } }

    /// <summary>
    /// Set only by `Rafraichir`. Example: a planned sale price of 10 000 and expenses of 12 000
    /// give `MargePrevueVente` = −2 000, and the negative flag turns true. A null price counts as
    /// 0.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(MargePrevueVente)), NotifyPropertyChangedFor(nameof(MargePrevueVenteNegative)),
     NotifyPropertyChangedFor(nameof(MargeVente)), NotifyPropertyChangedFor(nameof(MargeVenteNegative))] private decimal depenseTTC;
    public decimal MargePrevueVente => (Chantier.PrixVentePrevu ?? 0m) - DepenseTTC;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(MargeVente)), NotifyPropertyChangedFor(nameof(MargeVenteNegative))]
    private decimal venteFacturee;
    /// <summary>
    /// Customer invoicing excluding VAT minus expenses including VAT, the two sums taken from the
    /// same category lines.
    /// </summary>
    public decimal MargeVente => VenteFacturee - DepenseTTC;
    public bool MargeVenteNegative => MargeVente < 0;

    [ObservableProperty] private List<PosteBudget> journal = [];

    /// <summary>
    /// Changing this flag re-evaluates `AjouterInitialCommand` through the generated notification.
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(AjouterInitialCommand))] private bool initialFige;
    /// <summary>
    /// An initial budget needs write access, `Chantier.Version` above zero, and an initial budget
    /// that is not yet frozen.
    /// </summary>
    private bool PeutAjouterInitial => PeutEcrire && Chantier.Version > 0 && !InitialFige;

    private bool PeutBudgeter => PeutEcrire && Chantier.Version > 0;

    [RelayCommand(CanExecute = nameof(PeutAjouterInitial))]
    private Task AjouterInitial() => SaisirBudget(new SaisieBudgetViewModel(Chantier.Id, initial: true, categorieId: null));

    /// <summary>
    /// Passes no category to `CorrigerPoste`, which other code can also call with a specific
    /// category.
    /// </summary>
    [RelayCommand(CanExecute = nameof(PeutBudgeter))]
    private Task CorrigerBudget() => CorrigerPoste(null);

    public Task CorrigerPoste(int? categorieId) => SaisirBudget(new SaisieBudgetViewModel(Chantier.Id, initial: false, categorieId: categorieId));

    /// <summary>
    /// A cancelled dialog stops here. An empty message means the save was refused and already
    /// handled, so only a non-empty reason is shown.
    /// </summary>
    private async Task SaisirBudget(SaisieBudgetViewModel saisie)
    {
        if (!await Fenetres.SaisirBudget(saisie.Choisir())) return;
        var message = EnregistrerSaisie(saisie);
        if (message is { Length: > 0 }) await Fenetres.Informer(message);
    }

    /// Enregistre le poste du journal et rafraîchit. Retourne le motif ou null.
    public string? EnregistrerSaisie(SaisieBudgetViewModel saisie)
    {
        // Le poste initial est unique : on corrige le montant d'une ligne existante
        if (saisie.Initial)
        {
            // At most one initial line is looked up per site and category; a null category matches
            // a null `CategorieId`.
            var existant = Donnees.Budgets.FirstOrDefault(b => b.ChantierId == Chantier.Id && b.Initial && b.CategorieId == saisie.IdCategorie);
            if (existant is not null)
            {
                // A frozen initial budget can no longer be corrected, and a corrected amount must
                // be strictly positive.
                if (BudgetChantier.InitialFige(Chantier.Id, Donnees.Budgets)) return T.Inc_BudgetInitialFige;
                if (saisie.Montant <= 0) return T.Inc_BudgetMontantInitial;
                // The old values are kept so the in-memory line is restored if the store refuses
                // the save.
                var avant = (existant.Montant, existant.Date, existant.Raison);
                existant.Montant = saisie.Montant;
                // A missing date defaults to today, and the reason is stored trimmed.
                existant.Date = saisie.Date ?? DateTime.Today;
                existant.Raison = saisie.Raison.Trim();
                if (!Donnees.EnregistrerOuAnnuler(existant))
                { existant.Montant = avant.Montant; existant.Date = avant.Date; existant.Raison = avant.Raison; return ""; }
            }
            else
            {
                // A new line is checked by `Incomplet` before saving. It is abandoned on either
                // failure so it does not stay in the store.
                var neuf = saisie.Creer();
                var motif = Donnees.Incomplet(neuf);
                if (motif is not null) { Donnees.Abandonner(neuf); return motif; }
                if (!Donnees.EnregistrerOuAnnuler(neuf)) { Donnees.Abandonner(neuf); return ""; }
            }
        }
        else
        {
            // Corrections follow the same create-check-save path as a new initial line, with no
            // positive-amount rule here.
            var neuf = saisie.Creer();
            var motif = Donnees.Incomplet(neuf);
            if (motif is not null) { Donnees.Abandonner(neuf); return motif; }
            if (!Donnees.EnregistrerOuAnnuler(neuf)) { Donnees.Abandonner(neuf); return ""; }
        }
        // Reached only after a successful save: other listeners are signalled, then this view
        // recomputes. The null return means success.
        Donnees.Signaler();
        Rafraichir();
        return null;
    }

    /// <summary>
    /// `BudgetPrevu`, `ABudgetParPostes` and `BudgetSaisissable` depend on the budget lines, so
    /// assigning `Postes` re-raises them.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(BudgetPrevu)), NotifyPropertyChangedFor(nameof(ABudgetParPostes)),
     NotifyPropertyChangedFor(nameof(BudgetSaisissable))] private List<PosteCalcule> postes = [];
    [ObservableProperty] private decimal coutFinalPrevu;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(MargeFinaleNegative))] private decimal? margeFinalePrevue;
    /// <summary>
    /// A null final margin, as when no margin is computed, is not treated as negative.
    /// </summary>
    public bool MargeFinaleNegative => MargeFinalePrevue is < 0m;
    public bool MargePrevueVenteNegative => MargePrevueVente < 0;

    /// <summary>
    /// The type can change only when the last refresh found no invoices and the site has no
    /// affaires.
    /// </summary>
    public bool TypeModifiable => Factures.Count == 0 && Chantier.Affaires.Count == 0;

    [ObservableProperty] private List<LigneCategorie> depenses = [];
    [ObservableProperty] private CalculsHeures.Totaux totalHeures = new(0, 0, 0);
    [ObservableProperty, NotifyPropertyChangedFor(nameof(CoutTotal))] private decimal achatsHT;
    /// <summary>
    /// `TotalHeures` carries no notification for this sum, so `Rafraichir` raises it by hand.
    /// </summary>
    public decimal CoutTotal => AchatsHT + TotalHeures.Cout;

    [ObservableProperty] private List<Commande> commandes = [];
    [ObservableProperty] private List<Document> factures = [];
    [ObservableProperty] private List<Document> facturesFournisseurs = [];
    [ObservableProperty, NotifyPropertyChangedFor(nameof(AFacturesClients))] private List<Document> facturesClients = [];
    /// <summary>
    /// Hidden for client sites. Overhead sites always show it, even with no invoice yet.
    /// </summary>
    public bool AFacturesClients => !EstClient && (EstFraisGeneraux || FacturesClients.Count > 0);
    [ObservableProperty] private List<NoteSuivi> notes = [];

    /// <summary>
    /// Example: a type name, the site text, and the client in parentheses when one is set.
    /// </summary>
    public override string Titre => $"{Chantier.NomType} — {Chantier}{(Client is null ? "" : $" ({Client})")}";

    public override void Rafraichir()
    {
        // The global responsables, sorted by name, are compared with the current choices; the list
        // is rebuilt from `Chantier.ResponsableIds` only when they differ.
        if (!Donnees.Responsables.OrderBy(r => r.Nom).SequenceEqual(Responsables.Select(c => c.Responsable)))
            Responsables = ChoixResponsable.Pour(Chantier.ResponsableIds);
        var lignes = DalsaLix.Services.Depenses.ParCategorie(Chantier, Donnees.Commandes, Donnees.Documents, Donnees.Reglements, Donnees.Categories, Donnees.Heures);
        TotalHeures = CalculsHeures.Total(Donnees.Heures.Where(h => h.ChantierId == Chantier.Id));
        // Le coût des heures rattachées aux catégories est retiré des achats.
        AchatsHT = lignes.Sum(l => l.EngageHT - l.Heures.Sum(h => h.Cout));
        OnPropertyChanged(nameof(CoutTotal));
        // When hours exist but no labour category is defined, a synthetic labour line is added. It
        // comes after `AchatsHT` is computed, so purchases exclude it.
        if (TotalHeures.Heures > 0 && Donnees.CategorieMainOeuvre is null)
            lignes.Add(new LigneCategorie(T.Chantier_MainOeuvre, TotalHeures.Cout, TotalHeures.Cout, TotalHeures.Facturable, TotalHeures.Facturable, 0, 0)
            { DepenseTTC = TotalHeures.Cout, Heures = [.. Donnees.Heures.Where(h => h.ChantierId == Chantier.Id).OrderBy(h => h.Date).ThenBy(h => h.NomSalarie)] });
        // Computed after the synthetic line, so labour cost counts in expenses.
        VenteFacturee = lignes.Sum(l => l.FactureClientHT); DepenseTTC = lignes.Sum(l => l.DepenseTTC);
        // The total row sums every column of the category lines and is appended last in
        // `Depenses`.
        var total = new LigneCategorie(T.RMV_Total, lignes.Sum(l => l.EngageHT), lignes.Sum(l => l.EngageTTC),
                            lignes.Sum(l => l.HT), lignes.Sum(l => l.TTC), lignes.Sum(l => l.Regle), lignes.Sum(l => l.Reste))
        { EstTotal = true, BudgetHT = lignes.Sum(l => l.BudgetHT), FactureClientHT = lignes.Sum(l => l.FactureClientHT),
          DepenseHT = lignes.Sum(l => l.DepenseHT), DepenseTTC = DepenseTTC };

        // Budget lines, final cost and final margin are computed only for internal sites.
        if (Chantier.EstInterne)
        {
            Postes = BudgetChantier.Postes(Chantier, Donnees.Budgets, lignes, Donnees.Categories);
            // With no budget entry the lookup stays empty and the lines pass through unchanged.
            var parNom = Donnees.Budgets.Any(b => b.ChantierId == Chantier.Id)
                ? Postes.Where(p => !p.EstTotal).ToDictionary(p => p.Categorie) : new Dictionary<string, PosteCalcule>();
            // `with` copies each matched line, adding its budget and remaining amount.
            List<LigneCategorie> avecBudget = [.. lignes.Select(l => parNom.TryGetValue(l.Categorie, out var p)
                ? l with { BudgetTTC = p.Actuel, ResteADepenser = p.ResteADepenser } : l)];
            // A budgeted category with no expenses gets a zero line, so its budget still shows.
            avecBudget.AddRange(Postes.Where(p => !p.EstTotal && parNom.ContainsKey(p.Categorie)
                && !lignes.Any(l => l.Categorie == p.Categorie))
                .Select(p => new LigneCategorie(p.Categorie, 0, 0, 0, 0, 0, 0)
                    { BudgetTTC = p.Actuel, ResteADepenser = p.ResteADepenser }));
            lignes = avecBudget;
            if (parNom.Count > 0)
            {
                // The last poste is read as the total, and only when budgeted categories exist.
                total = total with { BudgetTTC = Postes[^1].Actuel, ResteADepenser = Postes[^1].ResteADepenser };
            }
            CoutFinalPrevu = BudgetChantier.CoutFinal(Postes);
            MargeFinalePrevue = BudgetChantier.MargeFinale(Chantier, Postes);
            Journal = [.. Donnees.Budgets.Where(b => b.ChantierId == Chantier.Id)
                .OrderByDescending(b => b.Date).ThenByDescending(b => b.Id)];
            InitialFige = BudgetChantier.InitialFige(Chantier.Id, Donnees.Budgets);
            // Both budget commands depend on `Chantier.Version` and the frozen state, so their
            // enabled state is re-checked after each refresh.
            CorrigerBudgetCommand.NotifyCanExecuteChanged();
            AjouterInitialCommand.NotifyCanExecuteChanged();
        }
        Depenses = [.. lignes, total];

        // Orders newest number first. Invoices newest date first, then split by direction into
        // supplier and customer lists.
        Commandes = Donnees.Commandes.Where(c => c.ChantierId == Chantier.Id).OrderByDescending(c => c.Numero).ToList();
        Factures = Donnees.Documents.Where(d => d.ChantierId == Chantier.Id && d.Type == TypeDocument.Facture).OrderByDescending(d => d.Date).ToList();
        FacturesFournisseurs = Factures.Where(d => d.Sens == Sens.Fournisseur).ToList();
        FacturesClients = Factures.Where(d => d.Sens == Sens.Client).ToList();
        Notes = Donnees.NotesDuChantier(Chantier.Id);
        Affaires = Chantier.Affaires;
        OnPropertyChanged(nameof(TitreAffaires));
        OnPropertyChanged(nameof(Consolide));
        OnPropertyChanged(nameof(Avancement));
        // The hours sub-model refreshes its own rows before the base class finishes.
        Heures.Rafraichir();
        OnPropertyChanged(nameof(TypeModifiable));
        OnPropertyChanged(nameof(EstNouveau));
        OnPropertyChanged(nameof(Client));
        OnPropertyChanged(nameof(NomClient));
        OnPropertyChanged(nameof(DevisValides));
        OnPropertyChanged(nameof(PremierDevis));
        base.Rafraichir();
    }

    /// <summary>
    /// Empty hour rows are dropped first, so blank lines do not count as changes when closing.
    /// </summary>
    public override async Task<bool> PeutFermer()
    {
        Heures.AbandonnerVides();
        return await base.PeutFermer();
    }

    /// <summary>
    /// Pending hour rows count as unsaved changes alongside the site itself.
    /// </summary>
    protected override bool AutresModifications => Heures.AEnregistrer.Count > 0;

    protected override void AbandonnerAutres() => Heures.Abandonner();

    /// <summary>
    /// Blank hour rows are dropped, the rest validated, then the site and its hours saved together.
    /// Rows are marked saved only after success. The problem message is shown without awaiting it.
    /// </summary>
    protected override bool Sauver()
    {
        Heures.AbandonnerVides();
        string? motif = Heures.Probleme();
        if (motif is not null) { Fenetres.Informer(motif); return false; }
        var aEnregistrer = Heures.AEnregistrer;
        if (!Donnees.Enregistrer([Chantier, .. aEnregistrer])) return false;
        Heures.Enregistrees(aEnregistrer);
        return true;
    }

    /// <summary>
    /// Has no `CanExecute`, unlike the other creation commands, but applies the same unsaved and
    /// closed checks.
    /// </summary>
    [RelayCommand]
    private async Task NouvelleCommande()
    {
        if (Donnees.EstNeuve(Chantier)) await Fenetres.Informer(T.ChVM_Enregistrez);
        else if (!Chantier.Ouvert) await Fenetres.Informer(Langues.F(T.ChVM_Ferme, Chantier));
        else { Commande c = Donnees.NouvelleCommande(0); c.ChantierId = Chantier.Id; Fenetres.Ouvrir(c); }
    }

    /// <summary>
    /// Enabled only for overhead sites with write access.
    /// </summary>
    private bool PeutFacturerHorsActivite => Chantier.EstFraisGeneraux && PeutEcrire;

    /// N'accessible que pour les frais généraux.
    [RelayCommand(CanExecute = nameof(PeutFacturerHorsActivite))]
    private async Task NouvelleFactureClient()
    {
        if (Donnees.EstNeuve(Chantier)) await Fenetres.Informer(T.ChVM_Enregistrez);
        else if (!Chantier.Ouvert) await Fenetres.Informer(Langues.F(T.ChVM_Ferme, Chantier));
        else { var d = Donnees.NouveauDocument(TypeDocument.Facture, Sens.Client); d.ChantierId = Chantier.Id; Fenetres.Ouvrir(d); }
    }

    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private async Task NouvelleNote()
    {
        if (Donnees.EstNeuve(Chantier)) await Fenetres.Informer(T.ChVM_Enregistrez);
        else if (!Chantier.Ouvert) await Fenetres.Informer(Langues.F(T.Inc_NoteChantierFerme, Chantier));
        else Fenetres.Ouvrir(Donnees.NouvelleNote(chantierId: Chantier.Id));
    }

    /// <summary>
    /// All entity text goes through `Impression.E`. `SansTva` selects the TTC table with sale
    /// margins, otherwise the HT table with cost and labour. Each notes section appears only when
    /// it has content.
    /// </summary>
    protected override string HtmlImpression()
    {
        var c = Chantier;
        return $"<h1>{Impression.E(c.ToString())}</h1><p class=discret>{Langues.F(T.Imp_ChantierEntete, Impression.E(c.NomType), Impression.E(NomClient), Impression.Date(DateTime.Today))}</p>\n" +
               $"<p>{Impression.E(c.Adresse)}<br>{Impression.E(c.CodePostal)} {Impression.E(c.Ville)}<br>{Impression.E(c.Dates)}</p>\n" +
               $"<h2>{T.Chantier_DepensesParCategorie}</h2>" +
               (SansTva
                ? Impression.Tableau([T.Commun_Categorie, T.Commun_EngageTTC, T.Chantier_Regle, T.Chantier_ResteAPayer],
                    Depenses.Select(l => new[] { Impression.E(Langues.Affichage(l.Categorie)), Impression.Euro(l.EngageTTC), Impression.Euro(l.Regle), Impression.Euro(l.Reste) }))
                  + $"<p>{Langues.Deux(T.Chantier_DepenseTTC)}{Impression.Euro(DepenseTTC)}<br>" +
                    $"{Langues.Deux(T.Chantier_PrixVentePrevu)}{Impression.Euro(Chantier.PrixVentePrevu ?? 0)}<br>" +
                    $"<b>{Langues.Deux(T.Chantier_MargePrevueVente)}{Impression.Euro(MargePrevueVente)}</b><br>{Langues.Deux(T.Chantier_VenteFacturee)}{Impression.Euro(VenteFacturee)}<br>" +
                    $"<b>{Langues.Deux(T.Chantier_MargeVente)}{Impression.Euro(MargeVente)}</b></p>"
                : Impression.Tableau([T.Commun_Categorie, T.Commun_EngageHT, T.Commun_EngageTTC, T.Chantier_Regle, T.Chantier_ResteAPayer],
                    Depenses.Select(l => new[] { Impression.E(Langues.Affichage(l.Categorie)), Impression.Euro(l.EngageHT), Impression.Euro(l.EngageTTC), Impression.Euro(l.Regle), Impression.Euro(l.Reste) }))
                  + $"<p>{Langues.Deux(T.Chantier_AchatsHT)}{Impression.Euro(AchatsHT)}<br>{Langues.Deux(T.Chantier_MainOeuvre)}{Impression.Euro(TotalHeures.Cout)}<br>" +
                    $"<b>{Langues.Deux(T.Chantier_CoutTotal)}{Impression.Euro(CoutTotal)}</b><br>{Langues.Deux(T.Chantier_MainOeuvreFacturable)}{Impression.Euro(TotalHeures.Facturable)}</p>")
               + $"\n{(string.IsNullOrWhiteSpace(c.Notes) ? "" : $"<h2>{T.Commun_Notes}</h2><p>{Impression.E(c.Notes)}</p>")}" +
               $"\n{(Notes.Count == 0 ? "" :
                   "<h2>" + T.Imp_ActionsSuivi + "</h2>" + Impression.Tableau([T.Commun_Date, T.Tab_Note, T.Suivi_ProchaineAction, T.Rdv_Titre, T.Suivi_Cloturee],
                       Notes.Select(n => new[] { Impression.Date(n.Date), Impression.E(n.Texte), Impression.Date(n.DateAction),
                                                 Impression.E(n.RdvTexte), n.Cloturee ? T.Commun_Oui : "" })))}";
    }
}
