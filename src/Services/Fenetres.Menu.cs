using Avalonia.Input;
using DalsaLix.Views;

namespace DalsaLix.Services;

/// <summary>
/// Les menus : les rubriques de la barre latérale du shell et leurs entrées, gardées par les
/// modules ouverts (Modules.DeCle), et le menu de l'application (la barre de menus de macOS, le
/// menu d'aide ailleurs).
/// </summary>
public static partial class Fenetres
{
    /// <summary>Une rubrique de la barre latérale : sa clé, son titre, son icône et ses entrées (Menu).</summary>
    public sealed class RubriqueMenu : NativeMenuItem
    {
        public RubriqueMenu(string cle, string header) : base(header)
        {
            Cle = cle;
            Menu = new NativeMenu();
        }

        /// <summary>Le premier niveau des clés de ses entrées (« clients » pour « clients.devis »).</summary>
        public string Cle { get; }

        /// <summary>La clé de l'icône dans les ressources de l'application.</summary>
        public string? Icone { get; init; }
    }

    /// <summary>Une entrée de menu : son libellé, ce qu'elle ouvre, et pour la barre sa clé, son icône et son compteur.</summary>
    public sealed class EntreeMenu : NativeMenuItem
    {
        public EntreeMenu(string header, Action action) : base(header)
        {
            Action = action;
            Click += (_, _) => Action?.Invoke();
        }

        public Action? Action { get; }

        /// <summary>La clé de l'entrée (« clients.devis ») : la barre éclaire celle de l'onglet actif.</summary>
        public string? Cle { get; init; }

        /// <summary>La clé de l'icône dans les ressources de l'application.</summary>
        public string? Icone { get; init; }

        /// <summary>Le nombre à montrer en pastille ; rien sans compteur.</summary>
        public Func<int>? Compteur { get; init; }
    }

    /// <summary>Une entrée qui montre une page dans le shell.</summary>
    private static EntreeMenu Page(string cle, string libelle, string? icone, Func<ViewModelBase> vue, Func<int>? compteur = null)
        => new(libelle, () => AfficherDepuis(cle, vue())) { Cle = cle, Icone = icone, Compteur = compteur };

    /// <summary>Une entrée qui mène une action (un import, une feuille).</summary>
    private static EntreeMenu Faire(string cle, string libelle, string? icone, Func<Task> action)
        => new(libelle, () => _ = action()) { Cle = cle, Icone = icone };

    /// <summary>Une rubrique, avec celles de ses entrées que les modules ouverts laissent voir.</summary>
    private static RubriqueMenu Rubrique(string cle, string titre, string icone, params EntreeMenu[] entrees)
    {
        var rubrique = new RubriqueMenu(cle, titre) { Icone = icone };
        foreach (var entree in entrees.Where(e => Modules.Visible(e.Cle!))) rubrique.Menu!.Items.Add(entree);
        return rubrique;
    }

