using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Avalonia.Interactivity;
using DalsaLix.Services;
using DalsaLix.Services.AideEcran;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// La fenêtre principale de l'application. Un seul shell par process : les
/// autres fenêtres migrées sont des onglets. La sidebar est construite à
/// partir des menus fournis.
/// </summary>
public partial class ShellWindow : Window
{
    // Largeur du panneau ouvert, et sa réduction au rail d'icônes.
    private const double LargeurOuverte = 248;
    private const double LargeurRail = 64;

    private readonly ShellViewModel shell;
    private readonly DispatcherTimer suivi = new() { Interval = TimeSpan.FromMilliseconds(500) };
    // Les compteurs (pastilles) de la sidebar, rafraîchis périodiquement.
    private readonly DispatcherTimer compteurs = new() { Interval = TimeSpan.FromSeconds(30) };
    private bool fermetureAutorisee;
    private ViewModelBase? affiche;

    // Les réglages d'apparence du shell (Apparence > Shell) : les
    // changements d'état les touchent en direct, d'où ces champs.
    private bool reduit;
    private readonly HashSet<string> repliees;
    private IReadOnlyList<NativeMenuItemBase> menusCourants = Array.Empty<NativeMenuItemBase>();
    // Les boutons de la barre par clé d'entrée (l'entrée active s'éclaire), et les pastilles de
    // compteur avec ce qu'il faut pour les remettre à jour.
    private readonly Dictionary<string, Button> boutonsEntrees = new();
    private readonly List<(Func<int> Compteur, Border Pastille, TextBlock Libelle, Button Bouton, string Nom)> pastilles = new();

    // La rubrique d'accueil : un aperçu du tableau de bord, et l'ouvreur
    // du tableau de bord.
    private TableauDeBordViewModel? apercu;
    private Action? ouvrirTableauDeBord;

    // Les états des listes des vues : le contenu du shell est rendu à
    // chaque sélection de rubrique, d'où une table où retrouver les états.
    private readonly ConditionalWeakTable<ViewModelBase, List<EtatGrilles.Etat>> etatsListes = new();
    private Fenetres.RubriqueMenu? rubriqueAffichee;

    public ShellWindow() : this(new ShellViewModel(), Array.Empty<NativeMenuItemBase>())
    {
    }

