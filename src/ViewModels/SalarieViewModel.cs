/*
 * View model for one employee record. It wraps the given Salarie, whose id scopes everything else,
 * and reads and writes its rates and leave settings. Rafraichir reloads this employee's payslips,
 * payments, hours and cost-price estimate from Donnees, then recomputes the leave view for the
 * chosen year through RafraichirConges. The remaining commands build PDFs of the full record or
 * the leave section, then open them, store them as attachments, or send them by e-mail or
 * WhatsApp, with most of these first passing the EnregistreeAvantAction gate. It also builds an
 * HTML printout from the last refreshed lists.
 */
using System;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels;

public partial class SalarieViewModel : ViewModelBase, IAccepteLesPdf
{
    public SalarieViewModel(Salarie salarie)
    {
        Salarie = salarie;
    }

    public Salarie Salarie { get; }
    /// <summary>
    /// The base class reaches the edited model through Element, which is the same Salarie instance
    /// held here.
    /// </summary>
    public override object? Element => Salarie;

    protected override object NouvelleFiche() => Donnees.NouveauSalarie();

    private PlanningViewModel? _planning;

    /// <summary>
    /// The read-only flag is taken from PeutEcrire on first access only, because the planning is
    /// created once and then cached; later changes to PeutEcrire do not reach it.
    /// </summary>
    public PlanningViewModel Planning =>
        _planning ??= new PlanningViewModel(null, Salarie.Id, !PeutEcrire);

    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private async Task NouvelleBarre()
    {
        // An unsaved record only gets an information message and no planning entry is opened.
        if (Donnees.EstNeuve(Salarie))
        {
            await Fenetres.Informer(T.Plan_EnregistrerFiche);
            return;
        }
        // The new planning entry starts and ends today and is tied to this employee's id.
        Fenetres.Ouvrir(Donnees.NouveauPlanning(Salarie.Id, 0, DateTime.Today, DateTime.Today));
    }

    [ObservableProperty] private List<BulletinSalaire> _bulletins = [];
    [ObservableProperty] private List<Reglement> _paiements = [];
    [ObservableProperty] private decimal _resteAPayer;
    [ObservableProperty] private List<HeuresDuMois> _heures = [];

