using System.Collections;
using System.Windows.Input;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.VisualTree;
using DalsaLix.Views;

namespace DalsaLix.Services;

/// <summary>
/// Les fenêtres du programme : le shell et ses onglets, les fiches dans leur propre fenêtre, les
/// feuilles posées sur la fenêtre active, les menus. Tout ce qui s'ouvre passe par ici.
/// </summary>
public static partial class Fenetres
{
    /// <summary>Le shell de la société ouverte ; null tant qu'aucune société ne l'est.</summary>
    private static ShellWindow? shell;

    /// <summary>Vrai quand ce qui ne se fait qu'une fois par processus est en place.</summary>
    private static bool installe;

    /// <summary>Vrai dès que l'application s'arrête : les fenêtres qui se ferment alors ne
    /// réécrivent plus la session.</summary>
    private static bool enArret;

    private static IClassicDesktopStyleApplicationLifetime? Bureau
        => Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

    /// <summary>Les fenêtres ouvertes de l'application.</summary>
    private static IReadOnlyList<Window> Ouvertes() => Bureau?.Windows ?? [];

    /// <summary>Les fiches dans leur propre fenêtre.</summary>
    private static IEnumerable<FicheWindow> Autonomes() => Ouvertes().OfType<FicheWindow>();

    /// <summary>Les ViewModels affichés : les onglets du shell, puis les fenêtres autonomes.</summary>
    private static IEnumerable<ViewModelBase> VuesOuvertes()
        => (shell?.Shell.Onglets.Select(o => o.Vm) ?? [])
            .Concat(Autonomes().Select(w => w.DataContext).OfType<ViewModelBase>());

    /// <summary>La fenêtre active ; à défaut le shell, ou la première fenêtre visible.</summary>
    public static Window? Active()
        => Ouvertes().FirstOrDefault(w => w.IsActive)
           ?? (shell is { IsVisible: true } ? shell : Ouvertes().FirstOrDefault(w => w.IsVisible));

    /// <summary>La fenêtre que montre l'aide d'écran à distance : celle où l'on travaille.</summary>
    public static TopLevel? Partagee() => Active() ?? shell;

    // ── Le shell ──────────────────────────────────────────────

    /// <summary>Le shell, bâti à la première demande avec les rubriques du moment, puis montré.</summary>
    private static ShellWindow Shell()
    {
        if (!installe)
        {
            installe = true;
            RegistreVues.Enregistrer();
            if (Bureau is { } bureau) bureau.ShutdownRequested += (_, _) => { RetenirSession(); enArret = true; };
            // Un import reçu par courriel s'annonce aussitôt par son compte rendu.
            Donnees.ImportsEmail += () => Dispatcher.UIThread.Post(() => Afficher(new ImportsEmailViewModel()));
            // La mise à jour se cherche à l'ouverture, puis toutes les 30 minutes ; ses feuilles
            // attendent que l'écran de connexion ait cédé la place au shell.
            MiseAJour.Surveiller();
            Dispatcher.UIThread.Post(() => _ = MiseAJour.AuLancement());
        }
        if (shell is null)
        {
            var nouveau = shell = new ShellWindow(new ShellViewModel(), RubriquesMenu());
            NativeMenu.SetMenu(nouveau, Menu(nouveau));
            // Sous Linux, sans menu global qui l'exporte, la barre du shell porte ce menu.
            if (OperatingSystem.IsLinux()) nouveau.MontrerBarreMenus();
            nouveau.Shell.Onglets.CollectionChanged += (_, _) => RetenirSession();
            nouveau.Closed += (_, _) => { if (shell == nouveau) shell = null; };
            if (Bureau is { } bureau) bureau.MainWindow = nouveau;
        }
        if (!shell.IsVisible) shell.Show();
        return shell;
    }

    /// <summary>Montre le ViewModel dans un onglet du shell (ramené devant s'il y est déjà).</summary>
    public static Window? Afficher(ViewModelBase vm)
    {
        var s = Shell();
        s.Shell.Ouvrir(vm);
        s.Activate();
        return s;
    }

