using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Threading;
using Avalonia.VisualTree;
using DalsaLix;

namespace DalsaLix.Views;

/// <summary>ComboBox : Suppr / Retour arrière vide la sélection (1re entrée « aucune » si la liste en a une). Largeur qui ne fait que croître, jusqu'à celle du menu ouvert (sinon cadre qui bouge).</summary>
public static class ListesDeroulantes
{
    /// <summary>Une seule fois au démarrage. Gestionnaires de classe : ils s'appliquent aussi aux ComboBox créées après.</summary>
    public static void Activer()
    {
        // 2) Largeur : à chaque sélection, et à l'ouverture d'après le menu ==> le cadre ne rétrécit jamais.
        SelectingItemsControl.SelectionChangedEvent.AddClassHandler<ComboBox>((c, _)
            => Garder(c, null));
        ComboBox.IsDropDownOpenProperty.Changed.AddClassHandler<ComboBox>((c, e) =>
        {
            // Only opening counts; the popup items exist only while the menu is open.
            if (e.NewValue is bool ouvert && ouvert)
                Garder(c, () => Ideale(c));
        });

        // 1) VIDER : Suppr ou Retour arrière, sans modificateur.
        InputElement.KeyDownEvent.AddClassHandler<ComboBox>((c, e) =>
        {
            // Modifiers must be none, so shortcuts such as Ctrl+Delete keep their normal
            // behaviour.
            if ((e.Key == Key.Delete || e.Key == Key.Back) && e.KeyModifiers == KeyModifiers.None
                && Vider(c))
            {
                // The key is consumed only when something was cleared, so an already empty list
                // passes it on.
                e.Handled = true;
            }
        }, RoutingStrategies.Direct | RoutingStrategies.Bubble);
    }

    /// <summary>Entrée « aucune » en 1re position ==> on la choisit ; sinon, avec un texte d'invite, on désélectionne ce qui est choisi. <c>false</c> : rien fait, ne pas avaler la touche.</summary>
    public static bool Vider(ComboBox c)
    {
        // The none entry is recognised only at index 0 and only by its ToString text.
        if (c.ItemCount > 0 && c.Items[0]?.ToString() == T.Doc_ChoixAucune)
            c.SelectedIndex = 0;
        else if (!string.IsNullOrEmpty(c.PlaceholderText) && c.SelectedItem != null)
            c.SelectedItem = null;
        else
            return false;
        return true;
    }

    /// <summary>
    /// Largeur du cadre pour le libellé le plus long du menu ouvert (<c>PART_Popup</c>) : cadre moins son propre libellé, plus le plus long, arrondi.
    /// Largeur du menu si une mesure manque ; <c>0</c> sans menu.
    /// </summary>
    private static double Ideale(ComboBox c)
    {
        // Null when the template has no popup named PART_Popup yet; the caller then gets 0 and
        // keeps only the current box width.
        var popup = c.GetVisualDescendants().OfType<Popup>().FirstOrDefault(p => p.Name == "PART_Popup")?.Child;
        if (popup == null)
            return 0;
        var libelle = popup.GetVisualDescendants().OfType<ComboBoxItem>().Select(Largeur).DefaultIfEmpty(0).Max();
        var fixe = Largeur(c);
        // Box width minus its own label width plus the longest item label: a 120 box with a 70
        // label and a 150 longest item gives 200. If either width is 0, the popup's own width is
        // used.
        return fixe > 0 && libelle > 0 ? Math.Ceiling(c.Bounds.Width - fixe + libelle) : popup.Bounds.Width;
    }

    /// <summary>Largeur non fixée, dans une rangée horizontale (<c>StackPanel</c>) ou un <c>WrapPanel</c>.</summary>
    private static bool Libre(ComboBox c)
        => double.IsNaN(c.Width) && c.Parent is StackPanel { Orientation: Orientation.Horizontal } or WrapPanel;

    /// <summary>
    /// Posted at Loaded priority so Bounds and the popup items are measured first. MinWidth is only
    /// ever raised, so the box never shrinks.
    /// </summary>
    private static void Garder(ComboBox c, Func<double>? menu)
        => Dispatcher.UIThread.Post(() =>
        {
            // Only boxes with no fixed Width inside a horizontal StackPanel or a WrapPanel are
            // widened; elsewhere the layout owns the width.
            if (Libre(c))
                c.MinWidth = Math.Max(c.MinWidth, Math.Max(c.Bounds.Width, menu?.Invoke() ?? 0));
        }, DispatcherPriority.Loaded);

    /// <summary>
    /// Largeur désirée du contenu du dernier <c>ContentPresenter</c> garni d'un Visual (item de la liste déroulante / cadre fermé) ; <c>0</c> s'il n'y en a pas.
    /// </summary>
    internal static double Largeur(Visual v)
        => v.GetVisualDescendants().OfType<ContentPresenter>().LastOrDefault(p => p.Child != null)?.Child?.DesiredSize.Width ?? 0;
}