    public ShellWindow(ShellViewModel shell, IReadOnlyList<NativeMenuItemBase> menus)
    {
        this.shell = shell;
        InitializeComponent();
        DataContext = shell;

        // Boutons de fenêtre natifs : ils se posent dans l'espace libre
        // en haut de la fenêtre, pas sur le logo.
        BoutonsFenetreMac.Centrer(this, 30, 10);

        // L'apparence de la barre se reprend au démarrage (Apparence > Shell).
        var reglages = ReglagesShell.Lire();
        reduit = reglages.SidebarReduite;
        // A null saved list is treated as no collapsed sections.
        repliees = new(reglages.SectionsRepliees ?? Array.Empty<string>());
        Panneau.Width = reduit ? LargeurRail : LargeurOuverte;
        // With reduced system animations the width change between rail and panel is instant.
        if (ApparenceShell.AnimationsReduitesParLeSysteme()) Panneau.Transitions = null;

        ConstruireBarre(menus);

        AjouterRaccourcis();
        PreparerProfil();

        // L'entête commence sous la barre des boutons natifs ; la
        // recherche raccourcie reçoit son intitulé de plate-forme.
        // Hors Mac il n'y a pas de boutons natifs : l'entête reprend place.
        if (!OperatingSystem.IsMacOS()) EnteteGrille.Margin = new Thickness(4, 10, 140, 0);
        RechercheRaccourci.Text = OperatingSystem.IsMacOS() ? "⌘K" : "Ctrl K";

        // Entête et rail s'adaptent à la largeur de fenêtre.
        Entete.PropertyChanged += (_, e) =>
        {
            // Below 900 pixels of header width the header and rail switch to their compact layout;
            // this is re-evaluated on every size change.
            if (e.Property == Visual.BoundsProperty) Compacter(Entete.Bounds.Width < 900);
        };
        AideEcran.EtatChange += MontrerAide;
        // Unsubscribes on close because AideEcran is static and would otherwise keep this window
        // alive and call it after closing.
        Closed += (_, _) => AideEcran.EtatChange -= MontrerAide;
        MontrerAide();

        // Le mode assistance : un bandeau commun à tous les onglets,
        // volontairement voyant.
        if (Base.Assistance is { } adresse)
        {
            BandeauAssistance.IsVisible = true;
            BandeauAssistanceTexte.Text = string.Format(T.Shell_Assistance, adresse);
        }
        if (Base.Assistance != null)
        {
            // The assistance tint goes into the window's own resources, so it takes precedence
            // over the application-level "TacheBleue" for this window only.
            Resources["TacheBleue"] = Application.Current!.FindResource(ActualThemeVariant, "TacheAssistance");
            Ambiance.Assistance = true;
        }

        // Le mode DEV volontairement voyant : un bandeau, la teinte, le
        // titre de la fenêtre. Le mode assistance garde sa teinte propre
        // — le DEV ne doit pas l'effacer.
        if (Base.EstDev)
        {
            // Assistance takes precedence over DEV for the tint: the DEV colour is applied only
            // when no assistance address is set, although the DEV banner and title still show.
            if (Base.Assistance == null)
                Resources["TacheBleue"] = Application.Current!.FindResource(ActualThemeVariant, "TacheDev");
            Ambiance.Dev = true;
            BandeauDev.IsVisible = true;
            Title = T.Commun_NomApp + " — DEV";
        }
        MajEntete();
        Activated += (_, _) =>
        {
            MajEntete();
            // The overview is refreshed only while the home view is shown, since lists may have
            // changed in other windows meanwhile.
            if (Vide.IsVisible) MajApercu(); // à l'activation : les listes changent depuis les fenêtres
        };

        // Verre réel (Apparence > vitrer l'app) : la fenêtre transparente
        // laisse voir derrière elle.
        bool verre = ApparenceShell.VerreCourant();
        TransparencyLevelHint = ApparenceShell.Niveaux(verre).ToArray();
        // A transparent background is needed for the glass level to show what is behind the
        // window.
        if (verre) Background = Brushes.Transparent;

        // Les boutons natifs de macOS occupent la bande du haut ; ailleurs
        // cette bande disparaît.
        if (!OperatingSystem.IsMacOS())
        {
            BandeHaut.IsVisible = false;
            Panneau.Margin = new Thickness(10);
            Deplacement.Height = 16;
        }

        shell.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(ShellViewModel.Actif))
            {
                AfficherActif();
                MajCompteurs();
                // Posted at Loaded priority so that bringing the active tab into view runs after
                // the new content has been laid out.
                Dispatcher.UIThread.Post(RamenerActif, DispatcherPriority.Loaded);
            }
            if (e.PropertyName == nameof(ShellViewModel.EntreeActive))
            {
                MajActive();
                MajFilAriane(); // fil d'Ariane
            }
        };
        shell.Onglets.CollectionChanged += (_, e) =>
        {
            // Chaque onglet ajouté : sa feuille et sa page sont suivies.
            if (e.NewItems != null)
                foreach (OngletShell o in e.NewItems)
                    o.PropertyChanged += (_, p) =>
                    {
                        if (p.PropertyName == nameof(OngletShell.Feuille)) MajFeuille();
                        // La page migrée d'une rubrique est recréée quand sa vue se
                        // libère : le shell suit, sans quoi il garde l'ancienne.
                        if (p.PropertyName == nameof(OngletShell.Vm) && shell.Actif == o) AfficherActif();
                    };
            // Runs on every collection change, including removals, so the content follows when the
            // active tab is closed.
            AfficherActif();
        };

        suivi.Tick += (_, _) =>
        {
            // Le suivi de modification de la rubrique active et de sa feuille.
            shell.Actif?.Vm.VerifierModifie();
            MajFeuille();
        };
        suivi.Start();
        compteurs.Tick += (_, _) => MajCompteurs();
        compteurs.Start();

        AfficherActif();
    }

    public ShellViewModel Shell => shell;

    /// <summary>La vue Avalonia de la rubrique affichée ; null pour une
    /// rubrique pas encore migrée.</summary>
    public Control? VueActive
    {
        get
        {
            OngletShell? onglet = shell.Actif;
            return onglet != null && VuesShell.EstMigre(onglet.Vm)
                ? Contenu.Content as Control
                : null;
        }
    }

    /// <summary>Met la barre à jour après un changement de contexte.</summary>
    public void Menus(IReadOnlyList<NativeMenuItemBase> menus)
    {
        ConstruireBarre(menus);
        MajEntete();
    }

    /// <summary>Rend visible la barre des menus de l'application.</summary>
    public void MontrerBarreMenus()
    {
        BarreMenus.IsVisible = true;
        // La barre gérée ne demande jamais ses sous-menus refaits (NeedsUpdate) : le menu est refait quand la
        // souris arrive sur la barre fermée, pour que « Je suis » et Fenêtre suivent.
        BarreMenus.PointerEntered += (_, _) =>
        {
            if (BarreMenus.GetVisualDescendants().OfType<MenuBase>().All(m => !m.IsOpen))
                NativeMenu.SetMenu(this, Fenetres.Menu(this));
        };
    }

    /// <summary>La sidebar réduite au rail d'icônes. Le choix survit à la
    /// fermeture (Apparence > Shell).</summary>
    public bool BarreReduite => reduit;

    public void BasculerBarre()
    {
        reduit = !reduit;
        // The new state is saved immediately, then the bar is rebuilt from the last menus
        // received, because labels, margins and section titles depend on the reduced state.
        ReglagesShell.Modifier(v => v with { SidebarReduite = reduit });
        Panneau.Width = reduit ? LargeurRail : LargeurOuverte;
        ConstruireBarre(menusCourants);
    }

    /// <summary>Retient qu'une section de la barre est repliée ou dépliée (Apparence > Shell).</summary>
    private void RetenirRepliees(string cle, bool replie)
    {
        if (replie) repliees.Add(cle);
        else repliees.Remove(cle);
        ReglagesShell.Modifier(v => v with { SectionsRepliees = [.. repliees] });
    }

    /// <summary>
    /// Ferme sans redemander confirmation.
    /// </summary>
    public void FermerSansControle()
    {
        // Set before Close so the closing check lets the window close without asking.
        fermetureAutorisee = true;
        Close();
    }

    /// <summary>Suit l'état de l'aide d'écran : la teinte de l'app et, sur
    /// macOS ou partout si demandé, le menu d'aide.</summary>
    private void MontrerAide()
    {
        EtatAide etat = AideEcran.Etat;
        bool teinte = Base.Assistance != null || etat != EtatAide.Aucune;
        Ambiance.Assistance = teinte;
        // Recomputed at every screen-help change: assistance or an active help state gives the
        // assistance tint, otherwise DEV, otherwise the local override is removed so the inherited
        // resource applies again.
        if (teinte) Resources["TacheBleue"] = Application.Current!.FindResource(ActualThemeVariant, "TacheAssistance");
        else if (Base.EstDev) Resources["TacheBleue"] = Application.Current!.FindResource(ActualThemeVariant, "TacheDev");
        else Resources.Remove("TacheBleue");

        // Outside macOS the help menu is managed only when AideMenusPartout is set; otherwise the
        // tint above is the only effect.
        if (!OperatingSystem.IsMacOS() && !AideMenusPartout) return;
        bool visible = etat != EtatAide.Aucune;
        // The items are rebuilt only when the menu goes from hidden to visible, so a menu already
        // on screen keeps its items while the help state changes.
        if (visible && !MenusAide.IsVisible) MenusAide.ItemsSource = EnMenu(Fenetres.MenusWindows());
        MenusAide.IsVisible = visible;
    }

    /// <summary>Montre le menu d'aide aussi hors macOS.</summary>
    internal static bool AideMenusPartout { get; set; }

    internal static List<Control> EnMenu(IEnumerable<NativeMenuItemBase> items) => items.Select(Control (i) =>
        {
            if (i is NativeMenuItemSeparator) return new Separator();
            // Any other kind of native menu item falls back to a separator so the list keeps its
            // position and count.
            if (i is not NativeMenuItem n) return new Separator();
            if (n.Menu is { } sous)
                return new MenuItem { Header = n.Header, IsEnabled = n.IsEnabled, ItemsSource = EnMenu(sous.Items) };
            return EntreeAide(n);
        }).ToList();

    private static MenuItem EntreeAide(NativeMenuItem n)
    {
        var item = new MenuItem { Header = n.Header, IsEnabled = n.IsEnabled, InputGesture = n.Gesture };
        // Le raccourci en texte dans le gabarit de l'entrée.
        if (Raccourci(n.Gesture) is { } raccourci)
            item.TemplateApplied += (_, e) =>
            {
                // Replaces the gesture text shown by the template with the formatted shortcut,
                // once the template part exists.
                if (e.NameScope.Find<TextBlock>("PART_InputGestureText") is { } t) t.Text = raccourci;
            };
        // The Avalonia MenuItem is not linked to the NativeMenuItem, so the click is raised on the
        // native item through its exporter bridge.
        item.Click += (_, _) => ((INativeMenuItemExporterEventsImplBridge)n).RaiseClicked(); // branchement à la main
        return item;
    }

    private void ConstruireBarre(IReadOnlyList<NativeMenuItemBase> menus)
    {
        menusCourants = menus;
        // Button and badge tables are cleared with the children so that they hold only controls
        // from the current build.
        Barre.Children.Clear();
        boutonsEntrees.Clear();
        pastilles.Clear();
        Marque.Margin = reduit ? new Thickness(0, 0, 0, 8) : new Thickness(16, 0, 12, 8);
        Marque.HorizontalAlignment = reduit ? HorizontalAlignment.Center : HorizontalAlignment.Left;
        NomMarque.IsVisible = !reduit;

        var rubriques = menus.OfType<Fenetres.RubriqueMenu>()
            .Where(m => m.Menu?.Items?.Count > 0)
            .ToList();

        // L'entrée d'accueil se place en tête, hors de toute section.
        var accueil = rubriques
            .SelectMany(m => m.Menu!.Items.OfType<Fenetres.EntreeMenu>())
            .FirstOrDefault(e => e.Cle == "accueil");
        if (accueil != null) Barre.Children.Add(CreerEntree(accueil, T.Shell_EntreeAccueil));

        foreach (var rubrique in rubriques)
        {
            var groupe = new StackPanel { Spacing = 1 };
            bool separer = false;
            foreach (NativeMenuItemBase item in rubrique.Menu!.Items)
            {
                if (item is Fenetres.EntreeMenu { Cle: "accueil" }) continue;
                if (item is NativeMenuItemSeparator)
                {
                    // A separator is drawn only between entries: a leading one is dropped,
                    // repeated ones merge, and a trailing one has no effect.
                    separer = groupe.Children.Count > 0;
                }
                else if (item is Fenetres.EntreeMenu entree)
                {
                    if (separer)
                        groupe.Children.Add(new Border
                        {
                            Height = 1,
                            Margin = new Thickness(10, 6),
                            Background = Brosse("Bordure"),
                        });
                    separer = false;
                    groupe.Children.Add(CreerEntree(entree, null));
                }
            }
            // Sections left with no entries, for example when they held only the home entry, get
            // neither a title nor a divider.
            if (groupe.Children.Count == 0) continue;

            if (reduit)
            {
                // In rail mode section titles are replaced by a line between groups, but never
                // before the first element of the bar.
                if (Barre.Children.Count > 0)
                    Barre.Children.Add(new Border
                    {
                        Height = 1,
                        Margin = new Thickness(10, 8),
                        Background = Brosse("Bordure"),
                    });
                Barre.Children.Add(groupe);
            }
            else
            {
                Barre.Children.Add(CreerTitreSection(rubrique, groupe));
                Barre.Children.Add(groupe);
            }
        }

        ConstruirePied();
        ConstruireAccueil(rubriques);

        string bascule = reduit ? T.Shell_AgrandirBarre : T.Shell_ReduireBarre;
        ToolTip.SetTip(BasculeBarre, bascule);
        AutomationProperties.SetName(BasculeBarre, bascule);
        MajActive();
        MajFilAriane();
        // Status, breadcrumb and counters are refreshed last, since they look up the buttons and
        // badges just created.
        MajCompteurs();
    }
}