    /// <summary>Montre le ViewModel dans sa propre fenêtre ; null s'il n'a pas de vue.</summary>
    public static Window? AfficherEnFenetre(ViewModelBase vm)
    {
        if (RegistreVues.Creer(vm) is not { } vue) return null;
        var fenetre = new FenetreEcran(vue) { DataContext = vm };
        fenetre.Opened += (_, _) => RetenirSession();
        fenetre.Closed += (_, _) => RetenirSession();
        fenetre.Show();
        return fenetre;
    }

    /// <summary>Une page du menu, marquée de son entrée pour que la barre l'éclaire.</summary>
    private static void AfficherDepuis(string cle, ViewModelBase vm)
    {
        var s = Shell();
        s.Shell.EntreeEnCours = cle;
        try { Afficher(vm); }
        finally { s.Shell.EntreeEnCours = null; }
    }

    /// <summary>
    /// Ouvre la fiche d'un élément (ou de la ligne qui le porte) dans un onglet du shell, ou, avec
    /// <paramref name="singleton"/>, dans une fenêtre à elle seule, ramenée devant si elle est déjà
    /// ouverte. La portée borne les fiches voisines que la navigation parcourt. Renvoie la fenêtre
    /// qui la montre ; null si l'élément n'a pas de fiche.
    /// </summary>
    public static Window? Ouvrir(object? fiche, Func<object, bool>? portee = null, bool singleton = false)
    {
        if (fiche is ViewModelBase pret) return singleton ? AfficherEnFenetre(pret) : Afficher(pret);
        if (Modele(fiche) is not { } modele) return null;
        if (singleton && Autonomes().FirstOrDefault(w => (w.DataContext as ViewModelBase)?.Element == modele) is { } deja)
        {
            deja.Activate();
            return deja;
        }
        if (VueModele(modele) is not { } vm) return null;
        vm.FiltreVoisins = portee;
        vm.Voisins = Voisins(modele, portee);
        return singleton ? AfficherEnFenetre(vm) : Afficher(vm);
    }

    /// <summary>
    /// Les fiches voisines, dans l'ordre de la grille de la fenêtre active qui porte la fiche :
    /// celles de même genre que la portée retient. Null sans grille qui la porte.
    /// </summary>
    private static IReadOnlyList<object>? Voisins(object fiche, Func<object, bool>? portee)
    {
        if (Active() is not { } fenetre) return null;
        foreach (var grille in fenetre.GetVisualDescendants().OfType<DataGrid>().Where(g => g.IsEffectivelyVisible))
        {
            // La vue de la grille suit son tri ; sans elle, l'ordre de la source.
            var lignes = (grille.CollectionView as IEnumerable ?? grille.ItemsSource)?.Cast<object>()
                .Select(Modele).OfType<object>()
                .Where(o => o.GetType() == fiche.GetType() && (portee?.Invoke(o) ?? true)).Distinct().ToList();
            if (lignes is not null && lignes.Contains(fiche)) return lignes;
        }
        return null;
    }

    /// <summary>Remplace, là où il s'affiche, un ViewModel par la fiche voisine (Précédent / Suivant).</summary>
    public static void Remplacer(ViewModelBase actuel, object voisin)
    {
        if (VueModele(voisin) is not { } vm) return;
        vm.Voisins = actuel.Voisins;
        vm.FiltreVoisins = actuel.FiltreVoisins;
        if (shell?.Shell.Remplacer(actuel, vm) != true)
        {
            // Hors du shell : la fiche voisine s'ouvre dans sa propre fenêtre, à la place de celle-ci.
            if (Autonomes().FirstOrDefault(w => w.DataContext == actuel) is not { } fenetre || AfficherEnFenetre(vm) is not { } voisine) return;
            (voisine.Position, voisine.Width, voisine.Height, voisine.WindowState) = (fenetre.Position, fenetre.Width, fenetre.Height, fenetre.WindowState);
            fenetre.DataContext = null;
            fenetre.Close();
        }
        actuel.Ferme();
    }

    /// <summary>
    /// Ouvre une fiche neuve dans sa propre fenêtre ; quand elle est enregistrée, l'appelant la
    /// reçoit (pour la reprendre dans sa liste).
    /// </summary>
    public static void Creer<T>(T nouveau, Action<T> apres) where T : class
    {
        void Enregistre(IReadOnlyCollection<object> fiches)
        {
            if (!fiches.Contains(nouveau)) return;
            Donnees.Enregistre -= Enregistre;
            apres(nouveau);
        }
        if (Ouvrir(nouveau, null, true) is not FicheWindow fenetre) return;
        Donnees.Enregistre += Enregistre;
        fenetre.Closed += (_, _) => Donnees.Enregistre -= Enregistre;
    }

