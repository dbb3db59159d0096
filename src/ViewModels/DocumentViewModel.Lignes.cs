using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>Les lignes du document : ouvrages, main-d'œuvre et détail de l'ouvrage choisi, photos ;
/// le budget d'un devis, sa facture, sa traduction.</summary>
public partial class DocumentViewModel
{
    /// <summary>L'ouvrage choisi dans la grille : la main-d'œuvre, le détail et les photos visent celui-là.</summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SupprimerLigneCommand), nameof(AjouterMainOeuvreCommand),
        nameof(AjouterDetailCommand), nameof(AjouterPhotosCommand))]
    private Ligne? ligneSelectionnee;

    private bool LigneChoisie => PeutEcrire && LigneSelectionnee is not null;

    public List<Unite> Unites => [.. Donnees.Unites.OrderBy(u => u.Nom)];
    /// <summary>Les salariés encore présents, pour la main-d'œuvre des ouvrages.</summary>
    public List<Salarie> Salaries => [.. Donnees.Salaries.Where(s => s.EstPresent).OrderBy(s => s.ToString())];

    /// <summary>Un ouvrage neuf prend la catégorie du document, sinon celle de la dernière ligne.</summary>
    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private void AjouterOuvrage()
    {
        var l = new Ligne { CategorieId = Donnees.CategorieNouvelleLigne(Document) };
        Document.Lignes.Add(l);
        LigneSelectionnee = l;
        VerifierModifie();
    }

    [RelayCommand(CanExecute = nameof(LigneChoisie))]
    private void SupprimerLigne()
    {
        if (LigneSelectionnee is not { } l) return;
        Document.Lignes.Remove(l);
        LigneSelectionnee = null;
        VerifierModifie();
    }

    [RelayCommand(CanExecute = nameof(LigneChoisie))]
    private void AjouterMainOeuvre()
    {
        LigneSelectionnee?.MainOeuvre.Add(new LigneMainOeuvre());
        VerifierModifie();
    }

    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private void SupprimerMainOeuvre(LigneMainOeuvre? m)
    {
        if (m is null) return;
        LigneSelectionnee?.MainOeuvre.Remove(m);
        VerifierModifie();
    }

    /// <summary>Un élément de détail neuf prend la catégorie de son ouvrage.</summary>
    [RelayCommand(CanExecute = nameof(LigneChoisie))]
    private void AjouterDetail()
    {
        LigneSelectionnee?.Detail.Add(new LigneDetail { CategorieId = LigneSelectionnee.CategorieId });
        VerifierModifie();
    }

    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private void SupprimerDetail(LigneDetail? d)
    {
        if (d is null) return;
        LigneSelectionnee?.Detail.Remove(d);
        VerifierModifie();
    }

    /// <summary>Photos jointes à l'ouvrage choisi, réduites ; un HEIC que le poste ne lit pas, ou
    /// un fichier illisible, est refusé et nommé. Sans chemins, le sélecteur de photos s'ouvre.</summary>
    [RelayCommand(CanExecute = nameof(LigneChoisie))]
    private async Task AjouterPhotos(IReadOnlyList<string>? chemins)
    {
        if (LigneSelectionnee is not { } ligne) return;
        chemins ??= await Fenetres.ChoisirPhotos();
        var refuses = new List<string>();
        foreach (var chemin in chemins)
        {
            byte[]? octets = null;
            try
            {
                if (!PhotoLigne.HeicNonPris(chemin) && PhotoLigne.Format(chemin) is { } format)
                    octets = PhotoLigne.ReduireOctets(File.ReadAllBytes(chemin), format, PhotoLigne.CoteMax);
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException) { }
            if (octets is null) refuses.Add(Path.GetFileName(chemin));
            else ligne.Photos.Add(octets);
        }
        VerifierModifie();
        if (refuses.Count > 0) await Fenetres.Informer(PhotosViewModel.MessageRefus(refuses));
    }

    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private void RetirerPhoto(byte[]? photo)
    {
        if (photo is null) return;
        LigneSelectionnee?.Photos.Remove(photo);
        VerifierModifie();
    }

    // ── Budget, demandes de prix, photos du document ─────────────────────────

    /// <summary>Le budget d'un devis client, par catégorie, avec la marge de main-d'œuvre.</summary>
    [ObservableProperty] private List<Depenses.LigneBudget> lignesBudget;

    /// <summary>Les demandes de prix de l'affaire du document.</summary>
    [ObservableProperty] private List<DemandePrix> demandesPrix;

    private PhotosViewModel? photos;
    public PhotosViewModel Photos => photos ??= new PhotosViewModel(Document, !PeutEcrire);

    // ── Devis : acceptation, facture ─────────────────────────────────────────

    /// <summary>Un devis client encore ouvert peut être accepté.</summary>
    public bool Acceptable => PeutEcrire && EstDevisClient && Document.EnCours;

    /// <summary>Le devis accepté est enregistré tout de suite : l'enregistrement pose le planning de
    /// son chantier.</summary>
    [RelayCommand(CanExecute = nameof(Acceptable))]
    private async Task AccepterDevis()
    {
        Document.Statut = "Accepté";
        await EnregistrerCommand.ExecuteAsync(null);
        OnPropertyChanged(nameof(Acceptable));
    }

    public bool TransformableEnFacture => PeutEcrire && EstDevisClient;

    /// <summary>La facture du devis enregistré : ses lignes (copiées), ses photos imprimées, son
    /// objet, ses conditions, son chantier et son affaire ; elle s'ouvre dans sa fiche.</summary>
    [RelayCommand(CanExecute = nameof(TransformableEnFacture))]
    private async Task TransformerEnFacture()
    {
        if (!await EnregistreeAvantAction(Refus(T.DocVM_EnregistrezDevis))) return;
        Fenetres.Ouvrir(Donnees.FactureDuDevis(Document), Portee, singleton: false);
    }

    /// <summary>Le refus d'une action qui demande la fiche enregistrée : le message, tant qu'elle est
    /// modifiée ou neuve.</summary>
    private Func<string?> Refus(string message) => () =>
    {
        VerifierModifie();
        return Modifie || Donnees.EstNeuve(Document) ? message : null;
    };

    // ── Traduction ───────────────────────────────────────────────────────────

    /// <summary>Traduit par le serveur (DeepL) dans la langue du client ce qui ne l'est pas encore :
    /// désignations, conditions, objet.</summary>
    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private async Task Traduire()
    {
        var (source, langue) = (Langues.Courante, LangueClient);
        if (source == langue) { await Fenetres.Informer(T.Trad_MemeLangue); return; }
        EtatLecture = T.Trad_EnCours;
        try
        {
            if (!Stockage.SecretDefini(Donnees.SocieteId, Traduction.CleDeepL)) { await Fenetres.Informer(T.Trad_SansCle); return; }
            await Traduction.Traduire(Document, langue, textes => TraductionServeur.Textes(Donnees.SocieteId, textes, source, langue));
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or InvalidOperationException
                                        or System.Text.Json.JsonException or Npgsql.NpgsqlException or TimeoutException)
        { await Fenetres.Informer(Langues.F(T.Trad_EchecSimple, ex.Message)); }
        finally { EtatLecture = ""; }
        VerifierModifie();
    }
}
