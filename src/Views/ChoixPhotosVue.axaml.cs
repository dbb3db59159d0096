/*
 * Code-behind for the photo selection sheet. It supplies, in code, a wrapping panel and a template
 * for each photo. Its DepuisMac handler sets the matching flag on the view model before calling
 * the base Accepter.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Media;
using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// Sélection de photos.
/// </summary>
public partial class ChoixPhotosVue : FeuilleVue
{
    /// <summary>
    /// Panneau de la liste : les photos s'enchaînent à la ligne.
    /// </summary>
    public static ITemplate<Panel?> PanneauPhotos { get; } =
        new FuncTemplate<Panel?>(() => new WrapPanel());

    /// <summary>
    /// Modèle d'une photo : vignette, date puis nom.
    /// </summary>
    public static FuncDataTemplate<Photo> ModelePhoto { get; } =
        new((_, _) =>
        {
            // A fixed 96-pixel height with Uniform stretch keeps each thumbnail's aspect ratio.
            var vignette = new Image { Height = 96, Stretch = Stretch.Uniform };
            // Miniature goes through OctetsEnImage before it reaches the image Source.
            vignette.Bind(Image.SourceProperty,
                new Binding("Miniature") { Converter = OctetsEnImage.Instance });

            var date = new TextBlock();
            date.Classes.Add("legende");
            // Format "d" shows PriseLe as a short date in the current culture.
            date.Bind(TextBlock.TextProperty, new Binding("PriseLe") { StringFormat = "d" });

            // Long names end in an ellipsis instead of wrapping inside the fixed-width tile.
            var nom = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
            nom.Bind(TextBlock.TextProperty, new Binding("Nom"));

            // The fixed 130-pixel width makes every tile the same size, so the WrapPanel lines
            // them up evenly.
            return new StackPanel
            {
                Width = 130,
                Spacing = 2,
                Children = { vignette, date, nom }
            };
        });

    public ChoixPhotosVue()
    {
        InitializeComponent();
    }

    private void DepuisMac(object? sender, RoutedEventArgs e)
    {
        // The flag is set only when the DataContext is a ChoixPhotosViewModel; otherwise Accepter
        // still runs without it.
        if (DataContext is ChoixPhotosViewModel vm)
        {
            vm.DepuisMac = true;
        }
        Accepter(sender, e);
    }
}