    /// <summary>Ferme, sans question, les onglets et les fenêtres qui montrent cet élément.</summary>
    public static void FermerFiches(object element)
    {
        object[] fiches = [element];
        shell?.Shell.FermerLesFiches(vm => vm.Concerne(fiches));
        foreach (var fenetre in Autonomes().Where(w => (w.DataContext as ViewModelBase)?.Concerne(fiches) == true).ToList())
            FermerSansQuestion(fenetre);
    }

    /// <summary>Une fenêtre autonome fermée sans contrôle de sortie : elle n'a plus de fiche à garder.</summary>
    private static void FermerSansQuestion(Window fenetre)
    {
        var vm = fenetre.DataContext as ViewModelBase;
        fenetre.DataContext = null;
        fenetre.Close();
        vm?.Ferme();
    }

    /// <summary>Vrai quand une vue ouverte porte cet élément avec des modifications non enregistrées.</summary>
    public static bool EnModification(object fiche)
    {
        if (!Dispatcher.UIThread.CheckAccess()) return Dispatcher.UIThread.Invoke(() => EnModification(fiche));
        object[] fiches = [fiche];
        return VuesOuvertes().Where(vm => vm.Concerne(fiches)).Any(vm => { vm.VerifierModifie(); return vm.Modifie; });
    }

    /// <summary>Vrai quand une vue ouverte montre cet élément.</summary>
    public static bool Affichee(object fiche)
    {
        if (!Dispatcher.UIThread.CheckAccess()) return Dispatcher.UIThread.Invoke(() => Affichee(fiche));
        object[] fiches = [fiche];
        return VuesOuvertes().Any(vm => vm.Concerne(fiches) || vm.Element == fiche);
    }

    /// <summary>
    /// Propose d'enregistrer ou d'abandonner les fiches modifiées (onglets, puis fenêtres) avant
    /// l'action ; rien ne se fait si l'utilisateur annule ou si un enregistrement échoue.
    /// </summary>
    public static async Task Proteger(Func<Task> action)
    {
        if (shell is { } s && !await s.Shell.ControlerModifications([.. s.Shell.Onglets])) return;
        foreach (var vm in Autonomes().Select(w => w.DataContext).OfType<ViewModelBase>().ToList())
            if (!await vm.PeutFermer()) return;
        await action();
    }

    // ── Fiches et modèles ─────────────────────────────────────

    /// <summary>La fiche de chaque genre d'élément.</summary>
    private static readonly Dictionary<Type, Func<object, ViewModelBase>> Fiches = new()
    {
        [typeof(Tiers)] = o => new TiersViewModel((Tiers)o),
        [typeof(Document)] = o => new DocumentViewModel((Document)o),
        [typeof(Reglement)] = o => new ReglementViewModel((Reglement)o),
        [typeof(Commande)] = o => new CommandeViewModel((Commande)o),
        [typeof(Salarie)] = o => new SalarieViewModel((Salarie)o),
        [typeof(BulletinSalaire)] = o => new BulletinViewModel((BulletinSalaire)o),
        [typeof(Categorie)] = o => new CategorieViewModel((Categorie)o),
        [typeof(Chantier)] = o => new ChantierViewModel((Chantier)o),
        [typeof(Responsable)] = o => new ResponsableViewModel((Responsable)o),
        [typeof(OrigineContact)] = o => new OrigineViewModel((OrigineContact)o),
        [typeof(Scenario)] = o => new ScenarioViewModel((Scenario)o),
        [typeof(Unite)] = o => new UniteViewModel((Unite)o),
        [typeof(CorpsMetier)] = o => new CorpsMetierViewModel((CorpsMetier)o),
        [typeof(DemandePrix)] = o => new DemandePrixViewModel((DemandePrix)o),
        [typeof(Affaire)] = o => new AffaireViewModel((Affaire)o),
        [typeof(NoteSuivi)] = o => new NoteSuiviViewModel((NoteSuivi)o),
        [typeof(Absence)] = o => new AbsenceViewModel((Absence)o),
        [typeof(Planning)] = o => new PlanningBarreViewModel((Planning)o),
        [typeof(Impot)] = o => new ImpotViewModel((Impot)o),
        [typeof(LigneCompteCourant)] = o => new LigneCompteCourantViewModel((LigneCompteCourant)o),
        // Un mouvement bancaire se montre parmi tous ceux de la banque, choisi.
        [typeof(MouvementBancaire)] = o => new BanqueViewModel { Vue = "Tous", Selection = (MouvementBancaire)o },
    };

