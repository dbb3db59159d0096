using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;
using static DalsaLix.Services.CalculsHeures;

namespace DalsaLix.ViewModels;

/// <summary>Vue d'un bulletin de salaire (import-lecture : le formulaire reprend les chiffres du bulletin)</summary>
public partial class BulletinViewModel : ViewModelBase, IAccepteLesPdf {
    public BulletinSalaire Bulletin { get; }

    public BulletinViewModel(BulletinSalaire bulletin) {
        Bulletin = bulletin;
        SalariesListe = Donnees.Salaries.OrderBy(s => s.ToString()).ToList();
        Paiements = new List<Reglement>();
        Etat = "";
    }

    public override object Element => Bulletin;
    protected override object? NouvelleFiche() => Donnees.NouveauBulletin(Bulletin.SalarieId);
    public string NomSalarie => Bulletin.NomSalarie;

    /// <summary>Liste des salariés, rechargée après une lecture de bulletin ou la création d'un salarié</summary>
    [ObservableProperty] private List<Salarie> salariesListe;

    /// <summary>Salarié du bulletin</summary>
    public Salarie? Salarie {
        get => Donnees.Salarie(Bulletin.SalarieId);
        set {
            // Read before the id changes: the previous employee is looked up from the slip's
            // current id, so after the assignment this getter would already return the new choice.
            var precedent = Salarie;
            Bulletin.SalarieId = value?.Id ?? 0;
            // on avait créé une fiche de salarié pour ce bulletin (nom non reconnu) : on la rend si le choix est changé
            if (precedent is not null && !ReferenceEquals(precedent, value) && Donnees.EstNeuve(precedent)) {
                Donnees.OublierPropose(precedent);
                // The dropped record must also leave the dropdown, otherwise it could be picked
                // again after being forgotten.
                RechargerSalaries();
            }
            foreach (var n in new[] { "Salarie", "Titre", "NomSalarie", "ChoixSalarie", "SalariePropose" })
                OnPropertyChanged(n);
        }
    }

    [RelayCommand]
    private void NouveauSalarie() {
        // The new employee is assigned only after the list is reloaded, so the dropdown already
        // contains the record it is asked to select.
        Fenetres.Creer(Donnees.NouveauSalarie(), s => { RechargerSalaries(); Salarie = s; });
    }

    private void RechargerSalaries() {
        var id = Bulletin.SalarieId;
        SalariesListe = Donnees.Salaries.OrderBy(s => s.ToString()).ToList();
        // Reassigning the list can make the selector clear or rewrite the bound employee id, so
        // the id is saved before the reload and put back afterwards; without this the slip could
        // lose its employee.
        Bulletin.SalarieId = id;
        foreach (var n in new[] { "Salarie", "NomSalarie", "ChoixSalarie", "SalariePropose" })
            OnPropertyChanged(n);
    }

    /// <summary>la fiche de salarié créée via ce bulletin (nom lu non reconnu)</summary>
    public Salarie? SalariePropose => Salarie is Salarie s && Donnees.EstNeuve(s) ? s : null;

    /// <summary>le salarié n'est pas encore choisi : on montre la liste déroulante</summary>
    public bool ChoixSalarie => Donnees.EstNeuve(Bulletin) || Salarie is null;

    [ObservableProperty] private List<Reglement> paiements;

    public override Func<object, bool> Portee => DuSalarie(Bulletin.SalarieId);
    public override string Titre => Langues.F(T.Tit_Bulletin, Bulletin.LibellePeriode, NomSalarie);

    /// <summary>Contrôle du mois : son et icône, et pour le survol le détail des écarts</summary>
    public ControleMois? Controle => Bulletin switch {
        { PagaExtra: false, Periode: DateTime mois } b => CalculsHeures.Controle(b.SalarieId, mois, Donnees.Heures, Donnees.Bulletins),
        _ => null,
    };

    public override void Rafraichir() {
        // Payments are shown oldest first; the paid, remaining and payment-state figures are
        // derived from the slip, so they are announced again here.
        Paiements = Donnees.ReglementsPar.Bulletin[Bulletin.Id].OrderBy(r => r.Date).ToList();
        foreach (var n in new[] { "Regle", "Reste", "EtatPaiement", "ChoixSalarie", "SalariePropose", "Controle" })
            OnPropertyChanged(n);
        base.Rafraichir();
    }

    #region Synthèse import-lecture

    public decimal Regle => Bulletin.Regle;
    public decimal Reste => Bulletin.Reste;
    public string EtatPaiement => Bulletin.EtatPaiement;

    [RelayCommand]
    private void NouveauPaiement() => Fenetres.Ouvrir(Donnees.NouveauReglementSalaire(Bulletin.SalarieId, Bulletin), Portee);

