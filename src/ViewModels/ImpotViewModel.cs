/*
 * Edits one tax or bank-fee entry and prints it. A negative amount means money to pay, and a
 * positive amount means a refund. The user enters the amount and its direction separately: APayer
 * sets the sign, and MontantSaisi sets the magnitude. Both setters clear the entry's computed
 * flag. Rafraichir lists the matching bank lines, and the PDF commands work on the attachment
 * currently selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels;

public partial class ImpotViewModel : ViewModelBase, IAccepteLesPdf
{
    public ImpotViewModel(Impot impot)
    {
        Impot = impot;
        Organismes = DalsaLix.Models.Organismes.Tous;
        // A zero amount counts as "to pay", so a new blank entry starts on that side.
        aPayer = impot.Montant <= 0;
    }

    public Impot Impot { get; }
    public override object Element => Impot;
    protected override object NouvelleFiche() => Donnees.NouvelImpot();
    public override Func<object, bool> Portee => o => o is Impot;

    /// <summary>
    /// Entries whose organism is "Banque" get the fees title, and all others get the tax title. An
    /// empty Nom falls back to Libelle.
    /// </summary>
    public override string Titre => Impot.Organisme == "Banque" ? Langues.F(T.Tit_FraisFiche, Impot.Nom != "" ? Impot.Nom : Impot.Libelle) : Langues.F(T.Tit_Impot, Impot.Nom != "" ? Impot.Nom : Impot.Libelle);

    public string[] Organismes { get; }

    private bool aPayer;

    public bool APayer
    {
        get => aPayer;
        set
        {
            aPayer = value;
            // The magnitude is kept and only the sign changes. For example, 120 becomes -120 when
            // the entry is switched to "to pay".
            Impot.Montant = value ? -System.Math.Abs(Impot.Montant) : System.Math.Abs(Impot.Montant);
            Impot.Calcule = false;
            OnPropertyChanged(nameof(APayer));
            // Rembourse is derived from APayer, so the view is told that it changed as well.
            OnPropertyChanged(nameof(Rembourse));
        }
    }
    public bool Rembourse { get => !APayer; set => APayer = !value; }

    /// <summary>Un seul montant SAISI, présenté à l'inverse dans le sens comptable.</summary>
    public decimal MontantSaisi
    {
        get => System.Math.Abs(Impot.Montant);
        set
        {
            // Only the magnitude matters, so typing -80 over a stored 80 or -80 does nothing.
            if (System.Math.Abs(value) == System.Math.Abs(Impot.Montant)) return;
            // The sign comes from aPayer, not from what was typed. With aPayer true, entering 150
            // or -150 both store -150.
            Impot.Montant = aPayer ? -System.Math.Abs(value) : System.Math.Abs(value);
            Impot.Calcule = false;
            OnPropertyChanged(nameof(MontantSaisi));
        }
    }

    [ObservableProperty]
    public partial List<MouvementBancaire> Releves { get; set; } = [];

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(VoirSurReleveCommand))]
    public partial MouvementBancaire? ReleveChoisi { get; set; }

    public override void Rafraichir()
    {
        // Maps each settlement recorded for this entry's Id to its bank line. OfType drops the
        // settlements that have no bank line.
        Releves = Donnees.ReglementsPar.Impot[Impot.Id].Select(Fenetres.ReleveDe).OfType<MouvementBancaire>().ToList();
        base.Rafraichir();
    }

    [RelayCommand(CanExecute = nameof(PeutVoirReleve))]
    private void VoirSurReleve()
    { if (ReleveChoisi is { } r) Fenetres.VoirSurReleve(r); }

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(OuvrirPdfCommand), nameof(EnregistrerPdfCommand))]
    public partial PdfJoint? PieceSelectionnee { get; set; }
    private bool PdfChoisi => PieceSelectionnee != null;

    private bool PeutVoirReleve => ReleveChoisi != null;

    [RelayCommand]
    private async Task AjouterPdf(string? depose = null)
    {
        var chemin = depose ?? await Fenetres.ChoisirPdf();
        // When no path is given, nothing is attached. Selecting the new attachment enables the
        // open and save commands through PieceSelectionnee's change notification.
        if (chemin != null) PieceSelectionnee = Donnees.AttacherPdf(Impot, chemin);
    }

    [RelayCommand(CanExecute = nameof(PdfChoisi))]
    private void OuvrirPdf()
    { if (PieceSelectionnee?.Nom is { } n) Fenetres.OuvrirPiece(n); }

    [RelayCommand(CanExecute = nameof(PdfChoisi))]
    private Task EnregistrerPdf()
        => PieceSelectionnee?.Nom is { } n ? Fenetres.EnregistrerPdf(n) : Task.CompletedTask;

    /// <summary>
    /// Prints the amount as a positive magnitude, labelled "to pay" or "refunded" according to
    /// APayer.
    /// </summary>
    protected override string HtmlImpression()
    {
        return
            $"<div class=entete><div>{Impression.Coordonnees(Donnees.Societe)}</div>" +
            $"<div><h1>{Impression.E(T.Menu_Impots)}</h1></div></div>\n" +
            $"<table class=totaux>\n" +
            $"  <tr><td>{T.Ipt_Organisme}</td><td>{Impression.E(Impot.Organisme)}</td></tr>\n" +
            $"  <tr><td>{T.Ipt_Modele}</td><td>{Impression.E(Impot.Modele)}</td></tr>\n" +
            $"  <tr><td>{T.Ipt_Periode}</td><td>{Impression.E(Impot.Periode)}</td></tr>\n" +
            $"  <tr><td>{T.Commun_Date}</td><td>{Impression.Date(Impot.Date)}</td></tr>\n" +
            $"  <tr><td>{(APayer ? T.Ipt_APayer : T.Ipt_Rembourse)}</td><td>{Impression.Euro(MontantSaisi)}</td></tr>\n" +
            $"  <tr><td>{T.Rapp_Gestor}</td><td>{Impression.E(Impot.NumeroGestor)}</td></tr>\n" +
            $"</table>\n" +
            $"<p>{Impression.E(Impot.Notes)}</p>";
    }
}
