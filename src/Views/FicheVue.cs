using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// La vue d'une fiche : elle se pose dans un onglet du shell, ou dans sa propre fenêtre.
/// Elle partage le tronc commun d'IHoteFiche avec FicheWindow, par ComportementsFiche.
/// Arrimée au shell, elle retient l'ordre des colonnes et la taille de la vue.
/// </summary>
public class FicheVue : UserControl, IHoteFiche
{
    private readonly ComportementsFiche comportements;
    private StackPanel? actions;

    protected override Type StyleKeyOverride => typeof(UserControl);

    public FicheVue()
    {
        comportements = new ComportementsFiche(this, this);
        // Each handler is kept in a local so the same delegate instance can later be removed. A
        // fresh lambda would never match the one that was added.
        EventHandler<WindowClosingEventArgs> retenir = (_, _) => RetenirDisposition();
        EventHandler<Avalonia.Controls.ApplicationLifetimes.ShutdownRequestedEventArgs> quitter = (_, _) => RetenirDisposition();
        EventHandler<DataGridColumnEventArgs> deplacee = (_, _) => RetenirDisposition();
        EventHandler<PointerReleasedEventArgs> relache = (_, _) => RetenirDisposition();
        // The application lifetime is read once, at construction. It is null outside a classic
        // desktop lifetime, which is why each use below is guarded.
        var appli = global::Avalonia.Application.Current?.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime;
        Window? shell = null;
        AttachedToVisualTree += (_, _) =>
        {
            PoserActions();
            // Dans le shell : la disposition des grilles est suivie et retenue à la fermeture.
            if (TopLevel.GetTopLevel(this) is ShellWindow c)
            {
                // Layout tracking starts only when the top level is the shell. In a FicheWindow
                // nothing is tracked or saved from here.
                PositionsFenetres.SuivreVue(this, GetType().Name);
                shell = c;
                c.Closing += retenir;
                if (appli != null) appli.ShutdownRequested += quitter;
                foreach (var g in this.GetLogicalDescendants().OfType<DataGrid>())
                {
                    // Removing before adding keeps a single subscription when the view is detached
                    // and attached again.
                    g.ColumnReordered -= deplacee;
                    g.ColumnReordered += deplacee;
                    // Passing true receives the release even after the grid has marked it handled,
                    // so a column resize done with the pointer is still saved.
                    g.RemoveHandler(InputElement.PointerReleasedEvent, relache);
                    g.AddHandler(InputElement.PointerReleasedEvent, relache,
                        RoutingStrategies.Bubble, true);
                }
            }
            // Dans une FicheWindow, c'est la fenêtre qui installe les comportements.
            if (!Autonome) return;
            comportements.Installer(false);
            comportements.Demarrer(false);
            // Both calls are posted at Loaded priority so they run only after the view is laid
            // out.
            Dispatcher.UIThread.Post(comportements.AjouterPliDuMenu, DispatcherPriority.Loaded);
            Dispatcher.UIThread.Post(comportements.MontrerLignesChoisies, DispatcherPriority.Loaded);
        };
        DetachedFromVisualTree += (_, _) =>
        {
            comportements.Arreter();
            // Only a view attached to the shell subscribed, so only that view has handlers to
            // remove and a layout to save.
            if (shell == null) return;
            shell.Closing -= retenir;
            if (appli != null) appli.ShutdownRequested -= quitter;
            shell = null;
            // Detaching, such as when a tab closes, also saves the layout, because the shell's
            // Closing event will not reach this view afterwards.
            PositionsFenetres.RetenirVue(this, GetType().Name);
        };
    }

    /// <summary>
    /// Place la barre d'actions en haut du contenu de la vue, dans un DockPanel.
    /// </summary>
    private void PoserActions()
    {
        // This does nothing when no action bar is set or the bar already has a parent. A second
        // attach therefore leaves the DockPanel as it is.
        if (Actions is not { Parent: null } panneau) return;
        var existant = Content as Control;
        // The existing content is removed first because a control can have only one parent.
        Content = null;
        panneau.Margin = new Avalonia.Thickness(12, 12, 12, 0);
        var racine = new DockPanel();
        DockPanel.SetDock(panneau, Dock.Top);
        racine.Children.Add(panneau);
        // The last child of a DockPanel fills the remaining space, so the former content sits
        // below the bar.
        if (existant != null) racine.Children.Add(existant);
        Content = racine;
    }

    /// <summary>
    /// Annule l'édition de la grille et ouvre le pdf du modèle.
    /// </summary>
    public void OuvrirPdf(object? sender, TappedEventArgs e)
    {
        (sender as DataGrid)?.CancelEdit();
        (DataContext as IAccepteLesPdf)?.OuvrirPdfCommand.Execute(null);
    }

    public StackPanel? Actions
    {
        get => actions;
        set
        {
            actions = value;
            // A BarreActions learns its host at assignment, even before the view is attached.
            if (value is BarreActions barre) barre.Hote = this;
        }
    }

    /// <summary>
    /// Hors d'une FicheWindow, la vue installe elle-même ses comportements.
    /// </summary>
    private bool Autonome => TopLevel.GetTopLevel(this) is not FicheWindow;

    /// <summary>
    /// Dimensions souhaitées pour la fenêtre ; NaN quand la vue n'en fixe pas.
    /// </summary>
    public double FenetreLargeur { get; set; } = double.NaN;
    public double FenetreHauteur { get; set; } = double.NaN;
    public double FenetreLargeurMin { get; set; } = double.NaN;

    public void ValiderSaisie() => comportements.ValiderSaisie();

    /// <summary>
    /// Dans le shell, ferme l'onglet de la fiche ; sinon ferme la fenêtre.
    /// </summary>
    protected void Fermer()
    {
        if (TopLevel.GetTopLevel(this) is ShellWindow f)
        {
            // The tab is found by view model reference. If no tab matches, nothing is closed.
            if (f.Shell.Onglets.FirstOrDefault(o => o.Vm == DataContext) is { } onglet)
                f.Shell.Fermer(onglet);
        }
        else (TopLevel.GetTopLevel(this) as Window)?.Close();
    }

    /// <summary>
    /// Recharger les listes visibles.
    /// </summary>
    protected void Rafraichir() => comportements.Rafraichir();

    public void Nouveau(object? sender, RoutedEventArgs e) => comportements.Nouveau(sender, e);

    public void AjouterEnSaisie(object? sender, RoutedEventArgs e) => comportements.AjouterEnSaisie(sender, e);

    /// <summary>
    /// Clic sur une ligne : confié aux comportements communs.
    /// </summary>
    public void OuvrirLigne(object? sender, TappedEventArgs e) => comportements.OuvrirLigne(sender, e);

    public void OuvrirSelection(DataGrid grille) => comportements.OuvrirSelection(grille);

    /// <summary>
    /// Ouvre l'élément choisi d'une grille ; par défaut, selon les comportements communs.
    /// </summary>
    public virtual void OuvrirLigneChoisie(DataGrid grille, object ligne)
        => comportements.OuvrirLigneParDefaut(grille, ligne);

    /// <summary>
    /// Enregistre l'ordre des colonnes et la taille de la vue.
    /// </summary>
    private void RetenirDisposition()
    {
        PositionsFenetres.RetenirVue(this, GetType().Name);
    }

}
