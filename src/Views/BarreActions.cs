using System;
using System.Windows.Input;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using DalsaLix.Services;
using DalsaLix.ViewModels;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.Views;

/// <summary>
/// Le composant « barre des actions », partagé par toutes les vues.
/// On pose <c>&lt;ns:BarreActionsFiche/&gt;</c> ou <c>&lt;ns:BarreActionsListe/&gt;</c> et ses
/// boutons sont déjà là, câblés aux commandes du ViewModel par leur nom.
///
/// L'apparence n'est pas ici : ce n'est qu'une <c>StackPanel</c> en <c>Classes="barre"</c>.
/// </summary>
public abstract partial class BarreActions : StackPanel
{
    public static readonly StyledProperty<string?> InfobulleNouveauProperty =
        AvaloniaProperty.Register<BarreActions, string?>(nameof(InfobulleNouveau));

    public static readonly StyledProperty<string?> InfobullePrecedentProperty =
        AvaloniaProperty.Register<BarreActions, string?>(nameof(InfobullePrecedent));

    public static readonly StyledProperty<string?> InfobulleSuivantProperty =
        AvaloniaProperty.Register<BarreActions, string?>(nameof(InfobulleSuivant));

    public static readonly StyledProperty<string?> NomNouveauProperty =
        AvaloniaProperty.Register<BarreActions, string?>(nameof(NomNouveau));

    // Le ViewModel suivi (le DataContext) : c'est lui qui dit « il y a du non-enregistré ».
    private ViewModelBase? suivi;

    // Les boutons des deux barres, posés par le constructeur de chacune ; BoutonNouveau porte le nom accessible.
    protected Button enregistrer = null!, nouveau = null!, imprimer = null!, supprimer = null!, precedent = null!, suivant = null!;
    protected Button? BoutonNouveau;

    /// <summary>
    /// Makes this bar pick up the StackPanel styles and theme instead of looking for a style keyed
    /// on BarreActions.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(StackPanel);

    public string? InfobulleNouveau
    {
        get => GetValue(InfobulleNouveauProperty);
        set => SetValue(InfobulleNouveauProperty, value);
    }

    public string? InfobullePrecedent
    {
        get => GetValue(InfobullePrecedentProperty);
        set => SetValue(InfobullePrecedentProperty, value);
    }

    public string? InfobulleSuivant
    {
        get => GetValue(InfobulleSuivantProperty);
        set => SetValue(InfobulleSuivantProperty, value);
    }

    public string? NomNouveau
    {
        get => GetValue(NomNouveauProperty);
        set => SetValue(NomNouveauProperty, value);
    }