    /// <summary>La fiche d'un élément (ou de la ligne qui le porte) ; null s'il n'en a pas.</summary>
    public static ViewModelBase? VueModele(object? element)
        => Modele(element) is { } modele && Fiches.TryGetValue(modele.GetType(), out var fiche) ? fiche(modele) : null;

    /// <summary>L'élément que porte une ligne de grille ; la ligne elle-même si elle n'en porte pas.</summary>
    public static object? Modele(object? ligne) => ligne switch
    {
        LigneFiche l => l.Fiche,
        ResultatRecherche r => r.Fiche,
        ExportGestor.Incidence i => i.Objet,
        LigneAReclamer l => l.Element,
        CompteCourant.Ligne l => l.Element,
        TableauDeBord.Ligne l => l.Element,
        TableauDeBord.MargeChantier m => m.Chantier,
        Tresorerie.MouvementPrevu m => m.Element,
        ImportsEmailViewModel.Ligne l => l.Fiche,
        LigneRepartition l => l.Fiche,
        ImportPdf.Resultat r => r.Fiche,
        _ => ligne,
    };

    /// <summary>Le module sans lequel un élément ne se montre pas ; null s'il n'en dépend d'aucun.</summary>
    private static Module? ModuleDe(object modele) => modele switch
    {
        Salarie or BulletinSalaire or Absence => Module.Salaries,
        Chantier or Planning => Module.Chantiers,
        Affaire or OrigineContact => Module.Crm,
        Commande or DemandePrix or CorpsMetier => Module.Fournisseurs,
        Impot or LigneCompteCourant or MouvementBancaire or Scenario => Module.Banque,
        Document d => d.Sens == Sens.Client ? Module.Clients : Module.Fournisseurs,
        _ => null,
    };

    /// <summary>Vrai quand l'élément a une fiche que les modules ouverts laissent voir.</summary>
    public static bool PeutVoir(object? fiche)
        => Modele(fiche) is { } modele && Fiches.ContainsKey(modele.GetType())
           && (ModuleDe(modele) is not { } module || Modules.Ouvert(module));

    /// <summary>Ouvre la fiche de l'élément donné en paramètre (le bouton œil).</summary>
    public static ICommand VoirCommand { get; } = new RelayCommand<object?>(o => Ouvrir(o), PeutVoir);

    /// <summary>
    /// Vrai quand les modules ouverts permettent la vue : l'entrée du menu qui la donne, et le
    /// module de l'élément qu'elle montre.
    /// </summary>
    public static bool Autorise(ViewModelBase vm)
        => (CleMenu(vm) is not { } cle || Modules.Visible(cle))
           && (vm.Element is not { } element || ModuleDe(element) is not { } module || Modules.Ouvert(module));

    /// <summary>Le tiers d'un élément ; null s'il n'en a pas.</summary>
    public static int? TiersDe(object? element) => Modele(element) switch
    {
        Tiers t => t.Id,
        Document d => d.TiersId,
        Commande c => c.TiersId,
        Reglement r => r.SalarieId is null ? r.TiersId : null,
        Affaire a => a.TiersId,
        NoteSuivi n => n.TiersId,
        DemandePrix p => p.TiersId,
        MouvementBancaire m => m.TiersId,
        _ => null,
    };

    /// <summary>Le salarié d'un élément ; null s'il n'en a pas.</summary>
    public static int? SalarieDe(object? element) => Modele(element) switch
    {
        Salarie s => s.Id,
        BulletinSalaire b => b.SalarieId,
        Reglement r => r.SalarieId,
        Absence a => a.SalarieId,
        Planning p => p.SalarieId,
        _ => null,
    };

    // ── Écrans ────────────────────────────────────────────────

    /// <summary>La recherche globale, dans son onglet.</summary>
    public static void Rechercher() => Afficher(new RechercheViewModel());

