using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Themes.Fluent;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Media.Imaging;
using DalsaLix.Models;
using DalsaLix.ViewModels;
using DalsaLix.Actions;
using DalsaLix.Services;
using DalsaLix.Services.AideFeuille;
using DalsaLix.Services.AideEcran;
using static DalsaLix.Services.Fenetres;
using DalsaLix.Services.Plugins;
using Icon = DalsaLix.Services.Icon;
using DalsaLix.Composants;
using Avalonia.Threading;

namespace DalsaLix.Views;

/// <summary>
/// Fenêtre unique du logiciel : un rail de rubriques + un onglet par module,
/// dans la même fenêtre. On enlève un onglet dont module qu'on sort du logiciel.
/// </summary>
// Point d'entrée de l'affichage du shell XAML.
[UnconditionalSuppressMessage("Trimming", "IL2026",
    Justification = "Le shell est référencé statiquement depuis le point d'entrée avant le trim.")]
[UnconditionalSuppressMessage("Trimming", "IL3050",
    Justification = "Le shell est référencé statiquement depuis le point d'entrée avant le trim.")]
public partial class ShellWindow : Window
{
    private sealed record EntreeRecherche(EntreeMenu Entree);

    // Volets du shell, tous accrochés dans le XAML. Trouvés par nom sur leur
    // état actuel, jamais mis en cache : après un rechargement du logiciel, la
    // fenêtre rebâtie a de nouveaux composants, que ce mode a toujours montré.
    private Panel? Chargement => this.FindControl<Panel>("Chargement");
    /// <summary>
    /// Like the panels above, this is looked up by name on each access, so it always points at the
    /// current control.
    /// </summary>
    private Panel? Application => this.FindControl<Panel>("Application");
    private Panel? Barre => this.FindControl<Panel>("Barre");
    private Panel? Entete => this.FindControl<Panel>("Entete");
    private Panel? Profil => this.FindControl<Panel>("Profil");
    private Panel? Rubriques => this.FindControl<Panel>("Rubriques");
    private Panel? AncreRecherche => this.FindControl<Panel>("AncreRecherche");
    private Panel? Ariane => this.FindControl<Panel>("Ariane");
    private Panel? OngletsEntete => this.FindControl<Panel>("OngletsEntete");
    private Panel? Chemin => this.FindControl<Panel>("Chemin");
    private Button? InfoSociete => this.FindControl<Button>("InfoSociete");

    // Liaisons statiques des contrôles : résolues une fois, sur le contrôle
    // tout juste bâti. Elles survivent à un rechargement du logiciel, qui
    // recrée cette fenêtre à l'identique.
    private TextBox? Recherche;
    private WrapPanel? Onglets;
    private Panel? Ongle;
    private Border? Halo;
    private Border? Curseur;
    private Panel? Vide;
    private Panel? Apercu;

    /// <summary>Sections repliées du menu, reprises sur la session.</summary>
    private HashSet<string> repliees = SectionsRepliees([]);