    // Le nom accessible du bouton Nouveau suit NomNouveau, à défaut le libellé commun.
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // BoutonNouveau is null until the subclass constructor sets it, so a value set before then
        // is not applied here; the subclasses set the name themselves when they build the button.
        if (e.Property == NomNouveauProperty && BoutonNouveau is { } bn)
            bn.SetValue(AutomationProperties.NameProperty, NomNouveau ?? T.Commun_Nouveau);
    }

    /// <summary>
    /// La vue qui possède cette barre.
    /// </summary>
    public FicheVue? Hote { get; set; }

    protected BarreActions()
    {
        Classes.Add("barre");
        Margin = new Thickness(0);
    }

    // Le dessin d'un bouton — une Geometry des ressources de l'application.
    protected static Geometry? Dessin(string cle) =>
        Application.Current?.FindResource(cle) as Geometry;

    // Un bouton portant le nom de l'action en regard de son dessin.
    protected Button Principal(string nom, string icone, string commande,
        StyledProperty<string?> tip)
    {
        var b = new Button { Content = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            Children =
            {
                new PathIcon { Data = Dessin(icone), Width = 14, Height = 14 },
                new TextBlock { Text = nom },
            },
        } };
        b.Classes.Add("accent");
        b.Classes.Add("pilule");
        b.Classes.Add("compact");
        b.SetValue(AutomationProperties.NameProperty, nom);
        MenuContextuel.SetIcone(b, Dessin(icone));
        // The command is bound by name against the inherited DataContext, so a ViewModel without
        // that command leaves the button with no command.
        b.Bind(Button.CommandProperty, new Binding(commande));
        // The tooltip follows the bar's styled property, so changing the tip on the bar from XAML
        // updates the button live.
        b.Bind(ToolTip.TipProperty, this.GetObservable(tip));
        return b;
    }

    // Le raccourci de clavier d'un bouton, rattaché à la fenêtre où il vit — le câblage
    // commun à l'enregistrement et à l'impression.
    protected void Raccourci(Button bouton, Key touche)
    {
        // Remembers the window the binding was added to, so detaching removes it from that same
        // window even after this bar has left the tree.
        TopLevel? haut = null;
        var lien = new KeyBinding
        {
            Gesture = new KeyGesture(touche, Plateforme.Cmd),
            Command = new RelayCommand(() =>
            {
                // Un bouton caché ou grisé ne répond pas au raccourci ; la saisie en cours
                // est validée avant la commande.
                if (!bouton.IsEffectivelyVisible || !bouton.IsEffectivelyEnabled) return;
                // The field being edited is committed first, so the command sees the value just
                // typed rather than the previous one.
                Hote?.ValiderSaisie();
                // CanExecute is checked again here because a KeyBinding does not go through the
                // button's own enabled state.
                if (bouton.Command?.CanExecute(null) == true) bouton.Command.Execute(null);
            }, () => bouton.IsEffectivelyVisible && bouton.IsEffectivelyEnabled),
        };
        // The binding lives on the window, not on the bar, so the shortcut works wherever focus
        // is; it is added on each attach and removed on each detach, so it is never registered
        // twice.
        AttachedToVisualTree += (_, _) =>
        {
            haut = TopLevel.GetTopLevel(this);
            haut?.KeyBindings.Add(lien);
        };
        DetachedFromVisualTree += (_, _) =>
        {
            haut?.KeyBindings.Remove(lien);
            haut = null;
        };
    }

    // «Enregistrer» est commun aux deux barres ; il prend la classe « modifie » quand le
    // ViewModel suivi a des changements.
    protected Button BoutonEnregistrer()
    {
        // The same shortcut text serves as both the accessible name and the tooltip.
        enregistrer = Icone("IconeEnregistrer", "EnregistrerCommand",
            Plateforme.AvecCmd(T.Commun_EnregistrerRaccourci),
            Plateforme.AvecCmd(T.Commun_EnregistrerRaccourci));
        Raccourci(enregistrer, Key.S);
        enregistrer.Classes.Add("accent");
        DataContextChanged += (_, _) => Suivre();
        return enregistrer;
    }

    private void Suivre()
    {
        // Unsubscribing from the previous ViewModel keeps an old DataContext from holding this bar
        // alive or repainting it after a switch.
        if (suivi is not null) suivi.PropertyChanged -= SurChangement;
        suivi = DataContext as ViewModelBase;
        if (suivi is not null) suivi.PropertyChanged += SurChangement;
        // Run on every DataContext change, including to null, where the highlight is cleared
        // because Modifie then counts as false.
        MajModifie();
    }

    // Modifie, ou la propriété vide (« tout a changé »).
    private void SurChangement(object? s, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // A null or empty property name means every property may have changed, so Modifie is read
        // again.
        if (e.PropertyName is nameof(ViewModelBase.Modifie) or null or "") MajModifie();
    }

    private void MajModifie()
        => enregistrer?.Classes.Set("modifie", suivi?.Modifie ?? false);

    // Un bouton à dessin seul.
    protected Button Icone(string icone, string? commande, string nom, string? infobulle,
        string? style = null, StyledProperty<string?>? tip = null)
    {
        var b = new Button { Content = new PathIcon { Data = Dessin(icone) } };
        b.Classes.Add("icone");
        if (style is not null) b.Classes.Add(style);
        b.SetValue(AutomationProperties.NameProperty, nom);
        if (commande is not null)
            b.Bind(Button.CommandProperty, new Binding(commande));
        // A bound tip wins over the fixed infobulle text; the two are never combined.
        if (tip is not null)
            b.Bind(ToolTip.TipProperty, this.GetObservable(tip));
        else
            ToolTip.SetTip(b, infobulle);
        return b;
    }
}

/// <summary>
/// La barre d'une FICHE : la fiche est le principal — Nouveau n'y est qu'une icône
/// secondaire, et les flèches de navigation y ont du sens.
/// </summary>
public class BarreActionsFiche : BarreActions
{
    // La position, liée au ViewModel.
    private readonly TextBlock position;
    private bool sansNouveau;
    private bool sansImprimer;
    private bool sansSupprimer;
    private bool sansNavigation;

    public BarreActionsFiche()
    {
        // The field is also assigned inside BoutonEnregistrer; it is reassigned here with the same
        // button.
        enregistrer = BoutonEnregistrer();
        nouveau = Icone("IconeNouveau", null, T.Commun_Nouveau, null,
            tip: BarreActions.InfobulleNouveauProperty);
        BoutonNouveau = nouveau;
        // Repasse par la vue hôte, pas par Command= du Button : voir FicheVue.Nouveau.
        nouveau.Click += (_, e) => Hote?.Nouveau(nouveau, e);

        imprimer = Icone("IconeImprimer", "ImprimerCommand",
            T.Commun_ImprimerFiche, Plateforme.AvecCmd(T.Commun_ImprimerFicheRaccourci));
        Raccourci(imprimer, Key.P);
        supprimer = Icone("IconeSupprimer", "SupprimerCommand",
            T.Commun_SupprimerPoints, T.Commun_SupprimerPoints, "danger");
        precedent = Icone("IconePrecedent", "PrecedentCommand",
            T.Commun_FichePrecedente, T.Commun_FichePrecedenteListe);
        // Enabled state comes from APrecedent rather than from the command's CanExecute, so the
        // ViewModel must keep both in step.
        precedent.Bind(IsEnabledProperty, new Binding("APrecedent"));
        suivant = Icone("IconeSuivant", "SuivantCommand",
            T.Commun_FicheSuivante, T.Commun_FicheSuivanteListe);
        suivant.Bind(IsEnabledProperty, new Binding("ASuivant"));
        position = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            Opacity = 0.6,
        };
        position.Bind(TextBlock.TextProperty, new Binding("Position"));
        position.Bind(IsVisibleProperty, new Binding("Navigable"));