    /// <summary>Les rubriques de la barre latérale, selon les modules ouverts. L'accueil (le tableau de bord) se pose en tête de la barre.</summary>
    public static IReadOnlyList<RubriqueMenu> RubriquesMenu() =>
    [
        Rubrique("clients", Sens.Client.Pluriel(), "IconeClients",
            Page("clients.devis", T.Menu_ListeDevisClients, "IconeFacture", () => new DevisClientsViewModel()),
            Page("clients.tiers", T.Menu_ListeTiers, "IconeListe", () => new ListesViewModel(Sens.Client)),
            Page("clients.chantiers", T.Menu_ListeChantiers, "IconeChantier", () => new ChantiersViewModel()),
            Page("clients.planning", T.Menu_PlanningChantiers, "IconePlanning", () => new PlanningFenetreViewModel(true)),
            Faire("clients.importerdevis", T.Menu_ImporterDevis, "IconeTelecharger", ChoisirDevis)),
        Rubrique("crm", "CRM", "IconeCrm",
            Page("crm.affaires", T.Aff_Pluriel, "IconeAffaire", () => new AffairesViewModel()),
            Page("crm.mesactions", T.Menu_MesActions, "IconeCoche", () => new ActionsEnAttenteViewModel(true)),
            Page("crm.toutesactions", T.Menu_ToutesActions, "IconeListe", () => new ActionsEnAttenteViewModel(false)),
            Page("crm.contacts", T.Imp_Contacts, "IconeUtilisateur", () => new ContactsViewModel()),
            Page("crm.responsables", T.Menu_Responsables, "IconeUtilisateur", () => new ResponsablesViewModel()),
            Page("crm.origines", T.Menu_Origines, "IconeListe", () => new OriginesViewModel()),
            Page("crm.demandesprix", T.Menu_DemandesPrix, "IconeEmail", () => new DemandesPrixViewModel())),
        Rubrique("fournisseurs", Sens.Fournisseur.Pluriel(), "IconeFournisseurs",
            Page("fournisseurs.tiers", T.Menu_ListeTiers, "IconeListe", () => new ListesViewModel(Sens.Fournisseur)),
            Page("fournisseurs.commandes", T.Menu_ListeCommandes, "IconeCommande", () => new CommandesFournisseursViewModel()),
            Page("fournisseurs.factures", T.Menu_ListeFactures, "IconeFacture", () => new FacturesFournisseursViewModel()),
            Page("fournisseurs.areclamer", T.Menu_FacturesAReclamer, "IconeEmail", () => new FacturesAReclamerViewModel(),
                () => Donnees.FacturesAReclamer().Count),
            Page("fournisseurs.areclamerpaye", T.Menu_FacturesAReclamerPaye, "IconeListe", () => new FacturesAReclamerListeViewModel()),
            Faire("fournisseurs.importer", T.Menu_ImporterDepenses, "IconeTelecharger", ChoisirDepenses),
            Page("fournisseurs.categories", T.Menu_Categories, "IconeListe", () => new CategoriesViewModel()),
            Page("fournisseurs.corpsmetier", T.Menu_CorpsMetier, "IconeListe", () => new CorpsMetiersViewModel()),
            Page("fournisseurs.unites", T.Menu_Unites, "IconeListe", () => new UnitesViewModel())),
        Rubrique("salaries", T.Rch_Salaries, "IconeSalaries",
            Page("salaries.liste", T.Menu_ListeSalaries, "IconeUtilisateur", () => new SalariesViewModel()),
            Page("salaries.planning", T.Menu_PlanningSalaries, "IconePlanning", () => new PlanningFenetreViewModel(false)),
            Page("salaries.bulletinserreur", T.Menu_BulletinsErreur, "IconePdf", () => new BulletinsErreursViewModel()),
            Faire("salaries.sociales", T.Menu_RattraperSociales, "IconeControle", () => { RattraperSociales(); return Task.CompletedTask; })),
        Rubrique("banque", T.Imp_Banque, "IconeBanque",
            Page("banque.comptes", T.Menu_Banque, "IconeBanque", () => new BanqueViewModel(),
                () => Donnees.Mouvements.Count(m => m.ResteAAffecter > 0.01m && m.Classement == "")),
            Page("banque.importer", T.Menu_ImporterParMail, "IconeTelecharger", () => new ImportMailViewModel()),
            Faire("banque.releves", T.Menu_Releves, "IconeOuvrir", ChoisirReleves),
            Page("banque.relevesimportes", T.Menu_RelevesImportes, "IconePdf", () => new RelevesImportesViewModel()),
            Page("banque.rapprochement", T.Menu_RapprochementManuel, "IconeCoche", () => new RapprochementViewModel()),
            Page("banque.impots", T.Menu_Impots, "IconeFacture", () => new ImpotsViewModel()),
            Page("banque.frais", T.Menu_Frais, "IconeFacture", () => new ImpotsViewModel(true)),
            Page("banque.comptecourant", T.Menu_CompteCourant, "IconeUtilisateur", () => new CompteCourantViewModel())),
        Rubrique("outils", T.Menu_Outils, "IconeOutils",
            Page("outils.tresorerie", T.Menu_Tresorerie, "IconeTresorerie", () => new TresorerieViewModel()),
            Page("outils.scenarios", T.Menu_Scenarios, "IconeListe", () => new ScenariosViewModel()),
            Faire("outils.affectations", T.Menu_Affectations, "IconeChantier", () => Feuille(() => new AffectationsVue(), new AffectationsViewModel())),
            Faire("outils.joursferies", T.Menu_JoursFeries, "IconePlanning", JoursFeries),
            Page("outils.exportgestor", T.Menu_ExporterGestor, "IconeTelecharger", () => new ExportGestorViewModel()),
            Faire("outils.supprimergestor", T.Menu_SupprimerGestor, "IconeSupprimer", SupprimerGestor),
            Page("accueil", T.Menu_TableauDeBord, "IconeAccueil", () => new TableauDeBordViewModel())),
    ];