    /// <summary>Séquence du curseur actif : les rafales gardent la plus récente.</summary>
    private int curseurSeq;

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.Property == BoundsProperty)
            Compacter(Entete!.Bounds.Width < LargeurCompacte);
    }

    /// <summary>
    /// Retrouve les contrôles accrochés dans le XAML. Ils décrivent le premier
    /// état du shell, mais la page montée sous eux, elle, vit et change : ces
    /// liaisons ne font que relire quoi montrer, jamais y mettre en forme.
    /// </summary>
    private void LierControles()
    {
        Recherche = this.FindControl<TextBox>("Recherche");
        Onglets = this.FindControl<WrapPanel>("Onglets");
        Ongle = this.FindControl<Panel>("Ongle");
        Halo = this.FindControl<Border>("Halo");
        Curseur = this.FindControl<Border>("Curseur");
        Vide = this.FindControl<Panel>("Vide");
        Apercu = this.FindControl<Panel>("Apercu");

        // L'aide d'écran descend en flyout sur la zone de recherche : remontée
        // de l'état d'arrêt, lancement de l'inspecteur, fermeture.
        AideEcran.EtatChange += MontrerAide;
        // Removing the handler on close means the help-state event no longer reaches this window
        // once it is gone.
        Closed += (_, _) => AideEcran.EtatChange -= MontrerAide;
        shell.Feuilles.PropertyChanged += (_, _) =>
        {
            MajEntete();
            // The preview is refreshed only while the empty panel is visible.
            if (Vide?.IsVisible == true) MajApercu();
        };
    }

    /// <summary>
    /// Prête le shell à l'affichage : on lui donne la main dès qu'il reçoit une
    /// vraie largeur. Frontend.DrawingBackend prend la main sur un arbre dont la
    /// première mesure tombe au rendu et que ses Grid mesurent une passe tard :
    /// passer par LayoutUpdated le lâche sur ce que la passe mesure. Une
    /// largeur sous le seuil tient pour une priorité déjà là : on ne gèle pas le
    /// shell dans l'état compact que cette rafale y voit. Une seconde purge
    /// après, pour la passe tardive qui ne remonte plus à ce niveau.
    /// </summary>
    private void PreparerAffichage()
    {
        void Debloquer(object? sender, EventArgs e)
        {
            // Below the compact width the pass is ignored and the handler stays subscribed, so the
            // shell is released only by a layout pass that sees a real header width. This keeps it
            // from being frozen in the compact state that an early burst reports.
            if (Entete!.Bounds.Width < LargeurCompacte) return;
            // Unsubscribing before purging makes the release happen once, even if the purge itself
            // triggers another layout pass.
            LayoutUpdated -= Debloquer;
            Backend.Purger();
            // The delayed continuation runs off the UI thread, so the second purge is posted back
            // to the dispatcher. It covers the late pass that no longer raises LayoutUpdated at
            // this level.
            Task.Delay(150).ContinueWith(_ => Dispatcher.UIThread.Post(Backend.Purger));
        }
        LayoutUpdated += Debloquer;
    }

    /// <summary>
    /// Barre verticale des rubriques en <see cref="ReglagesShell"/>. Une rubrique
    /// peut s'ouvrir directement (un simple bouton) ou cacher plusieurs entrées
    /// (un menu dépliant). Le panneau d'une entrée se monte uniquement quand on
    /// l'ouvre, pour ne garder qu'un panneau à la fois en mémoire.
    /// </summary>
    private void AfficherMenu(ShellViewModel shell)
    {
        if (Rubriques is null) return;
        // The rail is cleared first so that rebuilding the menu does not duplicate buttons.
        Rubriques.Children.Clear();
        // Sections with no menu items are left out of the rail entirely.
        foreach (var menu in Services.Fenetres.RubriquesMenu().Where(m => m.Menu?.Items?.Count > 0))
            Rubriques.Children.Add(BoutonRubrique(menu, shell));

        VignetteProfil(shell, Profil!);
    }

    /// <summary>
    /// Bouton d'une rubrique. Le titre d'une rubrique repliable est collé à
    /// l'entrée d'une rangée : l'icône pointe entièrement vers la rubrique au
    /// repos et la flèche vers les entrées dépliées, dans ce même bouton.
    /// </summary>
    private Control BoutonRubrique(RubriqueMenu menu, ShellViewModel shell)
    {
        var fleche = new PathIcon
        {
            Width = 9,
            Height = 9,
            Margin = new Thickness(-3, 0, -2, 0),
            Foreground = SurfaceFonceeMinuscule,
            Data = Resources["FlecheChevronRegular"] as StreamGeometry,
            RenderTransform = new RotateTransform(0),
            VerticalAlignment = VerticalAlignment.Center,
            IsVisible = false,
        };

        var icone = new PathIcon
        {
            Width = 20,
            Height = 20,
            Data = Resources[menu.IconeFluent] as StreamGeometry,
            Classes = { "SvgLight" },
        };
        var contenu = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4 };
        contenu.Children.Add(icone);
        contenu.Children.Add(fleche);

        // When no entry carries an action, the section collapses to a plain button that runs the
        // section's own action, if it has one.
        if (!ChaqueEntree.Any(e => e.Action is not null))
        {
            // Une rubrique sans entree ouvre directement sa seule action.
            var b = new Button
            {
                Classes = { "Menu" },
                Width = Barre!.Width, Height = BarreHauteurOnglet,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                [!ToolTip.TipProperty] = new LocDynamique(() => $"{menu.Libelle}\n\n{menu.Conseil}"),
                Content = contenu,
            };
            // Only the section keyed "accueil" is kept as the home button.
            if (menu.Cle == "accueil") Accueil = b;
            if (menu.Action is { } action) b.Click += (_, _) => action();
            return b;
        }

        var titreSection = new ToggleButton
        {
            Classes = { "Section" },
            Width = Barre!.Width, Height = BarreHauteurOnglet,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
            [!ToolTip.TipProperty] = new LocDynamique(() => $"{menu.Libelle}\n\n{menu.Conseil}"),
            Content = contenu,
        };
        var entrees = new StackPanel();

        void Maj()
        {
            var depliee = titreSection.IsChecked == true;
            entrees.IsVisible = depliee;
            // The arrow is at 0 degrees when the section is unfolded and at -90 degrees when it is
            // folded.
            fleche.RenderTransform = new RotateTransform(depliee ? 0 : -90);
        }

        // The starting state comes from the saved folded set. A section key missing from the set
        // opens unfolded.
        titreSection.IsChecked = !repliees.Contains(menu.Cle);
        // A ToggleButton flips IsChecked before Click handlers run, so Maj and the set update both
        // read the new state.
        titreSection.Click += (_, _) =>
        {
            Maj();
            if (titreSection.IsChecked == true)
                repliees.Remove(menu.Cle);
            else
                repliees.Add(menu.Cle);
            // A copy of the set is stored, so later changes to repliees do not reach the saved
            // settings until the next click.
            ReglagesShell.Modifier(v => v with { SectionsRepliees = [.. repliees] });
        };

        foreach (var entree in menu.Menu.Items.OfType<EntreeMenu>())
        {
            var b = new Button
            {
                Classes = { "MenuLeger" },
                Width = Barre!.Width, Height = BarreHauteurOnglet,
                Margin = new Thickness(BarrePadding, 0),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                [!ToolTip.TipProperty] = new LocDynamique(() => $"{entree.Libelle}\n\n{entree.Conseil}"),
            };
            var iconeEntree = new PathIcon
            {
                Width = 17,
                Height = 17,
                Data = Resources[entree.IconeFluent] as StreamGeometry,
                Classes = { "SvgLight" },
            };
            b.Content = iconeEntree;
            b.Click += (_, _) => entree.Action?.Invoke();
            entrees.Children.Add(b);
        }
        // Maj is called once here so the entries' visibility and the arrow rotation match the
        // starting IsChecked. Without it they would keep their construction defaults.
        Maj();

        // First cannot throw here, because the branch above already returned when no entry had an
        // action.
        var premiereEntree = ChaqueEntree.First(e => e.Action is not null);
        // A double tap on the title runs the first entry that has an action, skipping entries
        // without one.
        titreSection.DoubleTapped += (_, _) => premiereEntree.Action?.Invoke();
        // Déjà déchargé : un nouveau flyout est bâti à chaque affichage.
        titreSection.Flyout = new Flyout
        {
            FlyoutPresenterTheme = CouleurBordure,
            Placement = PlacementMode.Right,
            Content = new StackPanel
            {
                Spacing = 2,
                Width = LargeurMenu,
                Children = { entrees },
            },
        };
        return titreSection;
    }

    /// <summary>
    /// Le bouton de profil : un cadre net au premier plan sans logo. Il ouvre
    /// le dépliant du profil quand une société est active.
    /// </summary>
    private void VignetteProfil(ShellViewModel shell, Panel zone)
    {
        // The zone is emptied so that repeated calls leave a single profile button.
        zone.Children.Clear();
        zone.Margin = new Thickness(0, 5);

        var s = Societe.Actif;
        var b = new Button
        {
            Classes = { "MenuLeger" },
            Width = Barre!.Width,
            Height = BarreHauteurOnglet,
            Padding = new Thickness(0, 2),
            Margin = new Thickness(BarrePadding, 0),
            HorizontalContentAlignment = HorizontalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
            [!ToolTip.TipProperty] = new LocDynamique(() => S("shell/profil")),
            Content = new SvgVisual { Path = Icon.IconeFluent },
        };

        Societe? societe = null;
        // Click and flyout are wired only when the active company has a non-blank "nom"
        // credential. Otherwise the button shows but does nothing.
        if (s is not null && s.Credentials.TryGetValue("nom", out var nom) && !string.IsNullOrWhiteSpace(nom))
        {
            societe = s;
            b.Click += (_, _) => Fenetres.Proteger(() => Services.Fenetres.ChangerDeSociete(societe!));
        }

        if (societe is not null)
        {
            var flyout = new Flyout
            {
                Placement = PlacementMode.Right,
                FlyoutPresenterTheme = CouleurBordure,
            };
            // The panel is rebuilt on every opening, so it reflects whatever company is active at
            // that moment rather than the one seen when the button was built.
            flyout.Opened += (_, _) => flyout.Content = ConstruireProfil(flyout);
            b.Flyout = flyout;
        }

        zone.Children.Add(b);
    }

    /// <summary>Le dépliant du profil : les accès utiles à la base en cours.</summary>
    private StackPanel ConstruireProfil(Flyout flyout)
    {
        flyout.FlyoutPresenterTheme = CouleurBordure;
        var colonne = new StackPanel { Spacing = 10 };
        var s = Societe.Actif;
        // With no active company the flyout shows an empty column.
        if (s is null) return colonne;

        colonne.Children.Add(new TextBlock
        {
            FontSize = 14,
            Foreground = SurfaceFonceeMinuscule,
            [!TextBlock.TextProperty] = new LocDynamique(() => S("shell/profil")),
        });

        static Border Rubrique(Control contenu) => new()
        {
            BorderBrush = CouleurBordure,
            BorderThickness = new Thickness(1),
            CornerRadius = CoinStandard,
            Padding = new Thickness(12),
            Child = contenu,
        };
        var societeCadre = new StackPanel { Spacing = 10 };
        var nomSociete = new TextBlock
        {
            FontSize = 16,
            FontWeight = FontWeight.Bold,
            Text = s.Credentials.GetValueOrDefault("nom", s.Nom),
            TextWrapping = TextWrapping.Wrap,
            LineHeight = 20,
        };
        var transparente = new StackPanel();
        // A blank name falls back to an identity of the form user@host.
        if (!string.IsNullOrWhiteSpace(nomSociete.Text))
            transparente.Children.Add(nomSociete);
        else
            transparente.Children.Add(new WrapPanel
            {
                Orientation = Orientation.Horizontal,
                Children =
                {
                    new TextBlock { Text = s.Utilisateur },
                    new TextBlock { Text = "@" },
                    new TextBlock { Text = s.Hote },
                }
            });
        // The identity block is added only when at least one QuitterSociete action exists.
        if (ActionShell.Avec<QuitterSociete>().Count != 0)
        {
            transparente.Margin = new Thickness(0, 0, 0, 10);
            societeCadre.Children.Add(transparente);
        }
        var changerSociete = new Button
        {
            Padding = new Thickness(6, 4),
            [!ToolTip.TipProperty] = new LocDynamique(() => S("shell/société-changer")),
            Content = new SvgVisual { Path = Icon.ArrowSwitchProfil.Path(), Width = 24, Height = 24 },
        };
        changerSociete.Click += (_, _) => Fenetres.Proteger(Services.Fenetres.ChangerDeSociete);
        var settings = new Button
        {
            Padding = new Thickness(6, 4),
            [!ToolTip.TipProperty] = new LocDynamique(() => S("shell/configuration")),
            Content = new SvgVisual { Path = Icon.Settings.Path(), Width = 24, Height = 24 },
        };
        settings.Click += (_, _) =>
        {
            // The flyout is hidden before settings open, so it does not stay over the new window.
            flyout.Hide();
            Fenetres.AfficherReglages();
        };
        var couteauSuisse = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 0, 0, ActionShell.Avec<QuitterSociete>().Count != 0 ? 10 : 0),
            Spacing = 10,
            Children = { settings, changerSociete },
        };
        // Inserting at index 0 places the settings and switch buttons above the identity block.
        societeCadre.Children.Insert(0, couteauSuisse);
        colonne.Children.Add(Rubrique(new StackPanel
        {
            Children =
            {
                societeCadre,
            }
        }));

        var fermer = new Button
        {
            Padding = new Thickness(12, 7),
            [!Button.ContentProperty] = new LocDynamique(() => S("shell/déconnexion")),
        };
        fermer.Click += (_, _) =>
        {
            // The flyout is also hidden before logging out.
            flyout.Hide();
            Fenetres.Proteger(Services.Fenetres.SeDeconnecter);
        };
        var actionsCompte = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        actionsCompte.Children.Add(fermer);
        // The account button appears only when the user menu has items.
        if (shell.MenuUtilisateur.Items.Count > 0)
            actionsCompte.Children.Add(new Button
            {
                Padding = new Thickness(12, 8),
                [!Button.ContentProperty] = new LocDynamique(() => S("shell/compte")),
                Flyout = new MenuFlyout
                {
                    ItemsSource = shell.MenuUtilisateur.Items,
                    Placement = PlacerA.TransparentBasGauche,
                },
            });
        actionsCompte.HorizontalAlignment = HorizontalAlignment.Stretch;
        colonne.Children.Add(actionsCompte);

        return colonne;
    }
}
