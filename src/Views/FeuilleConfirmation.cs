/*
 * Builds a confirmation sheet entirely in code: a scrollable message above a wrapping row of pill
 * buttons. Each button ends the sheet through Terminer, with Ok giving true, Non false and Annuler
 * null, so the host gets a three-state answer. The constructor flags decide which buttons show and
 * which one answers Enter or Escape.
 */
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Media.Transformation;
using Avalonia.Styling;
using Avalonia.Threading;
using DalsaLix.Services;

namespace DalsaLix.Views;

/// <summary>Une question posée en feuille, avec jusqu'à trois réponses. Le corps peut défiler : la barre
/// des réponses reste visible.</summary>
public sealed partial class FeuilleConfirmation : FeuilleVue
{
    private readonly Button Ok, Non, Annuler;

    public FeuilleConfirmation(string message, string bouton, bool annuler, string non, bool okParDefaut, string fichier = null!, string libelleAnnuler = null!)
    {
        Ok = new Button();
        Annuler = new Button { Content = T.Commun_Annuler };
        Non = new Button { IsVisible = false, Margin = new Thickness(0, 0, 24, 0) };
        // Une réponse trop longue passe à la ligne au lieu d'élargir la feuille.
        Styles.Add(new Style(x => x.OfType<Button>()) { Setters = { new Setter(MaxWidthProperty, 640.0) } });
        // The wrap is set on the button template's ContentPresenter, because that presenter lays
        // out the label under the 640 cap.
        Styles.Add(new Style(x => x.OfType<Button>().Template().OfType<ContentPresenter>()) { Setters = { new Setter(ContentPresenter.TextWrappingProperty, TextWrapping.Wrap) } });
        // Une largeur bornée : la feuille se dimensionne d'après ses boutons.
        MinWidth = 360.0;
        MaxWidth = 672.0;
        Ok.Classes.AddRange(["accent", "pilule"]);
        Non.Classes.Add("pilule");
        Annuler.Classes.Add("pilule");
        foreach (var b in new[] { Ok, Non, Annuler })
        {
            // A NaN height lets a wrapped label grow the button, while MinHeight keeps single-line
            // buttons at 40.
            b.Height = double.NaN;
            b.MinHeight = 40.0;
        }
        Ok.Content = bouton;
        Annuler.IsVisible = annuler;
        if (libelleAnnuler != null) Annuler.Content = libelleAnnuler;
        // With annuler true, Annuler takes both Enter and Escape; otherwise Ok takes both, so
        // Escape then answers true.
        Annuler.IsDefault = annuler;
        Ok.IsDefault = Ok.IsCancel = !annuler;
        Annuler.IsCancel = annuler;
        // Without a label, Non stays hidden and can never answer false.
        if (non != null)
        {
            Non.Content = non;
            Non.IsVisible = true;
        }
        // This moves only Enter back to Ok. For example, with annuler and okParDefaut both true,
        // Enter gives true and Escape gives null.
        if (okParDefaut)
        {
            Ok.IsDefault = true;
            Annuler.IsDefault = false;
        }
        Ok.Click += (_, _) => Terminer(true);
        Non.Click += (_, _) => Terminer(false);
        Annuler.Click += (_, _) => Terminer(null);
        var boutons = new WrapPanel
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            ItemSpacing = 8,
            LineSpacing = 8,
            Children = { Non, Annuler, Ok }
        };
        if (fichier != null)
        {
            var finder = Fenetres.BoutonFinder(fichier);
            finder.Classes.Add("pilule");
            // Inserted at index 0, the file button comes before Non, Annuler and Ok in the row.
            boutons.Children.Insert(0, finder);
        }
        Content = new StackPanel
        {
            Spacing = 16,
            Children =
            {
                new ScrollViewer
                {
                    // The cap keeps a long message scrolling inside the sheet instead of pushing
                    // the buttons out of view.
                    MaxHeight = 560,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                    Content = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap }
                },
                boutons
            }
        };
    }
}
