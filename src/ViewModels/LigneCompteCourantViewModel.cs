/*
 * Edits one LigneCompteCourant whose debit or credit sense is carried only by the sign of Montant.
 * AuDebit, AuCredit and MontantSaisi present that signed amount as a sense plus an unsigned
 * figure, and they keep the stored sign in step. Rafraichir lists the settlements recorded against
 * this line as bank statement movements, which can then be shown on their statement. The PDF
 * commands attach a file to the line or open or save the selected piece. HtmlImpression builds the
 * printable page for the line.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

public partial class LigneCompteCourantViewModel : ViewModelBase, IAccepteLesPdf
{
    private bool debit;     // sens saisi ; le montant stocké est signé

    public LigneCompteCourantViewModel(LigneCompteCourant ligne)
    {
        Ligne = ligne;
        // A zero amount starts in the credit sense, since 0 < 0 is false. After that, AuDebit sets
        // the sign.
        debit = ligne.Montant < 0;
    }

    public LigneCompteCourant Ligne { get; }

    public override object Element => Ligne;

    protected override object NouvelleFiche()
        => Donnees.NouvelleLigneCompteCourant();

    public override System.Func<object, bool> Portee
        => o => o is LigneCompteCourant;

    public override string Titre =>
        Langues.F(T.Tit_LigneCompteCourant,
                  Impression.Date(Ligne.Date), Ligne.Libelle);

    public bool AuDebit
    {
        get => debit;
        set
        {
            debit = value;
            // Taking Abs first makes repeated sets harmless: with Montant -50, setting AuDebit to
            // true keeps -50 and setting it to false gives 50. AuCredit is notified as well
            // because it reads the same field.
            Ligne.Montant = value ? -System.Math.Abs(Ligne.Montant)
                                  : System.Math.Abs(Ligne.Montant);
            OnPropertyChanged(nameof(AuDebit));
            OnPropertyChanged(nameof(AuCredit));
        }
    }

    public bool AuCredit { get => !AuDebit; set => AuDebit = !value; }

    public decimal MontantSaisi
    {
        get => System.Math.Abs(Ligne.Montant);
        // Any sign that is typed is dropped and the current sense decides it, so entering -30
        // while in credit stores 30.
        set { Ligne.Montant = debit ? -System.Math.Abs(value) : System.Math.Abs(value); OnPropertyChanged(nameof(MontantSaisi)); }
    }

    /// <summary>
    /// Les règlements déjà déclarés qui passent par le compte courant,
    /// dans leur forme de fiche — pour les voir et les afficher.
    /// </summary>
    [ObservableProperty]
    private List<MouvementBancaire> releves = new();

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(OuvrirPdfCommand))]
    [NotifyCanExecuteChangedFor(nameof(EnregistrerPdfCommand))]
    private PdfJoint? pieceSelectionnee;

    private bool PdfChoisi => PieceSelectionnee is not null;

    private bool PeutVoirReleve => ReleveChoisi is not null;

    [RelayCommand]
    private async Task AjouterPdf(string? depose = null)
    {
        // A path dropped onto the view is used as it is. Otherwise a picker opens, and a null
        // result attaches nothing.
        string? chemin = depose
                       ?? await Fenetres.ChoisirPdf();
        if (chemin is not null)
            PieceSelectionnee = Donnees.AttacherPdf(Ligne, chemin);
    }

    [RelayCommand(CanExecute = nameof(PdfChoisi))]
    private void OuvrirPdf()
    {
        if (PieceSelectionnee?.Nom is { } n)
            Fenetres.OuvrirPiece(n);
    }

    [RelayCommand(CanExecute = nameof(PdfChoisi))]
    private Task EnregistrerPdf()
        => PieceSelectionnee?.Nom is { } n
        ? Fenetres.EnregistrerPdf(n)
        : Task.CompletedTask;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(VoirSurReleveCommand))]
    private MouvementBancaire? releveChoisi;

    public override void Rafraichir()
    {
        // The settlements indexed under this line's Id are mapped through ReleveDe. Results that
        // are not MouvementBancaire, including nulls, are left out.
        Releves = Donnees.ReglementsPar.CompteCourant[Ligne.Id]
                         .Select(Fenetres.ReleveDe).OfType<MouvementBancaire>().ToList();
        base.Rafraichir();
    }

    [RelayCommand(CanExecute = nameof(PeutVoirReleve))]
    private void VoirSurReleve()
    {
        if (ReleveChoisi is { } m)
            Fenetres.VoirSurReleve(m);
    }

    /// <summary>
    /// The amount is printed unsigned under a debit or credit label, so the label carries the
    /// sense.
    /// </summary>
    protected override string HtmlImpression() =>
        $"""
        <div class=entete><div>{Impression.Coordonnees(Donnees.Societe)}</div><div><h1>{Impression.E(T.Menu_CompteCourant)}</h1></div></div>
        <table class=totaux>
          <tr><td>{T.Commun_Date}</td><td>{Impression.Date(Ligne.Date)}</td></tr>
          <tr><td>{T.Sim_Libelle}</td><td>{Impression.E(Ligne.Libelle)}</td></tr>
          <tr><td>{(AuDebit ? T.CC_Debit : T.CC_Credit)}</td><td>{Impression.Euro(MontantSaisi)}</td></tr>
          <tr><td>{T.Rapp_Gestor}</td><td>{Impression.E(Ligne.NumeroGestor)}</td></tr>
        </table>
        <p>{Impression.E(Ligne.Notes)}</p>
        """;
}