    /// <summary>Pièce choisie dans la liste</summary>
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(OuvrirPdfCommand), nameof(EnregistrerPdfCommand), nameof(AnalyserPdfCommand))]
    private PdfJoint? pieceSelectionnee;
    private bool PdfChoisi => PieceSelectionnee is not null;
    /// <summary>Analyse en cours</summary>
    [ObservableProperty] private bool enCours;
    [ObservableProperty] private string etat;

    /// <summary>Ajout d'une copie du bulletin, puis analyse de cette copie.</summary>
    /// <param name="depose">Chemin déjà donné : pas de boîte de dialogue.</param>
    [RelayCommand]
    private async Task AjouterPdf(string? depose = null) {
        var chemin = depose ?? await Fenetres.ChoisirPdf();
        if (chemin is not null) {
            // The new attachment becomes the selection before reading, which also enables the
            // open, save and analyse commands.
            PieceSelectionnee = Donnees.AttacherPdf(Bulletin, chemin);
            await Analyser(PieceSelectionnee.Nom);
        }
    }

    /// <summary>Analyse de la copie déjà rangée : bouton « Analyser ».</summary>
    [RelayCommand(CanExecute = nameof(PdfChoisi))]
    private async Task AnalyserPdf() {
        if (PieceSelectionnee is { } piece) await Analyser(piece.Nom);
    }

    /// <summary>Réouverture de la copie rangée.</summary>
    [RelayCommand(CanExecute = nameof(PdfChoisi))]
    private void OuvrirPdf() { if (PieceSelectionnee?.Nom is { } nom) Fenetres.OuvrirPiece(nom); }

    /// <summary>Copie de la pièce vers un fichier choisi.</summary>
    [RelayCommand(CanExecute = nameof(PdfChoisi))]
    private Task EnregistrerPdf() => PieceSelectionnee?.Nom is { } nom ? Fenetres.EnregistrerPdf(nom) : Task.CompletedTask;

    /// <summary>Lit la copie rangée et remplit la fiche ; l'enregistrement manuel reste nécessaire pour sauvegarder.</summary>
    public async Task Analyser(string nom) {
        // A second reading while one is running is ignored rather than queued; EnCours is the only
        // guard, and it is reset only after a reading that does not throw.
        if (EnCours) return;
        EnCours = true;
        Etat = T.BVM_Lecture;
        var probleme = await ImportBulletins.Remplir(Bulletin, nom);
        // Reading the copy can create a proposed employee for an unrecognised name, so the list is
        // reloaded before the status and title are built from it.
        RechargerSalaries();
        // An empty problem string means a clean reading; in both cases the reminder to save is
        // appended, because reading fills the form without saving it.
        Etat = (probleme == "" ? T.BVM_LuOk : Langues.F(T.BVM_LuProbleme, probleme)) + T.BVM_PuisEnregistrez;
        // un autre bulletin pour le même salarié et la même période ?
        if (Donnees.Bulletins.Any(b => !ReferenceEquals(b, Bulletin) && b.SalarieId == Bulletin.SalarieId
            && b.Periode == Bulletin.Periode && b.PagaExtra == Bulletin.PagaExtra))
            Etat = Langues.F(T.BVM_Doublon, NomSalarie, Bulletin.LibellePeriode) + Etat;
        OnPropertyChanged(nameof(Titre));
        Donnees.Signaler();
        EnCours = false;
    }

    protected override string HtmlImpression() {
        var b = Bulletin;
        // le numéro fiscal vient du salarié
        var salarie = Donnees.Salarie(b.SalarieId);
        return $"""
            <div class=entete><div>{Impression.Coordonnees(Donnees.Societe)}</div>
              <div><h1>{Langues.F(T.Imp_Bulletin, Impression.E(b.LibellePeriode))}</h1>{Impression.E(NomSalarie)}<br>{Langues.Deux(T.Sal_DniNie)}{Impression.E(salarie?.NumeroFiscal)}</div></div>
            <table class=totaux>
              <tr><td>{T.Imp_SalaireBrut}</td><td>{Impression.Euro(b.Brut)}</td></tr>
              <tr><td>{T.Imp_CotisationsSalariales}</td><td>− {Impression.Euro(b.CotisationsSalariales)}</td></tr>
              <tr><td>{T.Imp_RetenueIrpf}</td><td>− {Impression.Euro(b.RetenueIrpf)}</td></tr>
              <tr><td><b>{T.Rapp_NetAPayer}</b></td><td><b>{Impression.Euro(b.NetAPayer)}</b></td></tr>
              <tr><td>{T.Tab_Charges}</td><td>{Impression.Euro(b.CotisationsPatronales)}</td></tr>
              <tr><td>{T.Imp_CoutEmployeur}</td><td>{Impression.Euro(b.CoutTotal)}</td></tr>
              <tr><td>{T.Doc_DejaPayeColonne}</td><td>{Impression.Euro(Regle)}</td></tr><tr><td><b>{T.Chantier_ResteAPayer}</b></td><td><b>{Impression.Euro(Reste)}</b></td></tr>
            </table>
            """;
    }

    #endregion
}
