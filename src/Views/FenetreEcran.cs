using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using DalsaLix.Services;
using DalsaLix.Views;

namespace DalsaLix.Views;

/// <summary>Une fiche dans sa fenêtre autonome, posée en carte sur l'ambiance. Sous macOS, la carte laisse
/// en tête un bandeau pour les boutons de la fenêtre et pour le glissement.</summary>
public sealed class FenetreEcran : FicheWindow
{
    /// <summary>Nom de la fenêtre, tiré du type de la vue.</summary>
    public string Cle { get; }

    /// <summary>
    /// Builds the standalone window around the form; the window title then follows the Titre
    /// property of this window's data context.
    /// </summary>
    public FenetreEcran(FicheVue vue)
    {
        // Only the first occurrence matters in practice, but every "Vue" in the type name is
        // replaced, e.g. "ClientVue" gives "ClientWindow".
        Cle = vue.GetType().Name.Replace("Vue", "Window");
        // Clearing the form's own data context lets it inherit the window's, so the title binding
        // and the form read the same object.
        vue.ClearValue(DataContextProperty);
        var macExtension = OperatingSystem.IsMacOS();
        // On macOS the top margin is 40 instead of 12, leaving room for the drag strip and the
        // window buttons above the card.
        var panneau = new Border
        {
            Margin     = new Thickness(12, macExtension ? 40 : 12, 12, 12),
            BorderThickness = new Thickness(1),
            Child      = new Border { CornerRadius = new CornerRadius(17), ClipToBounds = true, Child = vue }
        };
        panneau.Bind(Border.BackgroundProperty,   panneau.GetResourceObservable("Fond"));
        panneau.Bind(Border.BorderBrushProperty,  panneau.GetResourceObservable("Bordure"));
        panneau.Bind(Border.CornerRadiusProperty, panneau.GetResourceObservable("PanneauCornerRadius"));
        panneau.Bind(Border.BoxShadowProperty,    panneau.GetResourceObservable("OmbreVerre"));
        // Order matters: the backdrop is drawn first, then the card on top of it.
        var contenu = new Panel { Children = { new Ambiance { Disposition = DispositionAmbiance.Shell }, panneau } };
        if (macExtension)
        {
            ExtendClientAreaToDecorationsHint = true;
            BoutonsFenetreMac.Centrer(this, 20, 16);
            // Le bandeau libre en tête de fenêtre permet de la glisser et de l'agrandir.
            var bandeau = new Border { Height = 40, VerticalAlignment = VerticalAlignment.Top, Background = Brushes.Transparent };
            bandeau.PointerPressed += DemarrerGlissement;
            // Inserted at index 1, between the backdrop and the card, so the strip catches presses
            // above the card without covering the form itself.
            contenu.Children.Insert(1, bandeau);
        }
        this.Bind(BackgroundProperty, this.GetResourceObservable("FondConnexion"));
        Content = contenu;
        this.Bind(TitleProperty, new Avalonia.Data.Binding("Titre"));
        // NaN means the form sets no size, and the window keeps its default.
        if (!double.IsNaN(vue.FenetreLargeur))    Width = vue.FenetreLargeur;
        if (!double.IsNaN(vue.FenetreHauteur))    Height = vue.FenetreHauteur;
        if (!double.IsNaN(vue.FenetreLargeurMin)) MinWidth = vue.FenetreLargeurMin;
    }

    /// <summary>Un double clic bascule l'agrandissement ; un glissement déplace la fenêtre.</summary>
    private void DemarrerGlissement(object? emetteur, PointerPressedEventArgs e)
    {
        // Only the left button starts a drag or toggles maximising; other buttons are ignored.
        if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed) return;
        if (e.ClickCount == 2)
        {
            WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            return;
        }
        BeginMoveDrag(e);
    }
}
