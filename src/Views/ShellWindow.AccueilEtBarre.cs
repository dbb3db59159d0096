using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.VisualTree;
using DalsaLix.Services;
using static DalsaLix.Services.Donnees;

namespace DalsaLix.Views;

/// <summary>
/// Fenêtre principale : barre latérale de navigation (rubriques repliables,
/// compteurs, raccourcis), accueil sans dossier, onglets de pages et
/// feuilles posées sur le contenu.
/// </summary>
public partial class ShellWindow : Window
{
    /// <summary>
    /// L'accueil sans dossier : un accueil vivant —
    /// aperçu de l'activité, accès rapides — plutôt qu'un bloc centré vide.
    /// </summary>
    private void ConstruireAccueil(IReadOnlyList<DalsaLix.Services.Fenetres.RubriqueMenu> rubriques)
    {
        // The date is capitalized and then fully upper-cased, both using the UI culture, so the
        // weekday and month names follow the interface language.
        AccueilDate.Text = Majuscule(DateTime.Today.ToString("dddd d MMMM", CultureInfo.CurrentUICulture))
            .ToUpper(CultureInfo.CurrentUICulture);
        AccueilTitre.Text = $"{T.Shell_Bonjour}, {Donnees.Societe.Nom}";
        AideRecherche.Text = string.Format(
            T.Shell_AideRecherche, OperatingSystem.IsMacOS() ? "⌘K" : "Ctrl K");

        // Les accès rapides sont les vraies entrées du menu — leur icône
        // vient du registre .axaml. Ils sont repérés par des noms de
        // commande, jamais par des index du menu.
        var entrees = rubriques
            .SelectMany(m => m.Menu.Items.OfType<DalsaLix.Services.Fenetres.EntreeMenu>())
            .Where(e => e.Action != null).ToList();
        ouvrirTableauDeBord = entrees
            .FirstOrDefault(e => e.Cle == "accueil")?.Action;
        LienTableauDeBord.Content = $"{T.Menu_TableauDeBord.TrimEnd('…')} ›";
        Avalonia.Automation.AutomationProperties.SetName(
            LienTableauDeBord, T.Menu_TableauDeBord.TrimEnd('…'));
        AccesRapides.Children.Clear();
        // Only the first shortcut that is actually found gets the accent class. A missing key does
        // not use up the accent.
        var premier = true;
        foreach (var cle in new[] { "clients.devis", "banque.importer", "outils.tresorerie" })
        {
            var entree = entrees.FirstOrDefault(e => e.Cle == cle);
            // A shortcut whose entry is missing, or has no action, is skipped silently.
            if (entree == null) continue;
            StackPanel contenu = new() { Orientation = Orientation.Horizontal, Spacing = 8 };
            if (entree.Icone is { } cleIcone && Geometrie(cleIcone) is { } geom)
                contenu.Children.Add(new PathIcon { Data = geom, Width = 16, Height = 16 });
            contenu.Children.Add(new TextBlock
            {
                Text = entree.Header?.TrimEnd('…'), VerticalAlignment = VerticalAlignment.Center,
            });
            Button acces = new() { Content = contenu };
            acces.Classes.Add("pilule");
            acces.Classes.Add("compact");
            if (premier)
                acces.Classes.Add("accent");
            premier = false;
            Avalonia.Automation.AutomationProperties.SetName(acces, entree.Header ?? "");
            acces.Click += (_, _) => entree.Action?.Invoke();
            AccesRapides.Children.Add(acces);
        }

        // Les rubriques reprennent les sections de la barre latérale :
        // chaque carte ouvre la première entrée active
        // de sa rubrique.
        RubriquesAccueil.Items.Clear();
        foreach (var rubriqueMenu in rubriques)
        {
            var premiereEntree = rubriqueMenu.Menu.Items.OfType<DalsaLix.Services.Fenetres.EntreeMenu>()
                .FirstOrDefault(e => e.Action != null);
            // Sections without an entry that has an action get no card on the welcome page.
            if (premiereEntree == null) continue;

            Border badge = new()
            {
                // Le badge suit le thème pied-de-barre :
                // l'icône d'ivoire tomberait dans une pastille d'ivoire sur
                // l'accueil clair.
                Classes = { "pastilleIcone" },
                Child = new PathIcon { Data = Geometrie(rubriqueMenu.Icone ?? "IconeOutils") },
                VerticalAlignment = VerticalAlignment.Center,
            };
            StackPanel contenu = new()
            {
                Orientation = Orientation.Horizontal, Spacing = 12,
                VerticalAlignment = VerticalAlignment.Center,
            };
            contenu.Children.Add(badge);
            contenu.Children.Add(new TextBlock
            {
                Text = rubriqueMenu.Header, Classes = { "fort" }, VerticalAlignment = VerticalAlignment.Center,
            });
            Button carte = new()
            {
                Classes = { "carte" },
                Content = contenu,
                Margin = new Thickness(0, 0, 12, 12),
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            Avalonia.Automation.AutomationProperties.SetName(carte, rubriqueMenu.Header ?? "");
            carte.Click += (_, _) => premiereEntree.Action?.Invoke();
            RubriquesAccueil.Items.Add(carte);
        }

        MajApercu();
    }

    /// <summary>
    /// An empty string is returned unchanged. Otherwise only the first character is upper-cased,
    /// using the current UI culture.
    /// </summary>
    private static string Majuscule(string texte) =>
        texte.Length == 0 ? texte : char.ToUpper(texte[0], CultureInfo.CurrentUICulture) + texte[1..];

    /// <summary>Tient l'aperçu de l'accueil sans dossier à la page : chaque
    /// ouverture de l'accueil reprend les chiffres du moment, pas ceux du
    /// premier passage.</summary>
    private void MajApercu()
    {
        // The view model is created once, then refreshed every time this method is called.
        apercu ??= new DalsaLix.ViewModels.TableauDeBordViewModel();
        apercu.Rafraichir();
        TuilesAccueil.ItemsSource = apercu.Tuiles;
    }

    /// <summary>
    /// Every tile opens the dashboard entry. The call does nothing when there is no "accueil" entry
    /// with an action.
    /// </summary>
    private void TuileClick(object? sender, RoutedEventArgs e) => ouvrirTableauDeBord?.Invoke();

    private Avalonia.Controls.Primitives.ToggleButton CreerTitreSection(
        DalsaLix.Services.Fenetres.RubriqueMenu menu, StackPanel entrees)
    {
        PathIcon fleche = new()
        {
            Data = Geometrie("IconeBas"), Width = 12, Height = 12,
            VerticalAlignment = VerticalAlignment.Center,
            RenderTransformOrigin = RelativePoint.Center,
        };
        var titre = new TextBlock
        {
            Text = (menu.Header ?? "").ToUpper(CultureInfo.CurrentUICulture),
            Classes = { "titreSection" },
        };
        Grid contenu = new() { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
        contenu.Children.Add(titre);
        Grid.SetColumn(fleche, 1);
        contenu.Children.Add(fleche);

        ToggleButton bouton = new()
        {
            Classes = { "rubrique" },
            Content = contenu,
            IsChecked = !repliees.Contains(menu.Cle),
        };
        Avalonia.Automation.AutomationProperties.SetName(bouton, menu.Header ?? "");

        void Appliquer()
        {
            var deplie = bouton.IsChecked == true;
            entrees.IsVisible = deplie;
            // The arrow icon points down when the section is expanded, rotated 90 degrees, and
            // points sideways when folded, at 0 degrees.
            fleche.RenderTransform = new RotateTransform(deplie ? 90 : 0);
        }

        bouton.IsCheckedChanged += (_, _) =>
        {
            Appliquer();
            // La mémorisation survit au réglage « Barre à la réouverture ».
            RetenirRepliees(menu.Cle, bouton.IsChecked != true);
        };
        // This first call applies the initial folded state without saving it. Only a user toggle
        // is persisted.
        Appliquer();
        return bouton;
    }

    private static Avalonia.Media.Geometry? Geometrie(string cle) =>
        Application.Current?.FindResource(cle) as Avalonia.Media.Geometry;

    /// <summary>Le pinceau porté par une clé dans les ressources, selon la
    /// variante de thème de la fenêtre ; gris à défaut.</summary>
    private Avalonia.Media.IBrush Brosse(string cle) =>
        this.TryFindResource(cle, ActualThemeVariant, out var res) && res is Avalonia.Media.IBrush brosse
            ? brosse : Avalonia.Media.Brushes.Gray;

    /// <summary>Construit une entrée de navigation et la mémorise pour le
    /// marquage de l'entrée active.</summary>
    private Button CreerEntree(DalsaLix.Services.Fenetres.EntreeMenu entree, string? libelle = null)
    {
        libelle ??= entree.Header ?? "";
        Avalonia.Controls.Control icone = entree.Icone is { } cle && Geometrie(cle) is { } geom
            ? new PathIcon { Data = geom }
            : new Border { Width = 16, Height = 16 };
        icone.VerticalAlignment = VerticalAlignment.Center;

        string? raccourci = Raccourci(entree.Gesture);

        // The collapsed layout has a single column for the icon. The expanded layout uses columns
        // for icon, label, shortcut and badge, in that order. The Grid.SetColumn calls below
        // depend on these indexes.
        Grid contenu = new() { ColumnDefinitions = new ColumnDefinitions(reduit ? "*" : "Auto,*,Auto,Auto") };

        Button bouton = new() { Classes = { "entree" }, Content = contenu, IsEnabled = entree.Action != null };
        Avalonia.Automation.AutomationProperties.SetName(bouton, libelle);
        ToolTip.SetTip(bouton, raccourci == null ? libelle : $"{libelle}  {raccourci}");
        bouton.Click += (_, _) => entree.Action?.Invoke();

        if (reduit)
        {
            icone.HorizontalAlignment = HorizontalAlignment.Center;
            contenu.Children.Add(icone);
            bouton.HorizontalContentAlignment = HorizontalAlignment.Center;
        }
        else
        {
            icone.Margin = new Thickness(0, 0, 8, 0);
            contenu.Children.Add(icone);
            var texte = new TextBlock
            {
                Text = libelle, Classes = { "entreeTexte" },
                TextTrimming = Avalonia.Media.TextTrimming.CharacterEllipsis,
                VerticalAlignment = VerticalAlignment.Center,
            };
            Grid.SetColumn(texte, 1);
            contenu.Children.Add(texte);
            if (raccourci != null)
            {
                var libelleTouche = new TextBlock
                {
                    Text = raccourci, Classes = { "raccourci" }, Margin = new Thickness(8, 0, 0, 0),
                };
                Grid.SetColumn(libelleTouche, 2);
                contenu.Children.Add(libelleTouche);
            }
        }

        if (entree.Compteur is { } compteur)
        {
            var libellePastille = new TextBlock();
            Border pastille = new()
            {
                Classes = { "compteur" }, Child = libellePastille, IsVisible = false,
            };
            // In a collapsed sidebar the badge is never added to the visual tree. It is still
            // registered, so the count reaches the button's tooltip through MajCompteurs.
            if (!reduit)
            {
                pastille.Margin = new Thickness(8, 0, 0, 0);
                Grid.SetColumn(pastille, 3);
                contenu.Children.Add(pastille);
            }
            pastilles.Add((compteur, pastille, libellePastille, bouton, libelle));
        }

        // Entries without a key can never be marked active. A later entry with the same key
        // replaces the earlier button in the map.
        if (entree.Cle is { } cleEntree)
            boutonsEntrees[cleEntree] = bouton;

        return bouton;
    }

    private void ConstruirePied()
    {
        Pied.Children.Clear();

        Button reglages = CreerEntree(new DalsaLix.Services.Fenetres.EntreeMenu(
            T.Shell_Reglages, () => DalsaLix.Services.Fenetres.AfficherReglages())
        { Icone = "IconeReglages", Gesture = KeyGesture.Parse(Plateforme.Geste("Meta+OemComma")) });

        var libelleBascule = reduit ? T.Shell_AgrandirBarre : T.Shell_ReduireBarre;
        Button basculer = new Button
        {
            Classes = { "pastille" },
            Content = new PathIcon { Data = Geometrie("IconePanneau"), Width = 16, Height = 16 },
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        // When Raccourci returns null, which happens outside macOS, the tooltip falls back to the
        // literal "Ctrl+Shift+S".
        ToolTip.SetTip(basculer, libelleBascule + "  " + (Raccourci(KeyGesture.Parse("Meta+Alt+S")) ?? "Ctrl+Shift+S"));
        Avalonia.Automation.AutomationProperties.SetName(basculer, libelleBascule);
        basculer.Click += (_, _) => BasculerBarre();

        if (reduit)
        {
            Pied.Children.Add(reglages);
            Pied.Children.Add(basculer);
            return;
        }

        // Étendue, le pied aligne Paramètres et, à sa droite, la bascule de
        // la barre.
        Grid pied = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto"), ColumnSpacing = 4 };
        pied.Children.Add(reglages);
        Grid.SetColumn(basculer, 1);
        pied.Children.Add(basculer);
        Pied.Children.Add(pied);
    }

    private void MajActive()
    {
        var active = shell.EntreeActive;
        foreach (var (cle, bouton) in boutonsEntrees)
            bouton.Classes.Set("active", cle == active);
    }

    private void MajCompteurs()
    {
        foreach (var (compteur, pastille, libelle, bouton, nom) in pastilles)
        {
            int valeur;
            // A counter that throws InvalidOperationException leaves its badge and tooltip exactly
            // as they were. Any other exception is not caught here.
            try { valeur = compteur(); }
            // Hors dossier — la base est alors absente —, le compteur se tait
            // jusqu'à l'ouverture d'un dossier.
            catch (InvalidOperationException) { continue; }

            // Values above 99 are capped in the label. For example, 150 shows "99+", while the
            // collapsed tooltip keeps the full number, "(150)".
            libelle.Text = valeur > 99 ? "99+" : valeur.ToString();
            // A counter of zero or below hides the badge instead of showing "0".
            pastille.IsVisible = valeur > 0;
            // Le compteur d'une barre réduite passe dans l'infobulle.
            if (reduit) ToolTip.SetTip(bouton, valeur > 0 ? $"{nom} ({valeur})" : nom);
        }
    }

    /// <summary>
    /// Le raccourci tel que macOS le porte — ⌃⌥⇧⌘ puis la touche — là où
    /// <see cref="KeyGesture.ToString"/> donne le libellé Windows. Nul hors Mac.
    /// </summary>
    private static string? Raccourci(KeyGesture? g)
    {
        // The Windows label from KeyGesture.ToString is left to callers, so every platform other
        // than macOS gets null.
        if (g == null || !OperatingSystem.IsMacOS()) return null;
        var touche = g.Key switch
        {
            >= Key.D0 and <= Key.D9 => ((int)g.Key - (int)Key.D0).ToString(),
            Key.OemComma => ",",
            var autre => autre.ToString(),
        };
        // Modifiers are emitted in the fixed order Control, Alt, Shift, Meta. For example,
        // Meta+Alt+S renders as "⌥⌘S".
        return (g.KeyModifiers.HasFlag(KeyModifiers.Control) ? "⌃" : "")
            + (g.KeyModifiers.HasFlag(KeyModifiers.Alt) ? "⌥" : "")
            + (g.KeyModifiers.HasFlag(KeyModifiers.Shift) ? "⇧" : "")
            + (g.KeyModifiers.HasFlag(KeyModifiers.Meta) ? "⌘" : "")
            + touche;
    }

    /// <summary>La barre latérale se parcourt aux flèches : Haut et Bas
    /// passent d'une entrée visible et active à sa voisine, sans boucler aux
    /// extrémités.</summary>
    private void BarreTouche(object? sender, KeyEventArgs e)
    {
        if (e.Key is not (Key.Up or Key.Down)) return;
        // The list is rebuilt on every key press, so entries in folded sections, disabled entries
        // and the footer buttons follow the current state. Folded entries are invisible, so they
        // are skipped.
        List<Button> entrees = [.. Barre.GetVisualDescendants().OfType<Button>()
            .Where(b => b.IsEffectivelyVisible && b.IsEffectivelyEnabled)];
        if (entrees.Count == 0) return;
        var courante = TopLevel.GetTopLevel(this)?.FocusManager?.GetFocusedElement() as Button;
        // Sans entrée focalisée, la première entrée prend le focus.
        var index = entrees.IndexOf(courante!);
        // The clamp keeps the index between 0 and Count - 1, so navigation stops at the first and
        // last entries and never wraps around.
        index = Math.Clamp(index + (e.Key == Key.Down ? 1 : -1), 0, entrees.Count - 1);
        entrees[index].Focus(NavigationMethod.Directional);
        e.Handled = true;
    }

    private void AfficherActif()
    {
        var vm = shell.Actif?.Vm;
        Vide.IsVisible = vm == null;
        if (vm == null)
            // L'aperçu est relu à chaque retour à l'accueil.
            MajApercu();
        BandeOnglets.IsVisible = shell.Onglets.Count > 0;
        ListeOnglets.IsVisible = shell.Onglets.Count > 1;
        // Le fil d'Ariane suit l'onglet.
        MajFilAriane();
        // The check needs the view model to be the same and the content to be present. When
        // content is null with a non-null view model, the page is rebuilt rather than skipped.
        if (ReferenceEquals(vm, affiche) && Contenu.Content != null)
        {
            // Même page : seule la feuille est remise à jour.
            MajFeuille();
            return;
        }
        // The grid state of the outgoing page is saved under its view model before the content is
        // replaced. Afterwards the old view can no longer be read.
        if (affiche != null && Contenu.Content is Avalonia.Controls.Control ancienne)
            etatsListes.AddOrUpdate(affiche, EtatGrilles.Relever(ancienne));
        affiche = vm;
        if (vm == null)
        {
            Contenu.Content = null;
            MajFeuille();
            return;
        }
        var vue = DalsaLix.Services.VuesShell.Creer(vm);
        // Sans vue enregistrée, un texte l'annonce à la place de la page.
        Contenu.Content = vue ?? new TextBlock
        {
            Text = T.Shell_PasMigree,
            Opacity = 0.6,
            TextWrapping = Avalonia.Media.TextWrapping.Wrap,
            HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center,
        };
        // The refresh runs after the view is attached. The saved grid state is reapplied only
        // after that, so the reload does not override the restored columns or selection.
        vm.Rafraichir();
        if (vue != null && etatsListes.TryGetValue(vm, out var etat))
            EtatGrilles.Remettre(vue, etat);
        MajFeuille();
    }

    /// <summary>Une feuille (compte, kit de lancement, PDF, réglages) occupe
    /// le fond atténué et la carte blanche de son contenu ; fermée, le fond
    /// s'efface.</summary>
    private void MajFeuille()
    {
        var f = shell.Actif?.Feuille;
        Voile.IsVisible = f != null;
        Feuille.Content = f?.Contenu;
        // La carte suit sa feuille : 640 au moins, sinon la largeur de la vue
        // plus sa marge.
        CarteFeuille.MaxWidth = f?.Contenu is FeuilleVue v && v.Width > 0 ? Math.Max(640, v.Width + 50) : 640;
    }

    private void BarreDeplacer(object? sender, PointerPressedEventArgs e)
    {
        // Déplacement par la barre ; un double-clic sur un espace libre
        // agrandit ou rétablit la fenêtre. Les boutons et les onglets gardent
        // leurs propres clics.
        if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed) return;
        // Presses that start inside a button or a Border with the "onglet" class are left to those
        // controls, so clicking a tab does not start a window drag.
        if (e.Source is Visual v
            && (v.FindAncestorOfType<Button>(true) is not null
                || v.FindAncestorOfType<Avalonia.Controls.Border>(true) is { } cadreOnglet
                && cadreOnglet.Classes.Contains("onglet")))
            return;
        // A second click toggles between maximized and normal. Any other click count starts a
        // drag.
        if (e.ClickCount == 2)
            WindowState = WindowState == Avalonia.Controls.WindowState.Maximized
                ? Avalonia.Controls.WindowState.Normal : Avalonia.Controls.WindowState.Maximized;
        else
            BeginMoveDrag(e);
    }

    private DalsaLix.ViewModels.OngletShell? Onglet(object? source) =>
        (source as Avalonia.StyledElement)?.DataContext as DalsaLix.ViewModels.OngletShell;
}
