using DalsaLix.Views;

namespace DalsaLix.Services;

/// <summary>Les feuilles : une question, un message ou un formulaire posé sur la fenêtre active.</summary>
public static partial class Fenetres
{
    /// <summary>
    /// Pose une feuille sur la fenêtre active et attend sa réponse (vrai, faux, ou null pour
    /// Annuler). Dans le shell, elle couvre l'onglet actif ; ailleurs, ou si l'onglet en porte
    /// déjà une, elle vient dans une fenêtre de dialogue.
    /// </summary>
    private static async Task<bool?> Feuille(Func<FeuilleVue> creer, object? contexte, string? titre = null)
    {
        // Une feuille demandée depuis un travail de fond se bâtit sur le fil de l'interface.
        if (!Dispatcher.UIThread.CheckAccess())
            return await Dispatcher.UIThread.InvokeAsync(() => Feuille(creer, contexte, titre));
        var vue = creer();
        if (contexte is not null) vue.DataContext = contexte;
        var fenetre = Active();
        if (fenetre is ShellWindow s && s.Shell.Actif is { Feuille: null } onglet)
        {
            vue.Terminee += reponse => s.Shell.FermerFeuille(onglet, reponse);
            return await s.Shell.MontrerFeuille(onglet, vue) as bool?;
        }
        var dialogue = new FenetreDialogue(vue, titre ?? T.Commun_NomApp);
        if (fenetre is not null) return await dialogue.ShowDialog<bool?>(fenetre);
        // Sans fenêtre (au démarrage), le dialogue s'ouvre seul.
        var fin = new TaskCompletionSource<bool?>();
        vue.Terminee += reponse => fin.TrySetResult(reponse);
        // FenetreDialogue se ferme avant que la réponse n'arrive ici : la fermeture ne compte pour Annuler qu'après elle.
        dialogue.Closed += (_, _) => Dispatcher.UIThread.Post(() => fin.TrySetResult(null));
        dialogue.Show();
        return await fin.Task;
    }

    /// <summary>Un message, fermé par OK.</summary>
    public static Task Informer(string message)
        => Feuille(() => new FeuilleConfirmation(message, T.Commun_OK, false, null!, true), null);

    /// <summary>
    /// Une question : vrai pour le bouton d'action (OK à défaut), faux pour le bouton
    /// <paramref name="non"/> s'il est donné ou pour Annuler (renommé par <paramref name="annuler"/>).
    /// </summary>
    public static async Task<bool> Confirmer(string message, string? bouton = null, string? non = null, string? annuler = null)
        => await Feuille(() => new FeuilleConfirmation(message, bouton ?? T.Commun_OK, true, non!, false, null!, annuler!), null) == true;

    /// <summary>Une question à deux réponses : vrai pour <paramref name="oui"/>, faux pour <paramref name="non"/>, null pour Annuler.</summary>
    public static Task<bool?> Demander(string message, string oui, string non)
        => Feuille(() => new FeuilleConfirmation(message, oui, true, non, false), null);

    /// <summary>La signature d'une affaire ; vrai si elle est validée.</summary>
    public static async Task<bool> Signer(SignatureViewModel vm) => await Feuille(() => new SignatureVue(), vm) == true;

    /// <summary>Le motif de perte d'une affaire ; vrai s'il est validé.</summary>
    public static async Task<bool> Perdre(PerteViewModel vm) => await Feuille(() => new PerteVue(), vm) == true;

    /// <summary>Une saisie de budget de chantier ; vrai si elle est validée.</summary>
    public static async Task<bool> SaisirBudget(SaisieBudgetViewModel vm) => await Feuille(() => new FeuilleBudgetVue(), vm) == true;

    /// <summary>Une hypothèse à ranger dans un scénario ; vrai si elle est validée.</summary>
    public static async Task<bool> AjouterHypothese(AjoutHypotheseViewModel vm) => await Feuille(() => new AjoutHypotheseVue(), vm) == true;

    /// <summary>Le courriel d'envoi d'un PDF ; vrai s'il faut l'envoyer.</summary>
    public static async Task<bool> EnvoyerEmail(EnvoiPdfViewModel vm) => await Feuille(() => new EnvoiPdfVue(), vm) == true;

    /// <summary>Une photo en grand, avec sa légende ; vrai si elle est validée.</summary>
    public static async Task<bool> VoirPhoto(PhotoViewModel vm) => await Feuille(() => new PhotoVue(), vm) == true;

