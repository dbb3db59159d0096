/*
 * View model for editing one Affaire. Most of its properties are computed from the wrapped model
 * or from Donnees lookups rather than stored, so setters write ids onto Affaire and raise change
 * notifications by hand. A handler on Affaire.PropertyChanged re-evaluates the stage-dependent
 * commands and flags whenever Etape changes. Every action command first passes through
 * EnregistreeAvant, which writes pending edits or a never-saved record. Sign, lose, reopen and
 * close then call Photographier and Rafraichir so the snapshot and the reloaded devis, factures
 * and notes match what was stored.
 */
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels;

public partial class AffaireViewModel : ViewModelBase
{
    public Affaire Affaire { get; }
    public override object Element => Affaire;
    /// <summary>
    /// A fresh record created from this screen reuses the current affaire's TiersId as its contact.
    /// </summary>
    protected override object NouvelleFiche() => Donnees.NouvelleAffaire(Affaire.TiersId);

    public AffaireViewModel(Affaire affaire)
    {
        Affaire = affaire;
        Gestionnaires = ChoixResponsable.Pour(affaire.ResponsableIds);
        Echeancier = new EcheancierEdition(affaire.Echeancier, true);
        // Etape can change outside this class's setters, for example when Cloturer assigns it
        // directly, so CanExecute and the step flags are refreshed here rather than in each
        // command.
        Affaire.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(Affaire.Etape))
            {
                SignerCommand.NotifyCanExecuteChanged();
                PerdueCommand.NotifyCanExecuteChanged();
                RouvrirCommand.NotifyCanExecuteChanged();
                CloturerCommand.NotifyCanExecuteChanged();
                OnPropertyChanged(nameof(EstPerdue));
                OnPropertyChanged(nameof(EstSignee));
                OnPropertyChanged(nameof(Titre));
            }
        };
    }

    /// <summary>
    /// Only an exactly empty Libelle shows the generic "new" label; a whitespace-only one is shown
    /// as is.
    /// </summary>
    public override string Titre => T.Aff_Singulier + " — " + (Affaire.Libelle == "" ? T.Commun_Nouveau : Affaire.Libelle);

    public List<Tiers> Contacts => Donnees.Contacts();
    public Tiers? Contact
    {
        get => Donnees.Tiers(Affaire.TiersId);
        set
        {
            // A null or unchanged selection is ignored, so the contact cannot be cleared through
            // this setter, and reselecting the same one does not re-run the defaults below.
            if (value is null || value.Id == Affaire.TiersId) return;
            Affaire.TiersId = value.Id;
            // Defaults apply only while Version is 0, i.e. before the first save. An origin
            // already set to Apporteur is kept. Otherwise the mode becomes ClientExistant if this
            // contact signed another affaire (the current one is excluded), else Canal. The
            // address is copied only into an empty one.
            if (Affaire.Version == 0)
            {
                if (Mode != ModeOrigine.Apporteur)
                    Mode = Relations.ADejaSigne(value.Id, Donnees.Affaires.Where(a => a != Affaire))
                        ? ModeOrigine.ClientExistant : ModeOrigine.Canal;
                if (string.IsNullOrWhiteSpace(Affaire.Adresse))
                    (Affaire.Adresse, Affaire.CodePostal, Affaire.Ville) = (value.Adresse, value.CodePostal, value.Ville);
            }
            OnPropertyChanged(nameof(Contact));
            OnPropertyChanged(nameof(InfoContact));
            OnPropertyChanged(nameof(Titre));
        }
    }

    /// <summary>Comment joindre le contact : son téléphone et son e-mail, les cases vides omises.</summary>
    public string InfoContact => Contact is { } c
        ? string.Join(" · ", new[] { c.Telephone, c.Email }.Where(x => !string.IsNullOrWhiteSpace(x)))
        : "";

    /// <summary>Payeur éventuellement distinct du contact — copropriété, pôle famille, maître d'ouvrage.
    /// Vide, c'est la personne qui signe.</summary>
    public Tiers? Payeur
    {
        // A null PayeurId is looked up as id 0.
        get => Donnees.Tiers(Affaire.PayeurId ?? 0);
        set { Affaire.PayeurId = value?.Id; OnPropertyChanged(); }
    }
    [RelayCommand] private void SansPayeur() => Payeur = null;

    public bool EstPerdue => Affaire.Etape == EtapeAffaire.Perdue;
    public bool EstSignee => Affaire.Gagnee;

    public List<OrigineContact> Origines => Donnees.Origines.OrderBy(o => o.Nom).ToList();

    /// <summary>L'orienteur : assureur, courtier, syndic…
    /// Autorisés hors carnet Apporteur, pour rattacher un dossier déjà en cours
    /// à l'intervenant qui l'a apporté.</summary>
    public List<Tiers> Apporteurs => Donnees.TousLesTiers
        .Where(t => t.Apporteur || t.Id == Affaire.ApporteurId)
        .OrderBy(t => t.ToString()).ToList();

    /// <summary>Ce qui a porté le contact — trois chemins, un seul champ rempli.</summary>
    public ModeOrigine Mode
    {
        // Priority order: the ClientExistant flag wins, then a non-null ApporteurId, else Canal,
        // so a record with both set reads as ClientExistant.
        get => Affaire.ClientExistant ? ModeOrigine.ClientExistant
             : Affaire.ApporteurId is not null ? ModeOrigine.Apporteur
             : ModeOrigine.Canal;
        set
        {
            if (value == Mode) return;
            // Only one path stays filled. Switching from Canal with OrigineId 5 to Apporteur gives
            // ClientExistant false, OrigineId null, and ApporteurId set to the first entry of
            // Apporteurs. Because ApporteurId is cleared first, that list then contains only tiers
            // flagged Apporteur.
            int? origine = value == ModeOrigine.Canal ? Affaire.OrigineId : null;
            Affaire.ClientExistant = value == ModeOrigine.ClientExistant;
            Affaire.ApporteurId = null;
            Affaire.OrigineId = origine;
            if (value == ModeOrigine.Apporteur)
                Affaire.ApporteurId = Apporteurs.FirstOrDefault()?.Id;
            // Every property derived from the three origin fields is re-announced, since none of
            // them is backed by its own field.
            foreach (var n in new[] { nameof(Mode), nameof(EstCanal), nameof(EstApporteur), nameof(EstClientExistant), nameof(Apporteur), nameof(Origine) })
                OnPropertyChanged(n);
        }
    }
    /// <summary>
    /// These act like radio buttons: assigning false is ignored and only true selects a mode.
    /// </summary>
    public bool EstCanal { get => Mode == ModeOrigine.Canal; set { if (value) Mode = ModeOrigine.Canal; } }
    public bool EstApporteur { get => Mode == ModeOrigine.Apporteur; set { if (value) Mode = ModeOrigine.Apporteur; } }
    public bool EstClientExistant { get => Mode == ModeOrigine.ClientExistant; set { if (value) Mode = ModeOrigine.ClientExistant; } }

    /// <summary>Le canal d'arrivée.</summary>
    public OrigineContact? Origine
    {
        get => Donnees.Origine(Affaire.OrigineId);
        set { Affaire.OrigineId = value?.Id; OnPropertyChanged(); }
    }

    /// <summary>Le tiers qui a apporté le contact.</summary>
    public Tiers? Apporteur
    {
        get => Donnees.Tiers(Affaire.ApporteurId ?? 0);
        set { Affaire.ApporteurId = value?.Id; OnPropertyChanged(); }
    }

    /// <summary>
    /// Chantiers marked EstFraisGeneraux are excluded from the choices.
    /// </summary>
    public List<Chantier> Chantiers => Donnees.Chantiers.Where(c => !c.EstFraisGeneraux).OrderBy(c => c.Nom).ToList();
    public Chantier? Chantier
    {
        get => Donnees.Chantier(Affaire.ChantierId);
        set { Affaire.ChantierId = value?.Id; OnPropertyChanged(); }
    }
    [RelayCommand] private void SansChantier() => Chantier = null;

    public EcheancierEdition Echeancier { get; }

    public List<ChoixResponsable> Gestionnaires { get; }

    /// <summary>
    /// Each contact yields one target for itself (InterlocuteurId null), followed by one per
    /// interlocutor (TiersId null) labelled "Name (contact)". A contact with two interlocutors
    /// therefore gives three entries.
    /// </summary>
    public List<CibleIntervenant> Cibles => [.. Donnees.Contacts()
        .SelectMany(t => new[] { new CibleIntervenant(t.Id, null, $"{t}") }
            .Concat(t.Interlocuteurs.Select(i => new CibleIntervenant(null, i.Id, $"{i.Nom} ({t})"))))];
    [ObservableProperty] private CibleIntervenant? _cibleChoisie;
    [ObservableProperty] private string _roleSaisi = "";
    [ObservableProperty] private Intervenant? _intervenantChoisi;

    [RelayCommand]
    private void AjouterIntervenant()
    {
        // A target and a non-blank role are both required. The role is stored trimmed, the inputs
        // are reset for the next entry, and the modified state is rechecked.
        if (CibleChoisie is not { } cible || string.IsNullOrWhiteSpace(RoleSaisi)) return;
        Affaire.Intervenants.Add(new Intervenant
        {
            TiersId = cible.TiersId,
            InterlocuteurId = cible.InterlocuteurId,
            Role = RoleSaisi.Trim()
        });
        CibleChoisie = null;
        RoleSaisi = "";
        VerifierModifie();
    }

    [RelayCommand]
    private void RetirerIntervenant()
    {
        // Nothing happens without a selected intervenant.
        if (IntervenantChoisi is not { } intervenant) return;
        Affaire.Intervenants.Remove(intervenant);
        VerifierModifie();
    }

    [ObservableProperty] private List<Document> _devis = [];

    [ObservableProperty] private List<Document> _factures = [];

    [ObservableProperty] private List<NoteSuivi> _notes = [];

    /// <summary>
    /// The section titles embed the counts, so they are re-announced in Rafraichir after the lists
    /// are reloaded.
    /// </summary>
    public string TitreDevis => Langues.F(T.Aff_DevisCompte, Devis.Count);
    public string TitreFactures => Langues.F(T.Aff_FacturesCompte, Factures.Count);
    public string TitreSuivi => Langues.F(T.Contact_SuiviCompte, Notes.Count);

    /// <summary>
    /// The summary is empty while MontantHT is null, even when invoicing or cash amounts exist.
    /// </summary>
    public string Resume => Affaire.MontantHT is decimal montant
        ? Langues.F(T.Aff_Resume, Impression.Euro(montant), Impression.Euro(Affaire.Facture),
            Impression.Euro(Affaire.Encaisse), Affaire.Financier)
        : "";

    /// <summary>La prochaine action en attente de l'affaire, vide quand il n'y en a pas.</summary>
    public string ProchaineEtape => Affaire.ProchaineAction is { } date
        ? Langues.Deux(T.Aff_ProchaineAction) + Impression.Date(date)
        : "";

    public override Func<object, bool> Portee => o => o is Affaire;

    public override void Rafraichir()
    {
        // Assigning new lists through the generated properties raises their own notifications; the
        // computed properties and lookup lists follow, and then the base refresh runs.
        Devis = Affaire.Versions;
        Factures = Affaire.Factures;
        Notes = Donnees.NotesDeLAffaire(Affaire.Id);
        foreach (var n in new[] { nameof(TitreDevis), nameof(TitreFactures), nameof(TitreSuivi), nameof(Resume), nameof(ProchaineEtape), nameof(InfoContact),
            nameof(Contacts), nameof(Origines), nameof(Apporteurs), nameof(Chantiers), nameof(Cibles) })
            OnPropertyChanged(n);
        base.Rafraichir();
    }

    /// <summary>Signer, perdre, rouvrir, clôturer et créer des pièces sont des actions, pas de la saisie :
    /// le dossier doit exister et une modification en cours être écrite d'abord.</summary>
    private async Task<bool> EnregistreeAvant()
    {
        // In read-only mode the user is informed and the action is refused.
        if (!PeutEcrire) { await Fenetres.Informer(T.DocVM_LectureSeule); return false; }
        VerifierModifie();
        // The record is saved if it has pending changes or has never been saved. The state is
        // checked again afterwards because the save may fail, and the action proceeds only when
        // nothing is pending and Version is positive.
        if (Modifie || Affaire.Version == 0) await EnregistrerCommand.ExecuteAsync(null);
        VerifierModifie();
        return !Modifie && Affaire.Version > 0;
    }

    private bool PeutSigner() => PeutEcrire && Affaire.Ouverte;

    [RelayCommand(CanExecute = nameof(PeutSigner))]
    private async Task Signer()
    {
        if (!await EnregistreeAvant()) return;
        var vm = new SignatureViewModel(Affaire, null);
        // The signature is applied only when the dialog returns true. The snapshot and refresh run
        // either way.
        if (await DemanderSignature(vm)) vm.Signer();
        Photographier();
        Rafraichir();
    }

    /// <summary>
    /// The confirmation step can be replaced here without changing Signer; by default it opens the
    /// signing window.
    /// </summary>
    internal Func<SignatureViewModel, Task<bool>> DemanderSignature { get; set; } = Fenetres.Signer;

    private bool PeutPerdre() => PeutEcrire && Affaire.Ouverte;

    [RelayCommand(CanExecute = nameof(PeutPerdre))]
    private async Task Perdue()
    {
        if (!await EnregistreeAvant()) return;
        var vm = new PerteViewModel(Affaire);
        // Cancelling the dialog returns before anything is written or refreshed.
        if (!await Fenetres.Perdre(vm)) return;
        // The changes produced by Donnees.Perdre are materialised into an array and written by
        // EnregistrerOuAnnuler.
        Donnees.EnregistrerOuAnnuler([.. Donnees.Perdre(Affaire, vm.Motif)]);
        Photographier();
        Rafraichir();
    }

    private bool PeutRouvrir() => PeutEcrire && Affaire.Etape == EtapeAffaire.Perdue;

    [RelayCommand(CanExecute = nameof(PeutRouvrir))]
    private async Task Rouvrir()
    {
        if (!await EnregistreeAvant()) return;
        Donnees.EnregistrerOuAnnuler([.. Donnees.Rouvrir(Affaire)]);
        Photographier();
        Rafraichir();
    }

    private bool PeutCloturer() => PeutEcrire && Affaire.Etape == EtapeAffaire.Signee;

    [RelayCommand(CanExecute = nameof(PeutCloturer))]
    private async Task Cloturer()
    {
        if (!await EnregistreeAvant()) return;
        // Etape is set on the model before writing, which fires the Etape handler. If
        // Donnees.Enregistrer reports failure, Restaurer is called before the snapshot is retaken.
        Affaire.Etape = EtapeAffaire.Cloturee;
        if (!Donnees.Enregistrer(Affaire)) Restaurer();
        Photographier();
        Rafraichir();
    }

    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private async Task NouveauDevis()
    {
        if (!await EnregistreeAvant()) return;
        // These checks run after saving, so they see the stored stage. Lost or won affaires refuse
        // new quotes.
        if (Affaire.Etape == EtapeAffaire.Perdue)
        {
            await Fenetres.Informer(T.Aff_PerdueDevis);
            return;
        }
        if (Affaire.Gagnee)
        {
            await Fenetres.Informer(T.Aff_SigneeDevis);
            return;
        }
        // Without an active quote a first quote is created; otherwise a new version of the active
        // one is opened.
        Document? dernier = Affaire.DevisActif;
        Fenetres.Ouvrir(dernier is null
            ? Donnees.NouveauDevis(Affaire)
            : Donnees.NouvelleVersion(dernier), Portee);
    }

    /// <summary>Le payeur de la facture est repris du dossier.</summary>
    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private async Task NouvelleFacture()
    {
        if (!await EnregistreeAvant()) return;
        // Invoices are refused until the affaire is won.
        if (!Affaire.Gagnee)
        {
            await Fenetres.Informer(T.Aff_FactureAvantSignature);
            return;
        }
        // The invoice is addressed to PayeurEffectifId and inherits the affaire's id, chantier and
        // intitulé as its object.
        var facture = Donnees.NouveauDocument(TypeDocument.Facture, Sens.Client, Affaire.PayeurEffectifId);
        facture.AffaireId = Affaire.Id;
        facture.ChantierId = Affaire.ChantierId;
        facture.Objet = Affaire.Intitule;
        Fenetres.Ouvrir(facture, Portee);
    }

    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private async Task NouvelleNote()
    {
        if (!await EnregistreeAvant()) return;
        // Unlike quotes and invoices, the note window is opened with a null scope instead of
        // Portee.
        Fenetres.Ouvrir(Donnees.NouvelleNote(Affaire.Id), null);
    }

    /// <summary>
    /// Builds the printable HTML from the lists loaded by the last Rafraichir. Text fields go
    /// through Impression.E, and the follow-up section is omitted when there are no notes.
    /// </summary>
    protected override string HtmlImpression()
    {
        var a = Affaire;
        return $"""
            <h1>{Impression.E(a.Libelle)}</h1><p class=discret>{Langues.F(T.Aff_ImpEntete, Impression.E(a.EtapeTexte), Impression.E(a.NomContact), Impression.Date(DateTime.Today))}</p>
            <p>{Langues.Deux(T.Aff_Origine)}{Impression.E(a.NomOrigine)}<br>{Langues.Deux(T.Aff_Payeur)}{Impression.E(a.NomPayeur)}<br>{Langues.Deux(T.Responsable_Pluriel)}{Impression.E(a.NomsResponsables)}<br>{Impression.E(a.Adresse)} {Impression.E(a.CodePostal)} {Impression.E(a.Ville)}</p>
            <p>{Impression.E(Resume)}</p>
            <h2>{T.Commun_Devis}</h2>{Impression.Tableau([T.Commun_Numero, T.Commun_Date, T.Commun_Statut, T.Commun_TotalHT],
                Devis.Select(d => new[] { Impression.E(d.Numero), Impression.Date(d.Date), Impression.E(Langues.Affichage(d.Statut)), Impression.Euro(d.TotalHT) }))}
            <h2>{T.Commun_Factures}</h2>{Impression.Tableau([T.Commun_Numero, T.Commun_Date, T.Commun_TotalHT, T.Commun_ResteDu],
                Factures.Select(d => new[] { Impression.E(d.Numero), Impression.Date(d.Date), Impression.Euro(d.TotalHT), Impression.Euro(d.Reste) }))}
            {(Notes.Count == 0 ? "" : "<h2>" + T.Imp_ActionsSuivi + "</h2>" + Impression.Tableau([T.Commun_Date, T.Tab_Note, T.Suivi_ProchaineAction],
                Notes.Select(n => new[] { Impression.Date(n.Date), Impression.E(n.Texte), Impression.Date(n.DateAction) })))}
            """;
    }
}
