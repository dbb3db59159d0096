namespace DalsaLix.Services;

/// <summary>Les fichiers : les sélecteurs du système, les pièces jointes et les relevés en PDF.</summary>
public static partial class Fenetres
{
    private static FilePickerFileType Pdf => FilePickerFileTypes.Pdf;

    /// <summary>Les photos et images qu'on sait lire (converties en PDF à l'import).</summary>
    private static readonly string[] MotifsImages = ["*.jpg", "*.jpeg", "*.png", "*.heic"];

    /// <summary>Le sélecteur de fichiers de la fenêtre active ; ses chemins locaux, vides s'il est annulé.</summary>
    private static async Task<IReadOnlyList<string>> Choisir(string? titre, bool plusieurs, params FilePickerFileType[] types)
    {
        if (Active()?.StorageProvider is not { CanOpen: true } stockage) return [];
        var choisis = await stockage.OpenFilePickerAsync(new FilePickerOpenOptions { Title = titre, AllowMultiple = plusieurs, FileTypeFilter = types });
        return choisis.Select(f => f.TryGetLocalPath()).OfType<string>().ToList();
    }

    /// <summary>Un PDF à joindre ; null si rien n'est choisi.</summary>
    public static async Task<string?> ChoisirPdf() => (await Choisir(T.Fen_ChoisirPdf, false, Pdf)).FirstOrDefault();

    /// <summary>Des PDF à importer, avec les relevés en texte et les images quand on les demande.</summary>
    public static Task<IReadOnlyList<string>> ChoisirPdfs(bool releves, bool images)
        => Choisir(T.Fen_ChoisirPdfs, true, new FilePickerFileType(Pdf.Name)
        {
            Patterns = [.. Pdf.Patterns!, .. releves ? ImportReleves.Extensions.Select(e => "*" + e) : [], .. images ? MotifsImages : []],
        });

    /// <summary>Des photos ; aucune si rien n'est choisi.</summary>
    public static Task<IReadOnlyList<string>> ChoisirPhotos()
        => Choisir(null, true, new FilePickerFileType("Images") { Patterns = MotifsImages, MimeTypes = ["image/*"] });

    /// <summary>Une image (le logo de la société) ; null si rien n'est choisi.</summary>
    public static async Task<string?> ChoisirImage()
        => (await Choisir(null, false, FilePickerFileTypes.ImageAll)).FirstOrDefault();

    /// <summary>Un dossier où exporter (photos, pièces du gestionnaire) ; null si rien n'est choisi.</summary>
    public static async Task<string?> ChoisirDossier()
    {
        if (Active()?.StorageProvider is not { CanPickFolder: true } stockage) return null;
        var choisis = await stockage.OpenFolderPickerAsync(new FolderPickerOpenOptions { Title = T.Exp_ChoisirDossier });
        return choisis.Select(d => d.TryGetLocalPath()).OfType<string>().FirstOrDefault();
    }

    /// <summary>Enregistre une pièce jointe là où l'utilisateur le choisit.</summary>
    public static async Task EnregistrerPdf(string nom)
    {
        if (Active()?.StorageProvider is not { CanSave: true } stockage) return;
        var fichier = await stockage.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            Title = T.Fen_EnregistrerPdf, SuggestedFileName = Path.GetFileName(nom), DefaultExtension = "pdf", FileTypeChoices = [Pdf],
        });
        if (fichier is null) return;
        try
        {
            var octets = await Task.Run(() => Stockage.LirePiece(nom));
            await using var flux = await fichier.OpenWriteAsync();
            await flux.WriteAsync(octets);
        }
        catch (Exception e) { await Informer(Base.Message(e)); }
    }

    /// <summary>Ouvre une pièce jointe avec l'application du système (copiée sur le poste au besoin).</summary>
    public static async Task OuvrirPiece(string nom)
    {
        try { Plateforme.OuvrirFichier(await Task.Run(() => Donnees.FichierPieceJointe(nom))); }
        catch (Exception e) { await Informer(Base.Message(e)); }
    }

    /// <summary>Écrit un PDF dans le dossier temporaire des relevés et l'ouvre.</summary>
    private static void OuvrirCopie(string nom, byte[] pdf)
    {
        var dossier = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "DalsaLix-releves")).FullName;
        var chemin = Path.Combine(dossier, Path.GetFileName(nom));
        File.WriteAllBytes(chemin, pdf);
        Plateforme.OuvrirFichier(chemin);
    }

    /// <summary>Ouvre un relevé importé, tel qu'il a été gardé.</summary>
    public static async Task OuvrirRelevePdf(int id)
    {
        try
        {
            var (nom, pdf) = await Task.Run(() => (Stockage.NomRelevePdf(id), Stockage.LireRelevePdf(id)));
            if (pdf is not null) OuvrirCopie(nom ?? $"releve-{id}.pdf", pdf);
        }
        catch (Exception e) { await Informer(Base.Message(e)); }
    }

    /// <summary>
    /// Montre un mouvement sur son relevé : la page qui le porte, la ligne encadrée de rouge ; le
    /// relevé entier quand sa place n'est pas connue. Rien sans relevé en PDF.
    /// </summary>
    public static async Task VoirSurReleve(MouvementBancaire m)
    {
        if (m.RelevePdfId is not { } id) return;
        try
        {
            if (await Task.Run(() => Stockage.LireRelevePdf(id)) is not { } pdf) return;
            var page = m.RelevePage is { } p && m.ReleveHaut is { } haut
                ? PageDeReleve.Encadrer(pdf, p, (double)haut, m.Compte == MouvementBancaire.CompteCarte)
                : pdf;
            OuvrirCopie($"releve-{id}-{m.Id}.pdf", page);
        }
        catch (Exception e) { await Informer(Base.Message(e)); }
    }

    /// <summary>Le mouvement du relevé où un règlement est pointé ; null s'il ne l'est pas.</summary>
    public static MouvementBancaire? ReleveDe(Reglement r) => r.Releve.FirstOrDefault();

    /// <summary>La feuille de partage du système pour ces fichiers ; faux si elle n'a pas pu s'ouvrir.</summary>
    public static bool PartagerFichiers(IReadOnlyList<string> fichiers)
        => Active() is { } fenetre && PartageMac.Partager(fenetre, fichiers);
}
