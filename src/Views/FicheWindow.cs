using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using DalsaLix.Services;
using DalsaLix.ViewModels;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.Views;

/// <summary>
/// La fenêtre propre d'une fiche : raccourcis d'enregistrement, d'impression et de fermeture,
/// pris sur le DataContext, et contrôle de sortie avant la fermeture.
/// </summary>
public class FicheWindow : Window, IHoteFiche
{
    private readonly ComportementsFiche comportements;

    protected override Type StyleKeyOverride => typeof(Window);

    public FicheWindow()
    {
        comportements = new ComportementsFiche(this, this);
        // These default sizes apply before any size the view sets for its window.
        Width = 860;
        Height = 620;

        NativeMenu.SetMenu(this, Fenetres.Menu(this));

        // The lists are reloaded each time the window is activated, so changes made in other
        // windows show up here.
        Activated += (_, _) => Rafraichir();

        var gestes = KeyBindings;
        gestes.Add(new KeyBinding { Gesture = new KeyGesture(Key.S, Plateforme.Cmd),
            Command = new RelayCommand(() =>
            {
                // Pending grid input is committed first so the save includes the cell still being
                // edited.
                ValiderSaisie();
                (DataContext as ViewModelBase)?.EnregistrerCommand.Execute(null);
            }) });
        gestes.Add(new KeyBinding { Gesture = new KeyGesture(Key.P, Plateforme.Cmd),
            Command = new RelayCommand(() => (DataContext as ViewModelBase)?.ImprimerCommand.Execute(null)) });
        gestes.Add(new KeyBinding { Gesture = new KeyGesture(Key.W, Plateforme.Cmd),
            Command = new RelayCommand(Close) });

        // Behaviours are installed at construction, but they start only once the window has
        // opened.
        comportements.Installer(true);

        Opened += (_, _) => comportements.Demarrer(true);

        Closed += (_, _) =>
        {
            comportements.Arreter();
            (DataContext as ViewModelBase)?.Ferme();
        };
    }

    public void ValiderSaisie() => comportements.ValiderSaisie();

    /// <summary>
    /// Recharger les listes de la fenêtre.
    /// </summary>
    protected void Rafraichir() => comportements.Rafraichir();

    private bool fermetureAcceptee;

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        // The edit is committed before the exit check so the view model sees the latest values.
        ValiderSaisie();
        base.OnClosing(e);
        // Pas de nouveau contrôle de sortie une fois la fermeture acceptée.
        if (fermetureAcceptee) return;
        if (DataContext is not ViewModelBase vm) return;

        var fermer = vm.PeutFermer();
        // When PeutFermer has already completed with true, closing goes ahead without being
        // cancelled.
        if (fermer.IsCompletedSuccessfully && fermer.Result) return;

        // In every other case, including a pending answer, this close is cancelled and the answer
        // is awaited.
        e.Cancel = true;
        _ = FermerApres(fermer);
    }

    private async Task FermerApres(Task<bool> reponse)
    {
        // On false the window stays open and the flag remains unset, so the next close asks again.
        if (!await reponse) return;
        fermetureAcceptee = true;
        Close();
    }

    public void Nouveau(object? sender, RoutedEventArgs e) => comportements.Nouveau(sender, e);

    public void AjouterEnSaisie(object? sender, RoutedEventArgs e) => comportements.AjouterEnSaisie(sender, e);

    /// <summary>
    /// Clic sur une ligne : confié aux comportements communs.
    /// </summary>
    public void OuvrirLigne(object? sender, TappedEventArgs e) => comportements.OuvrirLigne(sender, e);

    public void OuvrirSelection(DataGrid grille) => comportements.OuvrirSelection(grille);

    /// <summary>
    /// Confie l'ouverture à la FicheVue contenue, s'il y en a une ; sinon, comportement par défaut.
    /// </summary>
    public virtual void OuvrirLigneChoisie(DataGrid grille, object ligne)
    {
        // The first FicheVue found in the logical tree receives the call.
        var vue = this.GetLogicalDescendants().OfType<FicheVue>().FirstOrDefault();
        if (vue != null) vue.OuvrirLigneChoisie(grille, ligne);
        else comportements.OuvrirLigneParDefaut(grille, ligne);
    }
}
