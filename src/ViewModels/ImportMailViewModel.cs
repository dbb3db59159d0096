using Avalonia;
using Avalonia.Input.Platform;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;

namespace DalsaLix.ViewModels;

/// Envoi de fichiers (PDF ou relevés) par email à l'adresse d'import de la
/// société, découpés en lots. Reprendre absorbe les fichiers d'un autre
/// onglet du même genre.
public sealed partial class ImportMailViewModel : ViewModelBase, IRecoitDesFichiers
{
    public const long TailleLot = 15_000_000;

    /// Les types d'import proposés.
    public IReadOnlyList<ChoixType> Types { get; } =
    [
        new(TypeImport.Automatique, T.Imail_TypeAuto),
        new(TypeImport.Impot,       T.Imail_TypeImpot),
        new(TypeImport.CompteCourant, T.Imail_TypeCompteCourant),
        new(TypeImport.Releve,      T.Imail_TypeReleve),
        new(TypeImport.Commande, T.Imail_TypeCommande),
    ];

    [ObservableProperty] public partial TypeImport Type { get; set; }

    public ObservableCollection<Fichier> Fichiers { get; } = [];

    [ObservableProperty] public partial Fichier? Choisi { get; set; }

    // L'adresse d'import, lue en arrière-plan. AdresseEnLecture reste vrai
    // tant que la lecture n'est pas terminée ; sans adresse, pas d'envoi.
    [ObservableProperty, NotifyPropertyChangedFor(nameof(TexteAdresse),
        nameof(SansAdresse)), NotifyCanExecuteChangedFor(nameof(EnvoyerCommand))]
    public partial string? Adresse { get; private set; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(TexteAdresse),
        nameof(SansAdresse))]
    public partial bool AdresseEnLecture { get; private set; } = true;

    public string TexteAdresse =>
        AdresseEnLecture ? T.Imail_AdresseEnLecture : Adresse ?? T.Imail_SansAdresse;

    public bool SansAdresse => !AdresseEnLecture && Adresse is null;

    public ImportMailViewModel()
    {
        // Every change to the list refreshes the derived texts and the send command's
        // availability; without this the Send button would stay in its old state.
        Fichiers.CollectionChanged += (_, _) =>
        {
            OnPropertyChanged(nameof(TitreFichiers));
            OnPropertyChanged(nameof(Resume));
            OnPropertyChanged(nameof(Vide));
            EnvoyerCommand.NotifyCanExecuteChanged();
        };
        // Not awaited, so the constructor returns at once; AdresseEnLecture is cleared in the
        // finally even when the read throws, so the screen never stays in the reading state.
        _ = LireAdresse();
    }

    private async Task LireAdresse()
    {
        try { Adresse = await Task.Run(ImportServeur.Adresse); }
        finally { AdresseEnLecture = false; }
    }

    /// L'expéditeur affiché : l'email de l'utilisateur, sinon celui de la
    /// société.
    public string Expediteur =>
        EnvoiPdf.Moi?.Email is { Length: > 0 } moi ? moi
        : Donnees.Societe.Email is { Length: > 0 } soc ? soc
        : T.Imail_SansExpediteur;

    public string TitreFichiers => Langues.F(T.Imail_Fichiers, Fichiers.Count);

    /// Le résumé dit si le poids impose plusieurs mails.
    public string Resume
    {
        get
        {
            var lots = Lots().Count;
            // A single lot shows no summary, and an empty list gives zero lots, so it stays blank
            // as well.
            return lots > 1 ? Langues.F(T.Imail_Lots, lots) : "";
        }
    }

    public bool Vide => Fichiers.Count == 0;

    public override string Titre => T.Imail_Titre;
    public override string CleOnglet => "banque.importer";

    /// Met dans la liste. Les fichiers non acceptés et les trop gros sont
    /// signalés ; ceux déjà présents sont ignorés.
    public void Ajouter(IReadOnlyList<string> chemins)
    {
        var refuses = new List<string>();
        // Paths are turned by ImportPdf.EnPdf first, so the duplicate and extension checks below
        // work on the converted path, not the one chosen.
        foreach (var chemin in chemins.Select(ImportPdf.EnPdf))
        {
            // A path already in the list is skipped without being reported as refused.
            if (Fichiers.Any(f => f.Chemin == chemin)) continue;
            var ext = Path.GetExtension(chemin).ToLowerInvariant();
            // Hors PDF, seuls les formats de relevé sont acceptés.
            if (ext != ".pdf" && !ImportReleves.Extensions.Contains(ext))
                refuses.Add(Langues.F(T.Imail_NonAccepte, Path.GetFileName(chemin)));
            else if (ext != ".pdf" && !ImportReleves.TexteAutorise)
                refuses.Add($"{Path.GetFileName(chemin)} : {T.Fen_Norma43Coupe}");
            else
            {
                var taille = new FileInfo(chemin).Length;
                // au-delà du plafond, un fichier ne passerait jamais : on le
                // signale au lieu de l'écarter en silence
                if (taille > ImportParEmail.TailleMax)
                    refuses.Add(Langues.F(T.Imail_TropGros, Path.GetFileName(chemin)));
                else Fichiers.Add(new Fichier(chemin, taille));
            }
        }
        if (refuses.Count > 0) Fenetres.Informer(string.Join(Environment.NewLine, refuses));
    }

    public override void Reprendre(ViewModelBase demande)
    {
        // Un onglet sans fichier ne touche pas la liste.
        if (demande is not ImportMailViewModel { Fichiers: { Count: > 0 } } reçu) return;
        // Les fichiers d'un autre type ne se mélangent pas à une liste déjà
        // commencée.
        if (Fichiers.Count > 0 && reçu.Type != Type)
        {
            Fenetres.Informer(Langues.F(T.Imail_AutreType,
                Types.First(t => t.Valeur == Type).Nom));
            return;
        }
        // The type is set before the files are added, so Objet uses the incoming tab's type.
        Type = reçu.Type;
        var chemins = new List<string>();
        chemins.AddRange(reçu.Fichiers.Select(f => f.Chemin));
        Ajouter(chemins);
    }

    [RelayCommand] private async Task AjouterFichiers() =>
        Ajouter(await Fenetres.ChoisirPdfs(true, true));

    [RelayCommand] private void Retirer(Fichier fichier) => Fichiers.Remove(fichier);

    /// Lots d'au plus 15 Mo : un lot peut contenir un seul fichier déjà trop
    /// gros, on le laisse partir seul plutôt que de le refuser.
    public IReadOnlyList<IReadOnlyList<string>> Lots()
    {
        var lots = new List<IReadOnlyList<string>>();
        var lot = new List<string>();
        long taille = 0;
        foreach (var fichier in Fichiers)
        {
            // A file is never left alone outside a lot: the size test only applies once the lot
            // holds something, so a file above 15 MB (up to the 20 MB accepted by Ajouter) goes
            // out as a lot of its own. Example: 9 MB, 8 MB, 18 MB give three lots of one file
            // each; 6 MB, 8 MB, 3 MB give lots {6, 8} and {3}.
            if (lot.Count > 0 && taille + fichier.Octets > TailleLot)
            {
                lots.Add(lot);
                lot = []; taille = 0;
            }
            lot.Add(fichier.Chemin);
            taille += fichier.Octets;
        }
        if (lot.Count > 0) lots.Add(lot);
        return lots;
    }

    /// L'objet du mail : mot-clé du type, code de la société, libellé, puis
    /// le numéro du lot s'il y en a plusieurs.
    public string Objet(int lot, int lots) =>
        string.Join(" ", new[]
        {
            TypesImport.MotCle(Type),
            TypesImport.MotCleSociete(Donnees.SocieteId),
            T.Imail_Objet,
            lots > 1 ? $"({lot}/{lots})" : "",
        }.Where(x => x != ""));

    private bool PeutEnvoyer() => Adresse is not null && Fichiers.Count > 0;

    [RelayCommand(CanExecute = nameof(PeutEnvoyer))]
    private async Task Envoyer()
    {
        var lots = Lots();
        try
        {
            for (var i = 0; i < lots.Count; i++)
            {
                // Lots are opened one after another; the first one that fails stops the loop, and
                // the fallback then covers every lot and every file, including those already
                // opened.
                if (!MailPrepare.Ouvrir(Adresse!, Objet(i + 1, lots.Count),
                        T.Imail_Corps, lots[i]))
                {
                    // Le mail n'a pas pu être préparé : repli avec les objets
                    // de tous les lots et la liste des fichiers.
                    var details = new List<string>();
                    details.AddRange(Enumerable.Range(1, lots.Count)
                        .Select(n => Objet(n, lots.Count)));
                    // The fallback receives the full file list rather than the lots, along with
                    // one subject per lot so the user can rebuild each mail by hand.
                    await MailPrepare.Repli(Adresse!, details,
                        [.. Fichiers.Select(f => f.Chemin)]);
                    return;
                }
            }
        }
        catch (Exception ex) when (ex is System.IO.IOException or UnauthorizedAccessException
            or System.ComponentModel.Win32Exception or FormatException)
        {
            await Fenetres.Informer(Langues.F(T.Imail_Erreur, ex.Message));
        }
    }

    [RelayCommand] private void ImportsRecus()
    {
        var vue = new ImportsEmailViewModel();
        vue.Rafraichir();
        Fenetres.Afficher(vue);
    }

    public record Fichier(string Chemin, long Octets)
    {
        public string Nom => Path.GetFileName(Chemin);
        /// <summary>
        /// Uses decimal megabytes (1 000 000 bytes), matching TailleLot and the 20 MB ceiling.
        /// </summary>
        public string Taille => Langues.F(T.Imail_Mo, (Octets / 1_000_000.0).ToString("N2"));
    }

    public record ChoixType(TypeImport Valeur, string Nom) { public string Nombre => ""; }

    /// Le tableau des fichiers à imprimer, avec leur taille.
    protected override string HtmlImpression() =>
        $"<h1>{Impression.E(Titre)}</h1><p class=discret>{Impression.Date(DateTime.Today)}</p>" +
        Impression.Tableau([T.Iem_Fichier, T.Imail_Taille],
            Fichiers.Select(f => new[] { Impression.E(f.Nom), Impression.E(f.Taille) }));
}