    /// <summary>Les réglages du poste, en feuille.</summary>
    public static Task AfficherReglages() => Feuille(() => new ReglagesVue(), new ReglagesViewModel());

    /// <summary>Le planning se redessine à chaque changement des données tant qu'il est affiché.</summary>
    public static void BrancherPlanning(GanttPlanning gantt)
    {
        void Redessiner() => Dispatcher.UIThread.Post(gantt.InvalidateVisual);
        void Enregistre(IReadOnlyCollection<object> _) => Redessiner();
        gantt.AttachedToVisualTree += (_, _) => { Donnees.Modifie += Redessiner; Donnees.Enregistre += Enregistre; };
        gantt.DetachedFromVisualTree += (_, _) => { Donnees.Modifie -= Redessiner; Donnees.Enregistre -= Enregistre; };
    }

    // ── Session et société ────────────────────────────────────

    /// <summary>Retient les fenêtres ouvertes de la société, pour les rouvrir à son retour.</summary>
    private static void RetenirSession()
    {
        if (!enArret && shell is not null && Donnees.SocieteId != 0)
            SessionFenetres.Enregistrer(Ouvertes(), Donnees.SocieteId);
    }

    /// <summary>
    /// La société vient d'être ouverte : ce qui montrait l'ancienne se ferme, la barre se refait et
    /// la session de la nouvelle revient.
    /// </summary>
    private static void SocieteOuverte()
    {
        // Lue avant les fermetures, qui retiennent la session sous le numéro de la nouvelle société.
        var sessions = SessionFenetres.Lire();
        foreach (var fenetre in Autonomes().ToList()) FermerSansQuestion(fenetre);
        var s = Shell();
        s.Shell.FermerLesFiches(_ => true);
        s.Menus(RubriquesMenu());
        s.Activate();
        if (sessions.TryGetValue(Donnees.SocieteId, out var entrees))
            SessionFenetres.Restaurer(entrees);
        RetenirSession();
    }

    /// <summary>L'écran de connexion ; la société ouverte, il cède la place au shell (le démarrage
    /// de l'application passe aussi par lui).</summary>
    internal static ConnexionWindow Connexion(ConnexionViewModel vm)
    {
        var fenetre = new ConnexionWindow { DataContext = vm };
        vm.Ouverte += () =>
        {
            SocieteOuverte();
            fenetre.Close();
        };
        return fenetre;
    }

    /// <summary>Ouvre une autre société choisie parmi celles du compte.</summary>
    public static async Task ChangerDeSociete()
    {
        List<Societe> societes;
        try { societes = await Task.Run(Base.Societes); }
        catch (Exception e) { await Informer(Base.Message(e)); return; }
        RetenirSession();
        var fenetre = Connexion(new ConnexionViewModel(societes));
        if (shell is { IsVisible: true } s) await fenetre.ShowDialog(s);
        else fenetre.Show();
    }

    /// <summary>Ouvre directement la société donnée.</summary>
    public static async Task ChangerDeSociete(Societe societe)
    {
        RetenirSession();
        var vm = new ConnexionViewModel([societe]);
        vm.Ouverte += SocieteOuverte;
        await vm.OuvrirCommand.ExecuteAsync(null);
        if (vm.Erreur != "") await Informer(vm.Erreur);
    }

    /// <summary>
    /// Quitte le compte : la session est retenue, le poste ne se reconnectera plus tout seul, et
    /// l'écran de connexion remplace le shell et les fiches.
    /// </summary>
    public static Task SeDeconnecter()
    {
        RetenirSession();
        Ecoute.Arreter();
        CompteMemorise.Deconnecter();
        var connexion = Connexion(new ConnexionViewModel());
        if (Bureau is { } bureau) bureau.MainWindow = connexion;
        connexion.Show();
        foreach (var fenetre in Autonomes().ToList()) FermerSansQuestion(fenetre);
        if (shell is { } s)
        {
            shell = null;
            s.Shell.FermerLesFiches(_ => true);
            s.FermerSansControle();
        }
        return Task.CompletedTask;
    }

    /// <summary>Quitte l'application.</summary>
    internal static Task Quitter()
    {
        Bureau?.TryShutdown();
        return Task.CompletedTask;
    }
}