    /// <summary>Les jours fériés : la liste revue dans la feuille entre dans la fiche de la société
    /// quand la feuille est enregistrée.</summary>
    private static async Task JoursFeries()
    {
        var feries = new JoursFeriesViewModel();
        if (await Feuille(() => new JoursFeriesVue(), feries) != true || feries.Texte == Donnees.Societe.JoursFeries) return;
        Donnees.Societe.JoursFeries = feries.Texte;
        Donnees.EnregistrerOuAnnuler(Donnees.Societe);
    }

    /// <summary>L'entrée du menu qui donne une page de liste ; null pour une fiche.</summary>
    private static string? CleMenu(ViewModelBase vm) => vm switch
    {
        DevisClientsViewModel => "clients.devis",
        ListesViewModel l => l.Sens == Sens.Client ? "clients.tiers" : "fournisseurs.tiers",
        ChantiersViewModel => "clients.chantiers",
        PlanningFenetreViewModel p => p.Planning.ParChantiers ? "clients.planning" : "salaries.planning",
        AffairesViewModel => "crm.affaires",
        ActionsEnAttenteViewModel a => a.Miennes ? "crm.mesactions" : "crm.toutesactions",
        ContactsViewModel => "crm.contacts",
        ResponsablesViewModel => "crm.responsables",
        OriginesViewModel => "crm.origines",
        DemandesPrixViewModel => "crm.demandesprix",
        CommandesFournisseursViewModel => "fournisseurs.commandes",
        FacturesFournisseursViewModel => "fournisseurs.factures",
        FacturesAReclamerViewModel => "fournisseurs.areclamer",
        FacturesAReclamerListeViewModel => "fournisseurs.areclamerpaye",
        CategoriesViewModel => "fournisseurs.categories",
        CorpsMetiersViewModel => "fournisseurs.corpsmetier",
        UnitesViewModel => "fournisseurs.unites",
        SalariesViewModel => "salaries.liste",
        BulletinsErreursViewModel => "salaries.bulletinserreur",
        BanqueViewModel => "banque.comptes",
        ImportMailViewModel => "banque.importer",
        RelevesImportesViewModel => "banque.relevesimportes",
        RapprochementViewModel => "banque.rapprochement",
        ImpotsViewModel i => i.CleOnglet,
        CompteCourantViewModel => "banque.comptecourant",
        TresorerieViewModel => "outils.tresorerie",
        ScenariosViewModel => "outils.scenarios",
        ExportGestorViewModel => "outils.exportgestor",
        _ => null,
    };

    // ── Le menu de l'application ──────────────────────────────

    /// <summary>Une entrée du menu de l'application, avec son raccourci écrit pour le Mac.</summary>
    private static EntreeMenu Article(string libelle, Action action, string? geste = null)
        => new(libelle, action) { Gesture = Plateforme.Geste(geste ?? "") is { Length: > 0 } g ? KeyGesture.Parse(g) : null };

    private static NativeMenuItem SousMenu(string libelle, params NativeMenuItemBase[] items)
    {
        var menu = new NativeMenu();
        foreach (var item in items) menu.Items.Add(item);
        return new NativeMenuItem(libelle) { Menu = menu };
    }

    /// <summary>Un sous-menu refait à chaque ouverture (les coches et les listes suivent).</summary>
    private static NativeMenuItem SousMenu(string libelle, Func<IEnumerable<NativeMenuItemBase>> items)
    {
        var sousMenu = SousMenu(libelle, [.. items()]);
        sousMenu.Menu!.NeedsUpdate += (_, _) =>
        {
            sousMenu.Menu.Items.Clear();
            foreach (var item in items()) sousMenu.Menu.Items.Add(item);
        };
        return sousMenu;
    }

