using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;

namespace DalsaLix.Views;

/// <summary>
/// La recherche d’en-tête : un <see cref="TextBox"/> avec le dessin d’une loupe à gauche du
/// texte, lié à <c>Recherche</c>.
/// </summary>
public class ChampRecherche : TextBox
{
    protected override Type StyleKeyOverride => typeof(TextBox);

    public ChampRecherche()
    {
        Width = 260;
        Classes.Add("recherche");

        PathIcon loupe = new();
        loupe.Data = Avalonia.Application.Current?.FindResource("IconeRecherche") as Geometry;
        loupe.Width = 14;
        loupe.Height = 14;
        loupe.Margin = new Thickness(12, 0, 0, 0);
        loupe.Classes.Add("rechercheIcone");
        // Placing the icon in InnerLeftContent keeps it inside the box's border, to the left of
        // the typed text, without changing the text.
        this.InnerLeftContent = loupe;

        PlaceholderText = T.Commun_RechercherPoints;
        // The binding uses the TextBox's default mode for Text, so typing writes back to
        // Recherche.
        Bind(TextBox.TextProperty, new Binding("Recherche"));
    }
}