    /// <summary>Pourquoi une ligne de relevé est tenue pour un tiers.</summary>
    public static Task<bool?> Expliquer(PourquoiReleveViewModel vm) => Feuille(() => new PourquoiReleveVue(), vm);

    /// <summary>Les notes des versions, chacune sous son titre ; rien sans notes.</summary>
    private static string Notes(IReadOnlyList<NotesVersion> versions)
        => versions.Count == 0 ? "" : "\n\n" + string.Join("\n\n", versions.Select(v =>
            v.Titre + string.Concat(v.Lignes.Select(l => "\n• " + l))));

    /// <summary>Les nouveautés d'une version, à lire puis fermer.</summary>
    public static Task MontrerNouveautes(NouveautesViewModel vm)
        => Feuille(() => new FeuilleConfirmation($"{vm.Titre}\n{vm.SousTitre}{Notes(vm.Versions)}", vm.Bouton,
            vm.AvecPlusTard, null!, true, null!, T.MAJ_PlusTard), null, vm.Titre);

    /// <summary>
    /// L'avis d'une version plus récente : ses nouveautés (attendues du site quelques secondes au
    /// plus), puis l'installer maintenant ou plus tard.
    /// </summary>
    public static async Task Ouvrir(MiseAJourViewModel vm)
    {
        if (vm.SansNotes)
        {
            var lues = new TaskCompletionSource();
            void Lues(object? _, System.ComponentModel.PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(vm.Versions)) lues.TrySetResult();
            }
            vm.PropertyChanged += Lues;
            await Task.WhenAny(lues.Task, Task.Delay(TimeSpan.FromSeconds(5)));
            vm.PropertyChanged -= Lues;
        }
        if (await Feuille(() => new FeuilleConfirmation($"{vm.Titre}\n{vm.Question}\n{vm.SousTitre}{Notes(vm.Versions)}",
                T.MAJ_InstallerMaintenant, true, null!, true, null!, T.MAJ_PlusTard), null, vm.Titre) == true)
            await vm.InstallerCommand.ExecuteAsync(null);
    }

    /// <summary>
    /// Comment s'ouvrent les liens WhatsApp : le choix retenu du poste, ou demandé (toujours avec
    /// <paramref name="redemander"/>) puis retenu. Null si la question est annulée.
    /// </summary>
    public static async Task<Services.OuvertureWhatsapp?> OuvertureWhatsapp(bool redemander)
    {
        if (!redemander && ReglagesWhatsapp.Choix is { } choix) return choix;
        if (await Demander(T.Wa_OuvrirAvec, T.Wa_Application, T.Wa_Web) is not { } appli) return null;
        var retenu = appli ? Services.OuvertureWhatsapp.Application : Services.OuvertureWhatsapp.Web;
        ReglagesWhatsapp.Choix = retenu;
        return retenu;
    }

    /// <summary>Le bouton qui montre un fichier dans le Finder (l'Explorateur sous Windows).</summary>
    public static Button BoutonFinder(string fichier)
    {
        var bouton = new Button { Content = OperatingSystem.IsWindows() ? T.Commun_VoirFinderWindows : T.Commun_VoirFinder };
        bouton.Click += (_, _) => Plateforme.MontrerDansDossier(fichier);
        return bouton;
    }

    /// <summary>Une opération longue en cours, que l'appelant termine.</summary>
    public sealed class Progression(Action fin)
    {
        /// <summary>Retire la progression de l'écran.</summary>
        public void Terminer() => fin();
    }

    /// <summary>
    /// Montre l'avancement d'une opération longue : sur le shell s'il est la fenêtre active et
    /// libre, sinon dans une fenêtre de dialogue.
    /// </summary>
    public static Progression Progresser(ProgressionViewModel avancement)
    {
        var fenetre = Active();
        if (fenetre is ShellWindow s && !s.Shell.FeuilleOuverte)
        {
            s.Shell.Progression = avancement;
            return new(() => { if (ReferenceEquals(s.Shell.Progression, avancement)) s.Shell.Progression = null; });
        }
        var dialogue = new FenetreDialogue(new ProgressionVue { DataContext = avancement }, avancement.Titre);
        if (fenetre is not null) dialogue.Show(fenetre);
        else dialogue.Show();
        return new(dialogue.Close);
    }
}
