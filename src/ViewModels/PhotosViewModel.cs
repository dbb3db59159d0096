using System.Collections.ObjectModel;
using System.IO;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Npgsql;
using T = DalsaLix.T;

namespace DalsaLix.ViewModels;

/// <summary>
/// Panneau de photos d'une commande, d'un chantier ou d'un avoir
/// </summary>
public partial class PhotosViewModel : ObservableObject
{
    /// <summary>Cote des miniatures enregistrées avec chaque photo</summary>
    public const int CoteMiniature = 400;

    /// <summary>
    /// Les panneaux encore affichés, relus quand les photos changent
    /// </summary>
    private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<PhotosViewModel, object> affiches = [];

    /// <summary>
    /// Un changement de photos relit tous les panneaux affichés
    /// </summary>
    static PhotosViewModel() => Donnees.PhotosChangees += () =>
    {
        // The table is copied before iterating, since Relire can lead to Charger registering
        // panels while the loop runs; being weak, it never keeps a closed panel alive.
        foreach (var (vue, _) in affiches.ToList()) vue.Relire();
    };

    private readonly object fiche;
    private readonly bool lectureSeule;

    /// <summary>Toutes les photos liées à la fiche, chargées à la première lecture</summary>
    private List<Photo>? toutes;

    /// <summary>Le nombre tant que <see cref="toutes"/> n'est pas là, pour la carte de la fiche</summary>
    private int? compte;

    private readonly ObservableCollection<Photo> photos = new();

    public PhotosViewModel(object fiche, bool lectureSeule)
    {
        this.fiche = fiche;
        this.lectureSeule = lectureSeule;
        Selection = new();
    }

    private void Relire()
    {
        // Clearing toutes makes the next read of Photos reload from storage, so reloading happens
        // only for panels still being displayed.
        toutes = null;
        compte = null;
        OnPropertyChanged(nameof(Photos));
        OnPropertyChanged(nameof(Nombre));
    }

    /// <summary>Commande, chantier ou avoir</summary>
    public object Fiche => fiche;

    public bool LectureSeule => lectureSeule;

    /// <summary>Les photos sortent sur le document client : le bouton « à tirer » n'a pas de sens ailleurs</summary>
    public bool AvecImprimable => Fiche is Document { Sens: Sens.Client };

    /// <summary>Photos de la fiche ; celles du client en plus si <see cref="Toutes"/></summary>
    public ObservableCollection<Photo> Photos
    {
        get
        {
            if (toutes is null) Charger();
            return photos;
        }
    }

    public ObservableCollection<Photo> Selection { get; }

    /// <summary>Les photos du client avec celles de la fiche</summary>
    [ObservableProperty]
    private bool _toutes = true;

    partial void OnToutesChanged(bool value) => Filtrer();

    /// <summary>
    /// Before the first load, only a count is queried; once toutes is loaded, its size wins, and a
    /// count cached from before is dropped by Relire.
    /// </summary>
    public int Nombre => toutes?.Count ?? (compte ??= Compter());

    private int Compter()
    {
        // Counting registers the panel too, so a card that shows only the number still follows
        // photo changes.
        affiches.AddOrUpdate(this, null);
        try
        {
            return Donnees.EstNeuve(fiche) ? 0 : Stockage.CompterPhotos(Donnees.SocieteId, PhotosFiches.Liees(fiche));
        }
        catch (Exception e) when (e is NpgsqlException or TimeoutException)
        {
            // A database failure shows zero photos rather than breaking the file's card; Charger
            // reports the error when the panel opens.
            return 0;
        }
    }

