using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>Les PDF du document : le sien, produit ici, et ceux qu'on lui joint (l'original d'un
/// fournisseur, lu pour remplir la fiche) ; leur envoi par courriel ou WhatsApp.</summary>
public partial class DocumentViewModel
{
    /// <summary>Le PDF choisi dans la grille, cible des actions.</summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(EnregistrerPdfCommand), nameof(RetirerPdfCommand),
        nameof(ModifierPdfCommand))]
    private PdfJoint? pdfJointSelectionne;

    private bool PdfChoisi => PdfJointSelectionne is not null;
    private bool PdfChoisiModifiable => PeutEcrire && PdfChoisi;

    /// <summary>Le PDF d'un document client se produit ici, d'après la fiche.</summary>
    public bool ClassementLie => PeutEcrire && EstClient;

    /// <summary>Vrai quand le document porte un PDF qui n'a pas été produit ici — l'original
    /// importé : il fait foi, on n'en produit pas d'autre.</summary>
    public bool PdfJointExiste => Document.PiecesJointes.Any(p => !p.Nom.StartsWith($"G{Document.Id}-"));

    private PdfJoint? DernierPdf => Document.PiecesJointes.OrderBy(p => p.DateAjout).LastOrDefault();

    [ObservableProperty] private bool enCours;
    [ObservableProperty] private string etatLecture;

    /// <summary>Un PDF choisi à la fenêtre, ou déposé sur l'écran (chemin transmis), rejoint le
    /// document ; celui d'un fournisseur est lu dans la foulée.</summary>
    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private async Task AjouterPdf(string? depose = null)
    {
        var chemin = depose ?? await Fenetres.ChoisirPdf();
        if (chemin is null) return;
        var piece = PdfJointSelectionne = Donnees.AttacherPdf(Document, chemin);
        OnPropertyChanged(nameof(PdfJointExiste));
        if (!EstClient) await Analyser(piece.Nom);
    }

    /// <summary>Lit le PDF joint (nom = son fichier) et en remplit la fiche : numéro, dates, objet,
    /// lignes, total, tiers (retrouvé ou créé, alors proposé). Les points à vérifier vont dans les
    /// notes. Des lignes déjà saisies ne sont remplacées qu'avec accord, sauf <paramref name="remplacer"/>.
    /// Faux si la lecture n'a pas eu lieu ou a échoué.</summary>
    public async Task<bool> Analyser(string nom, bool remplacer = false)
    {
        if (EnCours) return false;
        if (!remplacer && !EnSerie && Document.Lignes.Count > 0
            && !await Fenetres.Confirmer(T.DocVM_RemplacerLignes, T.Commun_Remplacer))
            return false;
        EnCours = true;
        EtatLecture = T.DocVM_LecturePdf;
        try
        {
            var donnees = await LecturePdf.Lire(Donnees.FichierPieceJointe(nom));
            var cree = Donnees.AppliquerPdf(Document, donnees);
            if (cree) TiersPropose = Tiers;
            var problemes = ImportPdf.Problemes(Document, donnees);
            // « Avoir » dans le nom du fichier : les montants lus passent en négatif, comme à l'import.
            if (ImportPdf.AvoirDuNom(Document, Donnees.NomOrigine(nom)) is { } signe) problemes.Add(signe);
            ImportPdf.Noter(Document, nom, problemes);
            EtatLecture = T.DocVM_PdfLocal + (problemes.Count == 0 ? "" : string.Join(", ", problemes) + ". ")
                + (cree ? Langues.F(T.DocVM_NouveauTiersPropose, TiersPropose!) : "") + T.DocVM_VerifiezEnregistrez;
            Rafraichir();
            // En série, l'appelant prévient les écrans une fois, à la fin.
            if (!EnSerie) Donnees.Signaler();
            return true;
        }
        catch (Exception e)
        {
            EtatLecture = "";
            ImportPdf.Noter(Document, nom, ["lecture impossible : " + e.Message]);
            if (!EnSerie) await Fenetres.Informer(Langues.F(T.DocVM_LectureEchouee, e.Message));
            return false;
        }
        finally { EnCours = false; }
    }

    /// <summary>Produit le PDF du document et l'ouvre.</summary>
    [RelayCommand(CanExecute = nameof(ClassementLie))]
    private async Task CreerPdf()
    {
        if (await Generer() is { } piece) await Fenetres.OuvrirPiece(piece.Nom);
    }

    /// <summary>Le PDF du document enregistré, produit et joint à sa place (la version d'avant
    /// part). Une facture client provisoire reçoit d'abord son numéro définitif : c'est celui qui
    /// part chez le client. Nul si rien n'a été produit.</summary>
    private async Task<PdfJoint?> Generer()
    {
        if (!await EnregistreeAvantAction(RefusPdfFiche)) return null;
        if (Document.Provisoire && !Donnees.ValiderFacture(Document)) return null;
        try
        {
            Stockage.LirePhotos(Document);
            var photosImprimees = DocumentPdf.PhotosImprimables(Document, out int heicOmises);
            var contenu = ContenuPdf.De(Document, Document.Regle) with { Photos = photosImprimees };
            var (pdf, logoIgnore) = await Task.Run(() => DocumentPdf.Generer(contenu));
            var piece = PdfJointSelectionne = Donnees.JoindrePdfGenere(Document, pdf);
            Photographier();
            OnPropertyChanged(nameof(Titre));
            if (logoIgnore) await Fenetres.Informer(T.Doc_LogoIgnore);
            if (heicOmises > 0) await Fenetres.Informer(Langues.F(T.Photo_HeicOmises, heicOmises));
            return piece;
        }
        catch (Exception e)
        {
            await Fenetres.Informer(Base.Message(e));
            return null;
        }
    }

    /// <summary>Remplace le PDF choisi par un autre fichier du disque, sous le même titre.</summary>
    [RelayCommand(CanExecute = nameof(PdfChoisiModifiable))]
    private async Task ModifierPdf()
    {
        if (PdfJointSelectionne is not { } piece
            || !await Fenetres.Confirmer(Langues.F(T.DocVM_ModifierPdf, piece.Designation), T.Commun_Remplacer)
            || await Fenetres.ChoisirPdf() is not { } chemin)
            return;
        PdfJointSelectionne = Donnees.RemplacerPdf(Document, piece, chemin);
        OnPropertyChanged(nameof(PdfJointExiste));
    }

    /// <summary>Ouvre le PDF choisi, sinon le dernier joint.</summary>
    [RelayCommand]
    private void OuvrirPdf()
    {
        if ((PdfJointSelectionne ?? DernierPdf)?.Nom is { } nom) Fenetres.OuvrirPiece(nom);
    }

    [RelayCommand(CanExecute = nameof(PdfChoisi))]
    private Task EnregistrerPdf() => PdfJointSelectionne?.Nom is { } nom ? Fenetres.EnregistrerPdf(nom) : Task.CompletedTask;

    /// <summary>Retire le PDF choisi après confirmation ; ses constats de lecture partent des notes.</summary>
    [RelayCommand(CanExecute = nameof(PdfChoisiModifiable))]
    private async Task RetirerPdf()
    {
        if (PdfJointSelectionne is not { } piece
            || !await Fenetres.Confirmer(Langues.F(T.DocVM_RetirerPdf, piece.Designation), T.Commun_Retirer))
            return;
        Donnees.RetirerPdf(Document, Document.PiecesJointes, piece);
        ImportPdf.Noter(Document, piece.Nom, []);
        PdfJointSelectionne = null;
        OnPropertyChanged(nameof(PdfJointExiste));
    }

    // ── Envoi ────────────────────────────────────────────────────────────────

    public bool ClientAyantMail => EstClient && !string.IsNullOrWhiteSpace(Tiers?.Email);
    public bool ClientAyantMobile => EstClient && Whatsapp.NumeroInternational(Tiers?.Telephone ?? "") is not null;

    /// <summary>Le PDF qui part : celui choisi, sinon le dernier joint, sinon celui qu'on produit.</summary>
    private async Task<PdfJoint?> PdfAEnvoyer() => PdfJointSelectionne ?? DernierPdf ?? await Generer();

    /// <summary>Envoie le PDF au client par le serveur SMTP de la société, signé par le responsable
    /// choisi dans les réglages.</summary>
    [RelayCommand]
    private async Task EnvoyerEmail()
    {
        if (!await EnregistreeAvantAction(RefusPdfFiche) || !await EnvoiPdf.SmtpPret()) return;
        if (EnvoiPdf.Moi is not { } moi)
        {
            await Fenetres.Informer(T.Env_SansMoi);
            return;
        }
        if (await PdfAEnvoyer() is not { } piece) return;
        var envoi = new EnvoiPdfViewModel(Document, piece.Nom, moi, Tiers?.Email ?? "", LangueClient);
        if (await EnvoiPdf.ParEmail(envoi, await File.ReadAllBytesAsync(Donnees.FichierPieceJointe(piece.Nom))) is { } envoyes)
            await Fenetres.Informer(Langues.F(T.Env_Envoye, string.Join(", ", envoyes)));
    }

    /// <summary>Ouvre WhatsApp sur le numéro du client, le PDF prêt à coller, avec un message dans
    /// sa langue.</summary>
    [RelayCommand]
    private async Task OuvrirWhatsapp()
    {
        if (!await EnregistreeAvantAction(RefusPdfFiche)) return;
        // L'absence de numéro s'annonce avant le PDF : pas la peine de le produire pour rien.
        if (Whatsapp.NumeroInternational(Tiers?.Telephone ?? "") is not { } numero)
        {
            await Fenetres.Informer(T.Wa_SansNumero);
            return;
        }
        if (await PdfAEnvoyer() is not { } piece) return;
        // Sans responsable choisi, le message est signé du seul nom de la société.
        var signature = EnvoiPdf.Moi is { } moi ? moi.Signature + " – " + Donnees.Societe.Nom : Donnees.Societe.Nom;
        var message = string.Format(Langues.Texte(EstFacture ? nameof(T.Wa_MessageFacture) : nameof(T.Wa_MessageDevis), LangueClient),
            Document.Numero, signature);
        await EnvoiPdf.ParWhatsapp(numero, message, Donnees.FichierPieceJointe(piece.Nom), Donnees.NomOrigine(piece.Nom));
    }
}
