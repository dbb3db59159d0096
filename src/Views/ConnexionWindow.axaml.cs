using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Media;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>Fenêtre de connexion, avec les transitions entre les étapes.</summary>
public partial class ConnexionWindow : Window
{
    public ConnexionWindow()
    {
        // Must run first: Fond, Carte and the step panels are only assigned here.
        InitializeComponent();

        // Fond animé : variante de développement selon l'environnement.
        Fond.Dev = Base.EstDev;

        // Sans verre dépoli : fond animé masqué, couleurs opaques tirées des ressources.
        if (!ApparenceShell.VerreCourant())
        {
            Fond.IsVisible = false;
            // Bind rather than assign, so the opaque card colours follow resource changes such as
            // a theme switch.
            Carte.Bind(Border.BackgroundProperty, this.GetResourceObservable("Carte"));
            Carte.Bind(Border.BorderBrushProperty, this.GetResourceObservable("Bordure"));
            Bind(TemplatedControl.BackgroundProperty, this.GetResourceObservable("Fond"));
        }

        // Transitions réduites : plus de transition d'opacité, l'étape
        // apparaît d'emblée sans fondu.
        if (ApparenceShell.AnimationsReduitesParLeSysteme())
        {
            // Removing the "etape" class drops the 0.25 s opacity transition that the XAML style
            // attaches, so switching steps shows the panel at once. Both panels must be listed, or
            // one step would still fade.
            foreach (StackPanel etape in new[] { EtapeCompte, EtapeSociete })
                etape.Classes.Remove("etape");
        }
    }

    // Déplace la fenêtre quand on glisse dans la barre invisible du haut.
    private void BarreDeplacer(object? sender, PointerPressedEventArgs e)
    {
        // Ne déplace que sur le bouton principal de la souris.
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            BeginMoveDrag(e);
    }
}