    /// <summary>
    /// Relit les photos de la fiche et refait la grille
    /// </summary>
    public void Charger()
    {
        // Registering again is harmless: AddOrUpdate keeps a single entry per panel.
        affiches.AddOrUpdate(this, null);
        (Proprietaire proprietaire, int id) propre = PhotosFiches.Propre(fiche);
        try
        {
            toutes = Donnees.EstNeuve(fiche)
                ? new List<Photo>()
                : Stockage.LirePhotos(Donnees.SocieteId, PhotosFiches.Liees(fiche));
        }
        catch (Exception e) when (e is NpgsqlException or TimeoutException)
        {
            toutes = new List<Photo>();
            _ = Fenetres.Informer(Base.Message(e));
        }

        foreach (var photo in toutes)
        {
            // An empty provenance marks a photo of the file itself; the full view then shows the
            // date alone.
            photo.Provenance = photo.Proprietaire == propre.proprietaire && photo.ProprietaireId == propre.id
                ? ""
                : PhotosFiches.Provenance((photo.Proprietaire, photo.ProprietaireId));

            // Le tirage se marque sur la photo mais s'enregistre avec le document
            if (fiche is Document d && d.Sens == Sens.Client)
            {
                photo.Imprimable = d.PhotosImprimees.Contains(photo.Id);
                // Every reload attaches a new handler to freshly read Photo objects, and the
                // handler writes the choice into the document's list, which is saved with the
                // document.
                photo.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName != nameof(Photo.Imprimable)) return;
                    // The Contains check keeps an id from being listed twice when the flag is set
                    // again.
                    if (photo.Imprimable && !d.PhotosImprimees.Contains(photo.Id)) d.PhotosImprimees.Add(photo.Id);
                    else if (!photo.Imprimable) d.PhotosImprimees.Remove(photo.Id);
                };
            }
        }
        Filtrer();
        OnPropertyChanged(nameof(Nombre));
    }

    /// <summary>Photos de la grille : toutes, ou celles de la fiche seule</summary>
    private void Filtrer()
    {
        if (toutes is null) return;
        (Proprietaire proprietaire, int id) propre = PhotosFiches.Propre(fiche);
        photos.Clear();
        // When Toutes is off, only the photos owned by this very file remain, matched on both
        // owner kind and id.
        foreach (var p in toutes.Where(p => Toutes || p.Proprietaire == propre.proprietaire && p.ProprietaireId == propre.id))
            photos.Add(p);
        // The selection is cleared because it may hold photos no longer in the grid.
        Selection.Clear();
    }

    /// <summary>
    /// Ajoute des fichiers sans passer par l'écran de choix, puis relit les photos
    /// </summary>
    /// <returns>Noms des photos laissées de côté</returns>
    public List<string> Ajouter(IReadOnlyList<string> chemins)
    {
        // Charger runs even if Inserer throws, so photos stored before the failure still appear.
        try { return Inserer(chemins); }
        finally { Charger(); }
    }

    /// <summary>
    /// Enregistre les photos avec leur miniature ; les fichiers illisibles sont renvoyés
    /// </summary>
    private List<string> Inserer(IReadOnlyList<string> chemins)
    {
        // A file not yet saved has no id to link to, so every name is returned as set aside.
        if (Donnees.EstNeuve(fiche)) return chemins.Select(Path.GetFileName).OfType<string>().ToList();

        var (proprietaire, id) = PhotosFiches.Propre(fiche);
        var refuses = new List<string>();
        foreach (var chemin in chemins)
        {
            var format = PhotoLigne.Format(chemin);
            // A thumbnail is made only for a recognised format; a file that cannot be reduced is
            // refused instead of being stored without one.
            var miniature = format is not null ? PhotoLigne.Reduire(chemin, CoteMiniature) : null;
            if (format is null || miniature is null) { refuses.Add(Path.GetFileName(chemin)); continue; }
            Stockage.AjouterPhoto(Donnees.SocieteId, proprietaire, id, File.ReadAllBytes(chemin), format, miniature,
                "", PhotoLigne.DatePrise(chemin));
        }
        return refuses;
    }

    [RelayCommand(CanExecute = nameof(Modifiable))]
    private async Task AjouterFichiers(IReadOnlyList<string>? chemins)
    {
        if (Donnees.EstNeuve(fiche))
        {
            await Fenetres.Informer(T.Photo_EnregistrezAvant);
            return;
        }
        // A null list means the command was run without files, so the picker is opened; a picker
        // that is cancelled gives an empty list and stops here.
        chemins ??= await Fenetres.ChoisirPhotos();
        if (chemins.Count == 0) return;

        List<string> refuses;
        // Inserting runs off the UI thread because it reads and reduces every file.
        try { refuses = await Task.Run(() => Inserer(chemins)); }
        catch (Exception e) when (e is NpgsqlException or TimeoutException or IOException)
        {
            await Fenetres.Informer(Base.Message(e));
            return;
        }
        finally { Charger(); }

        if (refuses.Count > 0) await Fenetres.Informer(MessageRefus(refuses));
    }

    /// <summary>
    /// Les HEIC refusés ont leur propre message, séparé de celui des fichiers illisibles
    /// </summary>
    public static string MessageRefus(IReadOnlyList<string> refuses)
    {
        // Example: for ["a.heic", "b.txt"], each list goes on its own line under its own message,
        // and a list that is empty gives no line.
        var heic = refuses.Where(PhotoLigne.HeicNonPris).ToList();
        var autres = refuses.Except(heic).ToList();
        return string.Join("\n", new[]
        {
            (T.Photo_HeicNonPrisEnCharge, heic),
            (T.Photo_Illisible, autres),
        }.Where(g => g.Item2.Count > 0)
         .Select(g => Langues.F(g.Item1, string.Join(", ", g.Item2))));
    }

    public bool PartageDisponible => Plateforme.AvecPartageMac;

    private bool Modifiable() => !lectureSeule;

    /// <returns>Photos écrites</returns>
    public int Exporter(string dossier, IEnumerable<Photo> photos)
    {
        var nb = 0;
        foreach (var photo in photos.ToList())
        {
            // A photo with no original left is skipped and not counted.
            if (Stockage.LireOriginal(photo.Id) is not (var octets, var format)) continue;
            // Date de la prise d'abord, pour l'ordre du dossier
            var nom = $"{photo.PriseLe:yyyyMMdd-HHmmss}-{NomFichier(NomProprietaire(photo))}";
            var chemin = Path.Combine(dossier, nom + "." + PhotoLigne.Extension(format));
            // An existing name gets -2, -3 and so on, so a photo never overwrites a file already
            // in the folder.
            for (var n = 2; File.Exists(chemin); n++) chemin = Path.Combine(dossier, $"{nom}-{n}.{PhotoLigne.Extension(format)}");
            File.WriteAllBytes(chemin, octets);
            nb++;
        }
        return nb;
    }

    /// <summary>
    /// Copies JPEG des photos, pour le partage
    /// </summary>
    /// <returns>Chemins des copies</returns>
    public List<string> CopiesAPartager(IEnumerable<Photo> photos, string dossier)
    {
        var paths = new List<string>();
        foreach (var photo in photos.ToList())
        {
            if (Stockage.LireOriginal(photo.Id) is not (var octets, var format)) continue;
            // int.MaxValue as the size limit keeps the full size and only converts to JPEG, which
            // the share sheet can take.
            if (PhotoLigne.ReduireOctets(octets, format, int.MaxValue) is not { } jpg) continue;
            var nom = $"{photo.PriseLe:yyyyMMdd-HHmmss}-{NomFichier(NomProprietaire(photo))}";
            var chemin = Path.Combine(dossier, nom + ".jpg");
            for (var n = 2; File.Exists(chemin); n++) chemin = Path.Combine(dossier, $"{nom}-{n}.jpg");
            File.WriteAllBytes(chemin, jpg);
            paths.Add(chemin);
        }
        return paths;
    }

    /// <summary>
    /// Partage la sélection, ou toutes les photos, par des copies dans un dossier temporaire
    /// </summary>
    [RelayCommand]
    private async Task Partager()
    {
        var photos = Selection.Count > 0 ? Selection.ToList() : Photos.ToList();
        if (photos.Count == 0) return;

        var dossier = Path.Combine(Path.GetTempPath(), "telvavel-partage");
        try
        {
            // The shared folder is emptied first so copies from an earlier share are not sent
            // again.
            if (Directory.Exists(dossier)) Directory.Delete(dossier, true);
            Directory.CreateDirectory(dossier);
            var paths = await Task.Run(() => CopiesAPartager(photos, dossier));
            if (!Fenetres.PartagerFichiers(paths))
                await Fenetres.Informer(T.Photo_PartageImpossible);
        }
        catch (Exception e) when (e is NpgsqlException or TimeoutException or IOException or UnauthorizedAccessException)
        {
            await Fenetres.Informer(Base.Message(e));
        }
    }

    /// <summary>Nom de l'affaire, du contact, du document ou du chantier de la photo</summary>
    private static string NomProprietaire(Photo p) => p.Proprietaire switch
    {
        Proprietaire.Affaire => Donnees.Affaires.FirstOrDefault(a => a.Id == p.ProprietaireId)?.Libelle,
        Proprietaire.Contact => Donnees.Tiers(p.ProprietaireId)?.ToString(),
        Proprietaire.Document => Donnees.Documents.FirstOrDefault(d => d.Id == p.ProprietaireId)?.Numero,
        _ => Donnees.Chantiers.FirstOrDefault(c => c.Id == p.ProprietaireId)?.Nom,
    } ?? "";

    private static string NomFichier(string nom) =>
        string.Concat(nom.Select(c => Path.GetInvalidFileNameChars().Contains(c) || c == ':' ? '-' : c)).Trim();

    [RelayCommand]
    private async Task Exporter()
    {
        var photos = Selection.Count > 0 ? Selection.ToList() : Photos.ToList();
        if (photos.Count == 0) return;
        var dossier = await Fenetres.ChoisirDossier();
        if (dossier is null) return;
        try
        {
            var nb = await Task.Run(() => Exporter(dossier, photos));
            await Fenetres.Informer(Langues.F(T.Photo_TotalExportees, nb));
        }
        catch (Exception e) when (e is NpgsqlException or TimeoutException or IOException or UnauthorizedAccessException)
        {
            await Fenetres.Informer(Base.Message(e));
        }
    }

    [RelayCommand(CanExecute = nameof(Modifiable))]
    private async Task Supprimer()
    {
        if (Selection.Count == 0) return;
        var photos = Selection.ToList();
        // Les documents qui impriment ces photos sont nommés dans la confirmation
        try
        {
            // Each document name appears once, even if several of the chosen photos are printed in
            // it.
            var imprimees = photos.SelectMany(p => Stockage.DocumentsImprimant(p.Id)).Distinct().ToList();
            var message = Langues.F(T.Photo_ConfirmerSuppression, photos.Count)
                        + (imprimees.Count > 0 ? "\n" + Langues.F(T.Photo_ImprimeeDans, string.Join(", ", imprimees)) : "");
            if (!await Fenetres.Confirmer(message, T.Commun_Supprimer)) return;
            foreach (var p in photos) Stockage.SupprimerPhoto(p.Id);
        }
        catch (Exception e) when (e is NpgsqlException or TimeoutException)
        {
            await Fenetres.Informer(Base.Message(e));
        }
        // Reloading happens even after a failure or a cancel, so the grid matches what storage
        // holds.
        Charger();
    }

    [RelayCommand]
    private async Task Voir(Photo? photo)
    {
        if (photo is null) return;
        try
        {
            if (Stockage.LireOriginal(photo.Id) is not (var octets, var format))
            {
                await Fenetres.Informer(T.Photo_Disparue);
                // The original is gone, most likely deleted elsewhere, so the grid is reloaded to
                // drop the photo.
                Charger();
                return;
            }
            // The full view is capped at 2400; if reduction fails, the thumbnail is shown.
            var vue = new PhotoViewModel(photo, PhotoLigne.ReduireOctets(octets, format, 2400) ?? photo.Miniature, lectureSeule);
            // The annotation is saved only when the window is confirmed and the text has changed,
            // and never in read-only mode.
            if (await Fenetres.VoirPhoto(vue) && !lectureSeule && vue.Annotation != photo.Annotation)
            {
                Stockage.AnnoterPhoto(photo.Id, vue.Annotation);
                photo.Annotation = vue.Annotation;
            }
        }
        catch (Exception e) when (e is NpgsqlException or TimeoutException)
        {
            await Fenetres.Informer(Base.Message(e));
        }
    }
}
