using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Threading;
using Avalonia.VisualTree;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class ShellWindow : Window
{
    /// <summary>CLIC MOLETTE = FERMER L'ONGLET SOUS LE POINTEUR (CONVENTION USUELLE, INDÉPENDANTE DE L'ONGLET ACTIF).
    /// CLIC GAUCHE SUR UN ONGLET (SAUF SUR UN DE SES BOUTONS) = L'ACTIVER.</summary>
    private void OngletPressed(object? sender, PointerPressedEventArgs e)
    {
        var onglet = Onglet(sender);
        if (onglet == null) return;
        var proprietes = e.GetCurrentPoint(this).Properties;
        if (proprietes.IsMiddleButtonPressed)
        {
            _ = shell.Fermer(onglet);
            // Marking the middle press handled keeps it from also reaching the left-press
            // activation path or a parent handler.
            e.Handled = true;
        }
        else if (proprietes.IsLeftButtonPressed && (e.Source as Visual)?.FindAncestorOfType<Button>(true) == null)
        {
            shell.Actif = onglet;
        }
    }

    /// <summary>MENU CONTEXTUEL D'UN ONGLET : DÉTACHER EN FENÊTRE / FERMER CET ONGLET / FERMER LES AUTRES.</summary>
    private void OngletMenu(object? sender, ContextRequestedEventArgs e)
    {
        var onglet = Onglet(sender);
        if (onglet == null || sender is not Control ancre) return;
        var detacher = new MenuItem
        {
            Header = T.Shell_Detacher,
            Icon = new PathIcon { Data = Geometrie("IconeDetacher") }
        };
        detacher.Click += delegate
        {
            _ = shell.Detacher(onglet,
                vm => Fenetres.AfficherEnFenetre(vm));
        };
        var fermer = new MenuItem { Header = T.Shell_FermerOnglet };
        fermer.Click += delegate { _ = shell.Fermer(onglet); };
        // Closing the others only makes sense when there is at least one other tab.
        var fermerAutres = new MenuItem { Header = T.Shell_FermerAutres, IsEnabled = shell.Onglets.Count > 1 };
        fermerAutres.Click += delegate { _ = shell.FermerAutres(onglet); };
        var menu = new ContextMenu { ItemsSource = new Control[] { detacher, fermer, fermerAutres } };
        menu.Open(ancre);
        e.Handled = true;
    }

    /// <summary>Le bouton « Tous les onglets » de la bande : un MenuFlyout ancré au bouton, où l'onglet actif est
    /// coché (la liste se reconstruit à chaque ouverture).</summary>
    private void ListeOngletsClick(object? sender, RoutedEventArgs e)
    {
        // The list is rebuilt on each click so titles, order and the checked active tab are
        // current.
        var entrees = shell.Onglets.Select(o =>
        {
            var item = new MenuItem
            {
                Header = o.Titre,
                Icon = o.EstActif ? new PathIcon { Data = Geometrie("IconeCoche") } : null
            };
            item.Click += delegate { shell.Actif = o; };
            return (Control)item;
        }).ToList();
        var flyout = new MenuFlyout { ItemsSource = entrees, Placement = PlacementMode.BottomEdgeAlignedRight };
        flyout.ShowAt(ListeOnglets);
    }

    /// <summary>RACCOURCIS DU SHELL : LES MÊMES SUR TOUTES LES PLATE-FORMES, AVEC CMD (MÉTA) COMME MODIFICATEUR
    /// SUR MAC.</summary>
    private void AjouterRaccourcis()
    {
        var mac = OperatingSystem.IsMacOS();
        // On macOS the same actions use Cmd, with brackets in place of arrows and Tab for history
        // and tab cycling.
        Raccourci(mac ? "Meta+Alt+S" : "Ctrl+Shift+S", BasculerBarre);
        Raccourci(mac ? "Meta+OemOpenBrackets" : "Alt+Left", shell.Reculer);
        Raccourci(mac ? "Meta+OemCloseBrackets" : "Alt+Right", shell.Avancer);
        Raccourci(mac ? "Meta+K" : "Ctrl+K", Rechercher);
        // Ctrl/Cmd+W closes only the active tab and does nothing when no tab is active.
        Raccourci(mac ? "Meta+W" : "Ctrl+W",
            () => { if (shell.Actif is { } onglet) _ = shell.Fermer(onglet); });
        // CYCLE DES ONGLETS
        Raccourci(mac ? "Meta+Shift+OemOpenBrackets" : "Ctrl+Shift+Tab", () => OngletVoisin(-1));
        Raccourci(mac ? "Meta+Shift+OemCloseBrackets" : "Ctrl+Tab", () => OngletVoisin(1));
        // Réglages et Quitter : sur macOS le menu natif les porte ; ailleurs la barre gérée ne fait
        // qu'afficher leurs raccourcis.
        if (mac) return;
        Raccourci("Ctrl+OemComma", () => _ = Fenetres.AfficherReglages());
        Raccourci("Ctrl+Q", () => _ = Fenetres.Proteger(Fenetres.Quitter));
    }

    /// <summary>RAMÈNE L'ONGLET ACTIF EN TÊTE DE LA BANDE S'IL N'Y EST PAS ENTIÈREMENT VISIBLE, PUIS REMET LE
    /// DÉFILEMENT AU DÉBUT ; RIEN S'IL EST DÉJÀ VISIBLE.</summary>
    private void RamenerActif()
    {
        if (shell.Actif is not { } actif) return;

        var conteneur = ItemsOnglets.ContainerFromItem(actif);
        if (conteneur is null) return; // pas de conteneur pour l'onglet actif
        // TranslatePoint yields null when the two visuals share no common ancestor, so nothing is
        // changed in that case.
        if (conteneur.TranslatePoint(default, DefilementOnglets) is not { } gauche) return;   // X RELATIF AU DÉFILEMENT
        // The 0.5 tolerance absorbs sub-pixel rounding between the translated position and the
        // viewport width, so a tab that fits exactly is not treated as clipped.
        if (gauche.X >= 0 && gauche.X + conteneur.Bounds.Width <= DefilementOnglets.Viewport.Width + 0.5)
            return;                                                        // DÉJÀ VISIBLE ENTIÈREMENT : RIEN À FAIRE
        var index = shell.Onglets.IndexOf(actif);
        // Moving the tab to the head rather than scrolling to it is what lets the offset reset
        // below show it; index 0 is already at the head and needs no move.
        if (index > 0) shell.Onglets.Move(index, 0);
        DefilementOnglets.Offset = default;                                // LE DÉFILEMENT REVIENT AU DÉBUT
    }

    /// <summary>PASSE À L'ONGLET VOISIN DANS LE SENS DONNÉ, CIRCULAIRE ENTRE LES EXTRÉMITÉS.</summary>
    private void OngletVoisin(int sens)
    {
        // With fewer than two tabs there is no neighbour, and without an active tab there is no
        // starting index.
        if (shell.Onglets.Count < 2 || shell.Actif is not { } actif) return;
        var index = shell.Onglets.IndexOf(actif);
        // Adding Count before the modulo keeps the index non-negative when stepping back from the
        // first tab: with 4 tabs at index 0, (0 - 1 + 4) % 4 = 3, the last tab.
        shell.Actif = shell.Onglets[(index + sens + shell.Onglets.Count) % shell.Onglets.Count];
    }

    /// <summary>OUVRE LA RECHERCHE, PUIS DONNE LE FOCUS À LA RechercheVue RÉELLEMENT VISIBLE UNE FOIS CHARGÉE.</summary>
    public void Rechercher()
    {
        // Opening search while a sheet is open is refused, matching the sheet rule used when
        // closing the window.
        if (shell.FeuilleOuverte) return;   // PAS DE RECHERCHE QUAND UNE FEUILLE EST OUVERTE
        Fenetres.Rechercher();
        // The focus is posted at Loaded priority so the search view exists and is laid out before
        // it is searched for; several RechercheVue may exist, so only the effectively visible one
        // is focused.
        Dispatcher.UIThread.Post(delegate
        {
            this.GetVisualDescendants().OfType<RechercheVue>().FirstOrDefault(v => v.IsEffectivelyVisible)?.Focaliser();
        }, DispatcherPriority.Loaded);
    }

    private void RechercheClick(object? sender, RoutedEventArgs e)
    {
        Rechercher();
    }

    private void BasculerBarreClick(object? sender, RoutedEventArgs e)
    {
        BasculerBarre();
    }

    private void ReculerClick(object? sender, RoutedEventArgs e)
    {
        shell.Reculer();
    }

    private void AvancerClick(object? sender, RoutedEventArgs e)
    {
        shell.Avancer();
    }

    /// <summary>LE FIL D'ARIANE AFFICHE LA RUBRIQUE DE L'ONGLET ACTIF AVEC SON ICÔNE ; LA RUBRIQUE ET SA SÉPARATRICE
    /// NE SONT VISIBLES QUE SI L'ENTRÉE ACTIVE EST RELIÉE À UN MENU PRINCIPAL.</summary>
    private void MajFilAriane()
    {
        FilAriane.IsVisible = shell.Actif != null;
        // The rubric key is the part before the first dot, e.g. "ventes.factures" gives "ventes";
        // a key with no dot is used whole.
        var cle = shell.EntreeActive?.Split('.')[0];   // LA RUBRIQUE EST LE PREMIER NIVEAU DE LA CLÉ
        rubriqueAffichee = cle == null ? null : menusCourants.OfType<Fenetres.RubriqueMenu>().FirstOrDefault(m => m.Cle == cle);
        Rubrique.IsVisible = FilSeparateur.IsVisible = rubriqueAffichee != null;
        if (rubriqueAffichee == null) return;
        RubriqueNom.Text = rubriqueAffichee.Header;
        // A rubric without its own icon falls back to the tools icon.
        RubriqueIcone.Data = Geometrie(rubriqueAffichee.Icone ?? "IconeOutils");
    }

    /// <summary>LANCE LA PREMIÈRE ACTION DE LA RUBRIQUE AFFICHÉE.</summary>
    private void RubriqueClick(object? sender, RoutedEventArgs e)
    {
        if (rubriqueAffichee?.Menu is not { } menu) return;
        // Entries without an action, such as separators or placeholders, are skipped; if none has
        // one, the click does nothing.
        menu.Items.OfType<Fenetres.EntreeMenu>().FirstOrDefault(x => x.Action != null)?.Action?.Invoke();
    }

    /// <summary>RESPONSIVE : SOUS LE SEUIL, LA PASTILLE DE RECHERCHE SE RÉDUIT (TEXTE CACHÉ) ET LE NOM DE LA
    /// SOCIÉTÉ EST MASQUÉ.</summary>
    private void Compacter(bool etroit)
    {
        Recherche.Width = etroit ? 40 : 220;
        RechercheTexte.IsVisible = RechercheRaccourci.IsVisible = SocieteNom.IsVisible = !etroit;
    }

    /// <summary>REMPLIT LA SOCIÉTÉ ET LES INITIALES DU PROFIL : L'UTILISATEUR EST SON RESPONSABLE SI IL EST CONNU,
    /// SINON LE NOM DE SESSION DE LA BASE, SINON LE NOM DU COMPTE SYSTÈME.</summary>
    private void MajEntete()
    {
        SocieteNom.Text = Donnees.Societe.Nom;
        ProfilInitiales.Text = Initiales(NomUtilisateur());
    }

    private static string NomUtilisateur()
    {
        // The order is the linked manager when the setting and the record both exist, then a
        // non-empty session name, then the system account name.
        return ReglagesCrm.MoiId is { } id && Donnees.Responsable(id) is { } moi
            ? moi.ToString()
            : Base.Utilisateur is { Length: > 0 } session ? session : Environment.UserName;
    }

    /// <summary>Initiales des deux premiers mots du nom ; « ? » si le nom n'en a aucun.</summary>
    private static string Initiales(string nom)
    {
        // Separators and repeated separators give no empty words, so "jean-paul.martin" gives
        // "JP"; only the first two words count.
        var initiales = new string(nom.Split([' ', '.', '_', '-'], StringSplitOptions.RemoveEmptyEntries)
            .Take(2).Select(m => char.ToUpperInvariant(m[0])).ToArray());
        // A name made only of separators, or an empty one, gives "?" so the profile badge is never
        // blank.
        return initiales.Length > 0 ? initiales : "?";
    }

    /// <summary>MENU DE LA SOCIÉTÉ : LES SOCIÉTÉS DE LA BASE, LA COURANTE COCHÉE, PUIS « AUTRE SOCIÉTÉ ».
    /// LE CHANGEMENT PASSE PAR Fenetres.Proteger.</summary>
    private void SocieteClick(object? sender, RoutedEventArgs e)
    {
        List<Models.Societe> societes;
        // Only database and state errors are turned into a message; any other exception still
        // propagates.
        try { societes = Base.Societes(); }
        catch (Exception ex) when (ex is Npgsql.NpgsqlException or InvalidOperationException)
        {
            Fenetres.Informer(ex is Npgsql.NpgsqlException npg ? Base.Message(npg) : ex.Message);
            return;
        }

        var entrees = new List<Control>();
        foreach (var societe in societes)
        {
            var item = new MenuItem
            {
                Header = societe.Nom,
                Icon = societe.Id == Donnees.SocieteId ? new PathIcon { Data = Geometrie("IconeCoche") } : null
            };
            // Switching company goes through Fenetres.Proteger, like the "other company" entry and
            // sign-out, so it is guarded in the same way.
            item.Click += (_, _) => Fenetres.Proteger(() => Fenetres.ChangerDeSociete(societe));
            entrees.Add(item);
        }

        entrees.Add(new Separator());
        var autre = new MenuItem { Header = T.Shell_AutreSociete };
        autre.Click += (_, _) => Fenetres.Proteger(Fenetres.ChangerDeSociete);
        entrees.Add(autre);

        var flyout = new MenuFlyout { ItemsSource = entrees, Placement = PlacementMode.BottomEdgeAlignedRight };
        flyout.ShowAt(Societe);
    }

    /// <summary>LE BOUTON PROFIL OUVRE UN FLYOUT DONT LE CONTENU EST RECONSTRUIT À CHAQUE OUVERTURE.</summary>
    private void PreparerProfil()
    {
        var flyout = new Flyout { Placement = PlacementMode.BottomEdgeAlignedRight };
        // The content is rebuilt on every opening so the name and read-only role reflect the
        // current session.
        flyout.Opening += delegate { flyout.Content = ConstruireProfil(flyout); };
        Profil.Flyout = flyout;
    }

    private Control ConstruireProfil(Flyout flyout)
    {
        var panneau = new StackPanel { Spacing = 2, MinWidth = 230 };
        panneau.Children.Add(new TextBlock
        {
            Text = NomUtilisateur(), FontWeight = FontWeight.SemiBold, FontSize = 15,
            Foreground = Brosse("SystemControlForegroundBaseHighBrush"), Margin = new Thickness(8, 4, 8, 0)
        });
        panneau.Children.Add(new TextBlock
        {
            Text = Base.LectureSeule ? T.Shell_RoleLecture : T.Shell_RoleEditeur, FontSize = 12,
            Foreground = Brosse("TexteSecondaire"), Margin = new Thickness(8, 0, 8, 0)
        });
        panneau.Children.Add(new Border { Height = 1, Margin = new Thickness(0, 8), Background = Brosse("Bordure") });
        panneau.Children.Add(LigneProfil(T.Shell_MonProfil, "IconeUtilisateur", null));
        panneau.Children.Add(LigneProfil(T.Shell_Preferences, "IconeReglages", delegate
        {
            // The flyout is hidden before the action so it does not stay open over the settings
            // window or the sign-out.
            flyout.Hide();
            Fenetres.AfficherReglages();
        }));
        panneau.Children.Add(LigneProfil(T.Shell_SeDeconnecter, "IconeDeconnexion", delegate
        {
            flyout.Hide();
            Fenetres.Proteger(Fenetres.SeDeconnecter);
        }));
        return panneau;
    }

    /// <summary>LIGNE DU POPUP PROFIL : UN BOUTON DE CLASSE « ENTREE » ; SANS ACTION, IL EST DÉSACTIVÉ ET MARQUÉ
    /// « BIENTÔT ».</summary>
    private Button LigneProfil(string texte, string icone, Action? action)
    {
        var contenu = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"), ColumnSpacing = 8 };
        contenu.Children.Add(new PathIcon { Data = Geometrie(icone), VerticalAlignment = VerticalAlignment.Center });
        var libelle = new TextBlock { Text = texte, Classes = { "entreeTexte" }, VerticalAlignment = VerticalAlignment.Center,
            Foreground = Brosse("SystemControlForegroundBaseHighBrush") };
        Grid.SetColumn(libelle, 1);
        contenu.Children.Add(libelle);
        if (action == null)
        {
            var bientot = new TextBlock { Text = T.Shell_Bientot, FontSize = 11, VerticalAlignment = VerticalAlignment.Center,
                Foreground = Brosse("TexteTertiaire") };
            Grid.SetColumn(bientot, 2);
            contenu.Children.Add(bientot);
        }
        var ligne = new Button { Classes = { "entree" }, Content = contenu, IsEnabled = action != null };
        // The null-conditional call keeps the handler harmless for a line without an action, which
        // is disabled anyway.
        ligne.Click += (_, _) => action?.Invoke();
        return ligne;
    }

    /// <summary>FERME L'ONGLET DU BOUTON.</summary>
    private async void FermerClick(object? sender, RoutedEventArgs e)
    {
        if (Onglet(sender) is { } onglet)
            await shell.Fermer(onglet);
    }

    /// <summary>BOUTON DÉTACHER : L'ONGLET EST AFFICHÉ DANS SA PROPRE FENÊTRE.</summary>
    private async void DetacherClick(object? sender, RoutedEventArgs e)
    {
        if (Onglet(sender) is { } onglet)
            await shell.Detacher(onglet, vm => Fenetres.AfficherEnFenetre(vm));
    }

    private void RecapAnnuler(object? sender, RoutedEventArgs e)
    {
        shell.Repondre(ChoixModifications.Annuler);
    }

    private void RecapAbandonner(object? sender, RoutedEventArgs e)
    {
        shell.Repondre(ChoixModifications.Abandonner);
    }

    private void RecapEnregistrer(object? sender, RoutedEventArgs e)
    {
        shell.Repondre(ChoixModifications.EnregistrerTout);
    }

    /// <summary>SAUF FERMETURE AUTORISÉE OU ARRÊT DE L'APPLICATION / DU SYSTÈME, LA FERMETURE EST ANNULÉE : ON TENTE
    /// DE FERMER TOUS LES ONGLETS, PUIS LA FENÊTRE SE CACHE.</summary>
    protected override void OnClosing(WindowClosingEventArgs e)
    {
        base.OnClosing(e);
        // Only an explicit authorised close or an application or system shutdown really closes the
        // window and stops the two timers; every other close request is cancelled and turned into
        // a guarded close of the tabs.
        if (fermetureAutorisee || e.CloseReason is WindowCloseReason.ApplicationShutdown or WindowCloseReason.OSShutdown)
        {
            suivi.Stop();
            compteurs.Stop();
            return;
        }
        e.Cancel = true;
        // The tab-closing work is asynchronous and cannot hold the closing event, so it runs
        // fire-and-forget after the cancellation.
        _ = FermerSiPossible();
    }

    private async Task FermerSiPossible()
    {
        // The window hides only when no sheet is open and every tab agreed to close; otherwise it
        // stays as it is.
        if (shell.FeuilleOuverte || !await shell.FermerTout())
            return;
        Hide();
    }
}