    /// <summary>
    /// The setter writes straight to the model and raises change notifications for the three rates
    /// computed from it, so bound fields stay in step.
    /// </summary>
    public decimal TauxHoraire
    {
        get => Salarie.TauxHoraire;
        set
        {
            Salarie.TauxHoraire = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(TauxJournalier));
            OnPropertyChanged(nameof(TauxFacturable));
            OnPropertyChanged(nameof(CoutChargeJour));
        }
    }

    /// <summary>8 heures par jour.</summary>
    private const decimal HeuresParJour = 8m;

    /// <summary>
    /// Reading multiplies by 8 and writing divides by 8, rounded to cents away from zero. For
    /// example, entering 100 stores 12.5, while 101 gives 12.625, which becomes 12.63 and reads
    /// back as 101.04.
    /// </summary>
    public decimal TauxJournalier
    {
        get => Salarie.TauxHoraire * HeuresParJour;
        set => TauxHoraire = Math.Round(value / HeuresParJour, 2, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// The daily rate is not notified here because it depends only on the hourly rate, not on the
    /// margin.
    /// </summary>
    public decimal Marge
    {
        get => Salarie.Marge;
        set
        {
            Salarie.Marge = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(TauxFacturable));
            OnPropertyChanged(nameof(CoutChargeJour));
        }
    }

    /// <summary>Ce qu'on facture à l'heure, coût de charge et marge compris.</summary>
    public decimal TauxFacturable => Salarie.TauxFacturable;

    /// <summary>Ce qu'un chantier paie pour une journée de ce salarié.</summary>
    public decimal CoutChargeJour => TauxFacturable * HeuresParJour;

    /// <summary>Le taux le plus juste, calculé sur les vrais bulletins du salarié.</summary>
    [ObservableProperty]
    private CalculsHeures.CoutRevient? _revient;

    /// <summary>
    /// TexteRevient is computed, so it has to be notified by hand whenever Revient changes.
    /// </summary>
    partial void OnRevientChanged(CalculsHeures.CoutRevient? value) => OnPropertyChanged(nameof(TexteRevient));

    /// <summary>
    /// Empty when no cost price could be computed. Otherwise it shows hourly and daily figures with
    /// the payslip period, followed by either the extra payslip's period or the text used when
    /// there is no extra.
    /// </summary>
    public string TexteRevient => Revient is { } r
        ? Langues.F(T.Sal_RevientBulletins, r.Horaire, r.Journalier, r.Bulletin.LibellePeriode)
          + (r.Extra is { } e ? Langues.F(T.Sal_RevientExtra, e.LibellePeriode) : T.Sal_RevientSansExtra)
        : "";

    [RelayCommand]
    private void ReprendreRevient()
    {
        // The value goes through the TauxHoraire setter so the daily and billable rates refresh as
        // well. Nothing happens when Revient is null.
        if (Revient is { } r) TauxHoraire = r.Horaire;
    }

    public override string Titre => Langues.F(T.Tit_Salarie, Salarie);
    public string TitreAbsences => Langues.F(T.Grille_AbsencesAnnee, AnneeConges);

    /// <summary>
    /// Windows opened from this record receive this filter limited to the employee's id.
    /// </summary>
    public override Func<object, bool> Portee => DuSalarie(Salarie.Id);

    public override void Rafraichir()
    {
        // Bulletins has to be filled first, because the amount still to pay and the cost price
        // below are computed from this newly filtered, newest-first list.
        Bulletins = Donnees.Bulletins
            .Where(b => b.SalarieId == Salarie.Id)
            .OrderByDescending(b => b.Periode).ToList();
        Paiements = Donnees.Reglements
            .Where(r => r.SalarieId == Salarie.Id)
            .OrderByDescending(r => r.Date).ToList();
        ResteAPayer = Bulletins.Sum(b => b.Reste);
        Revient = CalculsHeures.CoutDeRevient(Salarie.Id, Bulletins);

        Heures = HeuresDuMois.DuSalarie(Salarie.Id);

        // The leave data is recomputed before the base refresh runs.
        RafraichirConges();
        base.Rafraichir();
    }

    // ---- Congés ----

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TitreAbsences))]
    private int _anneeConges = DateTime.Today.Year;

    [ObservableProperty] private List<Absence> _absences = [];
    /// <summary>
    /// An all-zero balance stands in until the first refresh, so SoldeNegatif is false and the
    /// texts can be formatted before any data loads.
    /// </summary>
    [ObservableProperty] private Conges.SoldeConges _soldeConges = new(0, 0, 0, 0, 0, 0, null, 0);

    /// <summary>
    /// Moving between years, including through the two commands below, reloads the leave list and
    /// balance at once.
    /// </summary>
    partial void OnAnneeCongesChanged(int value) => RafraichirConges();
    /// <summary>
    /// The three displayed values are derived from the balance, so each of them is notified here.
    /// </summary>
    partial void OnSoldeCongesChanged(Conges.SoldeConges value)
    {
        OnPropertyChanged(nameof(SoldeNegatif));
        OnPropertyChanged(nameof(TexteFiniquito));
        OnPropertyChanged(nameof(TextePermisosBajas));
    }

    public bool SoldeNegatif => SoldeConges.Solde < 0;
    public string TexteFiniquito =>
        SoldeConges.Finiquito is { } f ? Langues.F(T.Con_Finiquito, f) : "";
    public string TextePermisosBajas =>
        Langues.F(T.Con_PermisosBajas, SoldeConges.Permisos, SoldeConges.Bajas);

    private void RafraichirConges()
    {
        // The balance is computed from all of this employee's absences, while the list shown keeps
        // only those with a positive day count in the chosen year, newest first.
        var absences = Donnees.Absences.Where(a => a.SalarieId == Salarie.Id).ToList();
        Absences = absences
            .Where(a => Conges.JoursDansAnnee(a, AnneeConges) > 0)
            .OrderByDescending(a => a.Du)
            .ToList();
        SoldeConges = Conges.Solde(Salarie, absences, AnneeConges, DateTime.Today);
    }

    [RelayCommand]
    private void AnneePrecedente() => AnneeConges--;

    [RelayCommand]
    private void AnneeSuivante() => AnneeConges++;

    [RelayCommand]
    private async Task NouvelleAbsence()
    {
        // A non-null result is a refusal message: it is shown and the absence form does not open.
        var refus = Conges.RefusNouvelleAbsence(Salarie, DateTime.Today);
        if (refus is not null)
        {
            await Fenetres.Informer(refus);
            return;
        }
        Fenetres.Ouvrir(Donnees.NouvelleAbsence(Salarie.Id), Portee);
    }

    /// <summary>Ouvre la fiche d'une absence de l'onglet Congés (double-clic sur sa ligne).</summary>
    public Task OuvrirFicheAbsence(Absence a)
    {
        Fenetres.Ouvrir(a, Portee);
        return Task.CompletedTask;
    }

    // ---- PDF ----

    [RelayCommand]
    private async Task PdfConges()
    {
        // The PDF is generated only once the save gate lets it through. It is then titled with the
        // leave section name and the year.
        if (await EnregistreeAvantAction(RefusPdfFiche))
            await OuvrirPdf(FichePdf.Generer(CongesPdf.De(Salarie, AnneeConges)), Langues.F(T.Con_Section, AnneeConges));
    }

    [RelayCommand]
    private async Task PdfFiche()
    {
        // The full record is titled with today's date in print format, and the chosen leave year
        // is passed to the generator.
        if (await EnregistreeAvantAction(RefusPdfFiche))
            await OuvrirPdf(FichePdf.Generer(SalariePdf.De(Salarie, AnneeConges)),
                Langues.F(T.Sal_PdfFiche, Impression.Date(DateTime.Today)));
    }

    /// <summary>▶ Envoyer par e-mail : la section de congés, DU salarié.</summary>
    [RelayCommand]
    private Task EmailConges() => EnvoyerEmail(false);

    /// <summary>▶ WhatsApp : la section de congés, DU salarié.</summary>
    [RelayCommand]
    private Task WhatsappConges() => EnvoyerWhatsapp(false);

    /// <summary>▶ Envoyer par e-mail : la fiche complète.</summary>
    [RelayCommand]
    private Task EmailFiche() => EnvoyerEmail(true);

    /// <summary>▶ WhatsApp : la fiche complète.</summary>
    [RelayCommand]
    private Task WhatsappFiche() => EnvoyerWhatsapp(true);

    /// <summary>Activable seulement sous macOS (cf. <c>Plateforme</c>).</summary>
    public bool WhatsappDisponible => Plateforme.AvecPartageMac;

    /// <summary>
    /// La pièce envoyée porte le libellé du PDF : c'est lui qui nomme le fichier joint.
    /// <paramref name="fiche"/> : la fiche complète, pas la section de congés.
    /// </summary>
    internal string Designation(bool fiche) => fiche
        ? string.Format(Langues.Texte("Sal_PdfFiche", Salarie.Langue), DateTime.Today.ToString("yyyy-MM-dd"))
        : string.Format(Langues.Texte("Con_Section", Salarie.Langue), AnneeConges);

    /// <summary>
    /// Only the PDF bytes are kept; the ignored-logo flag that OuvrirPdf reports is dropped when
    /// sending.
    /// </summary>
    private byte[] PdfAEnvoyer(bool fiche) =>
        FichePdf.Generer(fiche
            ? SalariePdf.De(Salarie, AnneeConges)
            : CongesPdf.De(Salarie, AnneeConges)).Item1;

    /// <summary>
    /// Characters that are invalid in file names are removed by splitting on them and joining the
    /// pieces, so "A/B" becomes "AB" before ".pdf" is added.
    /// </summary>
    private string NomPiece(string designation) =>
        string.Concat($"{designation} {Salarie}".Split(Path.GetInvalidFileNameChars())) + ".pdf";

    /// <summary>
    /// Takes the first space-separated word of the trimmed name; a blank name gives an empty
    /// string.
    /// </summary>
    private string Prenom => Salarie.Nom.Trim().Split(' ')[0];

    /// <summary>
    /// The subject and attachment name share the same designation, and the body template is chosen
    /// in the employee's own language.
    /// </summary>
    internal EnvoiPdfViewModel PourEmail(Responsable moi, bool fiche)
    {
        var designation = Designation(fiche);
        var objet = $"{designation} {Salarie}";
        return new EnvoiPdfViewModel(objet, NomPiece(designation), moi, Salarie.Email,
            $"{designation} {Salarie} — {Donnees.Societe.Nom}",
            string.Format(Langues.Texte("Env_CorpsSalarie", Salarie.Langue),
                Prenom, designation, moi.SignatureEmail, Donnees.Societe.Nom));
    }

    /// <summary>Le message WhatsApp, dans la langue du salarié et signé par le responsable.</summary>
    internal string MessageWhatsapp(bool fiche)
    {
        // The signature defaults to the company name. When a current user id is set and that
        // manager exists, it is prefixed with the manager's signature.
        var signature = Donnees.Societe.Nom;
        if (ReglagesCrm.MoiId is { } id && Donnees.Responsable(id) is { } m)
            signature = m.Signature + " – " + Donnees.Societe.Nom;
        return string.Format(Langues.Texte("Wa_MessageSalarie", Salarie.Langue),
            Prenom, Designation(fiche), signature);
    }

    private async Task EnvoyerEmail(bool fiche)
    {
        // The checks run in order and stop at the first failure: the record must be saved, then
        // SMTP must be ready, then a current sender must be known.
        if (!await EnregistreeAvantAction(RefusPdfFiche) || !await EnvoiPdf.SmtpPret()) return;
        if (EnvoiPdf.Moi is not { } moi)
        {
            await Fenetres.Informer(T.Env_SansMoi);
            return;
        }
        // A confirmation is shown only when the send returns the list of recipients.
        if (await EnvoiPdf.ParEmail(PourEmail(moi, fiche), PdfAEnvoyer(fiche)) is { } envoyes)
            await Fenetres.Informer(Langues.F(T.Env_Envoye, string.Join(", ", envoyes)));
    }

    private async Task EnvoyerWhatsapp(bool fiche)
    {
        if (!await EnregistreeAvantAction(RefusPdfFiche)) return;
        // L'absence de numéro s'annonce AVANT le PDF : pas la peine de le faire pour rien.
        if (Whatsapp.NumeroInternational(Salarie.Telephone) is not { } numero)
        {
            await Fenetres.Informer(T.Wa_SansNumeroSalarie);
            return;
        }
        var nom = NomPiece(Designation(fiche));
        // Each send writes into a fresh temporary subdirectory, so files with the same name never
        // collide.
        var source = Path.Combine(Directory.CreateTempSubdirectory("DalsaLix-pdf").FullName, nom);
        await File.WriteAllBytesAsync(source, PdfAEnvoyer(fiche));
        await EnvoiPdf.ParWhatsapp(numero, MessageWhatsapp(fiche), source, nom);
    }

    private async Task OuvrirPdf((byte[] Donnees, bool LogoIgnore) genere, string designation)
    {
        // The file name is cleaned the same way as NomPiece.
        var nom = string.Concat($"{designation} {Salarie}".Split(Path.GetInvalidFileNameChars()));
        var fichier = Path.Combine(Directory.CreateTempSubdirectory("DalsaLix-pdf").FullName, nom + ".pdf");
        await File.WriteAllBytesAsync(fichier, genere.Donnees);
        Plateforme.OuvrirFichier(fichier);
        // The warning about the logo comes after the file has opened, so the user can see the
        // result.
        if (genere.LogoIgnore) await Fenetres.Informer(T.Doc_LogoIgnore);
        // When the user confirms, the PDF is stored on the employee and selected, which enables
        // the attachment commands.
        if (await Fenetres.Confirmer(Langues.F(T.Sal_StockerPdf, Salarie), T.Commun_Enregistrer))
            PieceSelectionnee = Donnees.JoindrePdfSalarie(Salarie, genere.Donnees, designation);
    }

    public decimal JoursVacancesAn
    {
        get => Salarie.JoursVacancesAn;
        // Each change to a leave setting recomputes the balance straight away.
        set { Salarie.JoursVacancesAn = value; OnPropertyChanged(); RafraichirConges(); }
    }

    public decimal ReportJours
    {
        get => Salarie.ReportJours;
        set { Salarie.ReportJours = value; OnPropertyChanged(); RafraichirConges(); }
    }

    public decimal? ReportAnnee
    {
        get => Salarie.ReportAnnee is { } v ? v : null;
        // A decimal wrapper over the stored int; writing casts back with truncation, so 2024.7 is
        // saved as 2024.
        set { Salarie.ReportAnnee = value is { } x ? (int)x : null; OnPropertyChanged(); RafraichirConges(); }
    }

    // ---- Pièces jointes ----
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OuvrirPdfCommand), nameof(EnregistrerPdfCommand), nameof(RetirerPdfCommand))]
    private PdfJoint? _pieceSelectionnee;

    /// <summary>
    /// This is the CanExecute for the open, save and remove attachment commands, re-evaluated
    /// whenever the selection changes.
    /// </summary>
    private bool PdfChoisi => PieceSelectionnee is not null;

    // `depose` : la pièce que la fenêtre a reçue du glisser-déposer.
    [RelayCommand]
    private async Task AjouterPdf(string? depose = null)
    {
        // A dropped file is used as is; otherwise a file picker opens, and cancelling it changes
        // nothing.
        if ((depose ?? await Fenetres.ChoisirPdf()) is { } source)
            PieceSelectionnee = Donnees.AttacherPdf(Salarie, source);
    }

    [RelayCommand(CanExecute = nameof(PdfChoisi))]
    private void OuvrirPdf() { if (PieceSelectionnee?.Nom is { } n) Fenetres.OuvrirPiece(n); }

    [RelayCommand(CanExecute = nameof(PdfChoisi))]
    private Task EnregistrerPdf() => PieceSelectionnee?.Nom is { } n ? Fenetres.EnregistrerPdf(n) : Task.CompletedTask;

    [RelayCommand(CanExecute = nameof(PdfChoisi))]
    private async Task RetirerPdf()
    {
        // Nothing is removed without a selected attachment and the user's confirmation.
        if (PieceSelectionnee is not { } piece || !await Fenetres.Confirmer(Langues.F(T.DocVM_RetirerPdf, piece.Designation), T.Commun_Retirer)) return;
        Donnees.RetirerPdf(Salarie, Salarie.PiecesJointes, piece);
    }

    /// <summary>
    /// The new payslip opens in a window with this employee's filter; the payment command below
    /// works the same way.
    /// </summary>
    [RelayCommand]
    private void NouveauBulletin() => Fenetres.Ouvrir(Donnees.NouveauBulletin(Salarie.Id), Portee);

    [RelayCommand]
    private void NouveauPaiement() => Fenetres.Ouvrir(Donnees.NouveauReglementSalaire(Salarie.Id), Portee);

    protected override string HtmlImpression()
    {
        var s = Salarie;
        // The printout always uses the current year's leave, not the year picked in the Leave tab.
        var conges = Conges.Solde(s, Donnees.Absences, DateTime.Today.Year, DateTime.Today);
        // The payslip and payment tables and the remaining amount come from the last Rafraichir.
        // Free text goes through Impression.E, days taken are printed negated, and the notes
        // section is left out when Notes is blank.
        return $"""
<h1>{Impression.E(s.ToString())}</h1><p class=discret>{Langues.F(T.Imp_FicheSalarie, s.Id, Impression.Date(DateTime.Today))}</p>
<h2>{T.Soc_Identite}</h2><p>{Langues.Deux(T.Sal_DniNie)}{Impression.E(s.NumeroFiscal)}<br>{Langues.Deux(T.Imp_NumSs)}{Impression.E(s.NumeroSecuriteSociale)}<br>{Langues.Deux(T.Sal_Poste)}{Impression.E(s.Poste)}<br>
{Langues.Deux(T.Sal_Entree)}{Impression.Date(s.DateEntree)}{(s.DateSortie is null ? "" : " — " + Langues.Deux(T.Sal_Sortie.ToLowerInvariant()) + Impression.Date(s.DateSortie))}<br>{Langues.Deux(T.Commun_Iban)}{Impression.E(s.Iban)}</p>
<h2>{T.Sal_Conges}</h2><p>{Langues.F(T.Imp_SoldeConges, DateTime.Today.Year, conges.Droit, conges.Report, -conges.Pris, conges.Solde, conges.Compensations)}</p>
<h2>{T.Commun_Coordonnees}</h2><p>{Impression.E(s.Adresse)}<br>{Impression.E(s.CodePostal)} {Impression.E(s.Ville)}<br>{Langues.Deux(T.Imp_Tel)}{Impression.E(s.Telephone)}<br>{Langues.Deux(T.Commun_Email)}{Impression.E(s.Email)}</p>
<h2>{T.Imp_BulletinsSalaire}</h2>{Impression.Tableau([T.Rapp_Periode, T.Bul_Brut, T.Tab_Cotisations, T.Tab_Irpf, T.Rapp_NetAPayer, T.Tab_Charges, T.Code_BulPaye, T.Bul_Reste], Bulletins.Select(b => new[] { Impression.E(b.LibellePeriode), Impression.Euro(b.Brut), Impression.Euro(b.CotisationsSalariales), Impression.Euro(b.RetenueIrpf), Impression.Euro(b.NetAPayer), Impression.Euro(b.CotisationsPatronales), Impression.Euro(b.Regle), Impression.Euro(b.Reste) }))}
<p><b>{Langues.Deux(T.Chantier_ResteAPayer)}{Impression.Euro(ResteAPayer)}</b></p>
<h2>{T.PaiePerso_Paiements}</h2>{Impression.Tableau([T.Commun_Date, T.Bul_Onglet, T.Commun_Mode, T.Commun_Reference, T.Commun_Montant], Paiements.Select(r => new[] { Impression.Date(r.Date), Impression.E(r.NumeroFacture), Impression.E(Langues.Affichage(r.Mode)), Impression.E(r.Reference), Impression.Euro(r.Montant) }))}
{(string.IsNullOrWhiteSpace(s.Notes) ? "" : $"<h2>{T.Commun_Notes}</h2><p>{Impression.E(s.Notes)}</p>")}
""";
    }
}