    /// <summary>
    /// Le menu de l'application pour une fenêtre : Fichier (société, réglages du poste, identité,
    /// langue, quitter), Fenêtre (les onglets et les fiches ouverts, celle-ci cochée) et Aide.
    /// </summary>
    public static NativeMenu Menu(Window? fenetre)
    {
        var fichier = SousMenu(T.Menu_Fichier,
            Article(T.Menu_ChangerSociete, () => _ = Proteger(ChangerDeSociete)),
            Article(T.Menu_MaSociete, () => Afficher(new SocieteViewModel())),
            Article(T.Menu_EmailsSmtp, () => Afficher(new SocieteViewModel { Onglet = SocieteViewModel.OngletEmails })),
            SousMenu(T.Menu_JeSuis, () => [Identite(T.Menu_AucunResponsable, null),
                .. Donnees.Responsables.Select(r => Identite(r.ToString() ?? "", r.Id))]),
            SousMenu(T.Menu_Langue, () => ConnexionViewModel.ChoixLangues.Select(Langue)),
            Article(T.Menu_Whatsapp, () => _ = OuvertureWhatsapp(true)),
            Article(T.Menu_Reglages, () => _ = AfficherReglages(), "Meta+OemComma"),
            new NativeMenuItemSeparator(),
            Article(T.Menu_Quitter, () => _ = Proteger(Quitter), "Meta+Q"));
        var demanderAide = Article(T.Menu_DemanderAide, () => _ = AideEcran.AideEcran.Demander());
        demanderAide.IsEnabled = Base.AideDisponible;
        var aide = SousMenu(T.Menu_Aide,
            Article(T.Menu_APropos, () => _ = Feuille(() => new AProposVue(), null)),
            Article(T.Menu_SiteApp, () => Plateforme.OuvrirUrl(Plateforme.SiteApp)),
            Article(T.Menu_MiseAJour, () => _ = MiseAJour.Verifier(false)),
            demanderAide);
        return new NativeMenu { Items = { fichier, SousMenu(T.Menu_Fenetre, () => ListerFenetres(fenetre)), aide } };
    }

    /// <summary>Les menus de l'application hors macOS (le menu d'aide, pendant l'aide à distance).</summary>
    public static IEnumerable<NativeMenuItemBase> MenusWindows() => Menu(Active()).Items;

    /// <summary>« Je suis » : le responsable que ce poste représente, coché ; l'en-tête du shell prend ses initiales.</summary>
    private static EntreeMenu Identite(string nom, int? id)
        => new(nom, () => { ReglagesCrm.MoiId = id; shell?.Menus(RubriquesMenu()); }) { ToggleType = MenuItemToggleType.Radio, IsChecked = id == ReglagesCrm.MoiId };

    /// <summary>Une langue de l'interface : appliquée, retenue, et les menus refaits dans cette langue.</summary>
    private static EntreeMenu Langue(ChoixLangue langue) => new(langue.Nom, () =>
    {
        Langues.Appliquer(langue.Code);
        PreferencesLangue.Choisir(langue.Code);
        shell?.Menus(RubriquesMenu());
        foreach (var fenetre in Ouvertes().Where(w => NativeMenu.GetMenu(w) is not null))
            NativeMenu.SetMenu(fenetre, Menu(fenetre));
    }) { ToggleType = MenuItemToggleType.Radio, IsChecked = Langues.Courante == langue.Code };

    /// <summary>Le menu Fenêtre : les onglets du shell, puis les fiches dans leur fenêtre ; celle du menu est cochée.</summary>
    private static IEnumerable<NativeMenuItemBase> ListerFenetres(Window? courante)
    {
        var onglets = shell is { } s
            ? s.Shell.Onglets.Select(o => new EntreeMenu(o.Titre, () => { s.Shell.Actif = o; s.Activate(); })
                { ToggleType = MenuItemToggleType.Radio, IsChecked = courante == s && o.EstActif }).ToList()
            : [];
        var autonomes = Autonomes().Select(w => new EntreeMenu(w.Title ?? "", w.Activate)
            { ToggleType = MenuItemToggleType.Radio, IsChecked = courante == w }).ToList();
        return [.. onglets, .. onglets.Count > 0 && autonomes.Count > 0 ? [new NativeMenuItemSeparator()] : Array.Empty<NativeMenuItemBase>(), .. autonomes];
    }
}