        // Insertion order is display order; Retirer removes by reference, so the others keep their
        // relative order.
        foreach (var c in new Control[]
        {
            enregistrer, nouveau, imprimer, supprimer, precedent, suivant, position,
        })
            Children.Add(c);
    }

    public bool SansNouveau
    {
        get => sansNouveau;
        // Setting it back to false does not re-add a removed control; removal is one-way.
        set { sansNouveau = value; Retirer(value, nouveau); }
    }

    public bool SansImprimer
    {
        get => sansImprimer;
        set { sansImprimer = value; Retirer(value, imprimer); }
    }

    public bool SansSupprimer
    {
        get => sansSupprimer;
        set { sansSupprimer = value; Retirer(value, supprimer); }
    }

    /// <summary>Les flèches et la position — absentes là où il n'y a pas de route à suivre.</summary>
    public bool SansNavigation
    {
        get => sansNavigation;
        // The position text goes with the arrows, since without them it has nothing to count.
        set { sansNavigation = value; Retirer(value, precedent); Retirer(value, suivant); Retirer(value, position); }
    }

    private void Retirer(bool oui, Control c)
    {
        if (oui) Children.Remove(c);
    }
}

/// <summary>
/// La barre d'une LISTE : «Nouveau» est l'action principale, donc sous forme de bouton
/// pilule avec son nom — on crée depuis la liste, le libellé dit quoi.
/// </summary>
public class BarreActionsListe : BarreActions
{
    private bool sansNouveau;
    private bool sansImprimer;
    private bool sansSupprimer;
    private string? texteNouveau;
    private Geometry? iconeNouveau;
    private string? commandeNouveau;
    private bool sansNavigation;

    public BarreActionsListe()
    {
        enregistrer = BoutonEnregistrer();
        // In a list, Save only shows when the list carries an embedded record form.
        enregistrer.Bind(IsVisibleProperty, new Binding("AvecFicheIntegree"));
        nouveau = Principal(T.Commun_Nouveau, "IconeNouveau", "NouveauCommand",
            BarreActions.InfobulleNouveauProperty);
        BoutonNouveau = nouveau;

        imprimer = Icone("IconeImprimer", "ImprimerCommand",
            T.Commun_ImprimerListe, Plateforme.AvecCmd(T.Commun_ImprimerListeRaccourci));
        Raccourci(imprimer, Key.P);
        supprimer = Icone("IconeSupprimer", "SupprimerCommand",
            T.Commun_SupprimerPoints, T.Commun_SupprimerPoints, "danger");
        precedent = Icone("IconeHaut", "LignePrecedenteCommand", T.Commun_Precedent,
            null, tip: BarreActions.InfobullePrecedentProperty);
        suivant = Icone("IconeBas", "LigneSuivanteCommand", T.Commun_Suivant,
            null, tip: BarreActions.InfobulleSuivantProperty);

        foreach (var c in new Button[] { enregistrer, nouveau, imprimer, supprimer, precedent, suivant })
            Children.Add(c);
    }

    public bool SansNouveau
    {
        get => sansNouveau;
        set { sansNouveau = value; Retirer(value, nouveau); }
    }

    public bool SansImprimer
    {
        get => sansImprimer;
        set { sansImprimer = value; Retirer(value, imprimer); }
    }

    public bool SansSupprimer
    {
        get => sansSupprimer;
        set { sansSupprimer = value; Retirer(value, supprimer); }
    }

    public string? TexteNouveau
    {
        get => texteNouveau;
        set
        {
            texteNouveau = value;
            // Texte and IconeNouveau assume the Principal layout: a StackPanel holding the icon at
            // index 0 and the text at index 1.
            Texte(nouveau).Text = value;
            // The accessible name follows the custom label; a null value leaves the button with no
            // name.
            nouveau.SetValue(AutomationProperties.NameProperty, value);
        }
    }

    public Geometry? IconeNouveau
    {
        get => iconeNouveau;
        set
        {
            iconeNouveau = value;
            ((PathIcon)((StackPanel)nouveau.Content!).Children[0]).Data = value;
            MenuContextuel.SetIcone(nouveau, value);
        }
    }

    public string? CommandeNouveau
    {
        get => commandeNouveau;
        set
        {
            commandeNouveau = value;
            // Rebinds over the NouveauCommand binding set in the constructor.
            nouveau.Bind(Button.CommandProperty, new Binding(value));
        }
    }

    private static TextBlock Texte(Button b) => (TextBlock)((StackPanel)b.Content!).Children[1];

    /// <summary>Les boutons ↑ ↓ — absents là où la vue n'en fait rien.</summary>
    public bool SansNavigation
    {
        get => sansNavigation;
        set { sansNavigation = value; Retirer(value, precedent); Retirer(value, suivant); }
    }

    private void Retirer(bool oui, Control c)
    {
        if (oui) Children.Remove(c);
    }
}
