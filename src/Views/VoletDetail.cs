/*
 * Places the Contenu control beside a 520-wide detail pane docked on its right, and shows that
 * pane only while EstOuvert is true. Each styled property is forwarded by one-way bindings to
 * controls that the constructor builds once, so changing a property later updates the live view.
 * The pane docks a header grid on top, holding EnteteDetail and the close button, above a
 * scrolling view of Detail. The pane's background, border brush and corner radius follow dynamic
 * resources.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace DalsaLix.Views;

/// <summary>
/// Une liste et, à sa droite quand il est ouvert, le volet du détail de la ligne choisie : son
/// en-tête, le bouton qui le ferme (<see cref="FermerCommand"/>) et le détail qui défile.
/// </summary>
public class VoletDetail : UserControl
{
    public static readonly StyledProperty<Control?> ContenuProperty =
        AvaloniaProperty.Register<VoletDetail, Control?>(nameof(Contenu));

    public static readonly StyledProperty<Control?> DetailProperty =
        AvaloniaProperty.Register<VoletDetail, Control?>(nameof(Detail));

    public static readonly StyledProperty<Control?> EnteteDetailProperty =
        AvaloniaProperty.Register<VoletDetail, Control?>(nameof(EnteteDetail));

    public static readonly StyledProperty<ICommand?> FermerCommandProperty =
        AvaloniaProperty.Register<VoletDetail, ICommand?>(nameof(FermerCommand));

    public static readonly StyledProperty<string?> InfobulleFermerProperty =
        AvaloniaProperty.Register<VoletDetail, string?>(nameof(InfobulleFermer));

    public static readonly StyledProperty<bool> EstOuvertProperty =
        AvaloniaProperty.Register<VoletDetail, bool>(nameof(EstOuvert));

    /// <summary>La liste, toujours là.</summary>
    public Control? Contenu { get => GetValue(ContenuProperty); set => SetValue(ContenuProperty, value); }
    /// <summary>Le détail, dans le volet.</summary>
    public Control? Detail { get => GetValue(DetailProperty); set => SetValue(DetailProperty, value); }
    public Control? EnteteDetail { get => GetValue(EnteteDetailProperty); set => SetValue(EnteteDetailProperty, value); }
    public ICommand? FermerCommand { get => GetValue(FermerCommandProperty); set => SetValue(FermerCommandProperty, value); }
    public string? InfobulleFermer { get => GetValue(InfobulleFermerProperty); set => SetValue(InfobulleFermerProperty, value); }
    public bool EstOuvert { get => GetValue(EstOuvertProperty); set => SetValue(EstOuvertProperty, value); }

    public VoletDetail()
    {
        // The command, tooltip and accessible name stay bound to this control's properties, so
        // values set after construction still reach the button. The icon geometry is looked up
        // only once, and it is null when no application exists or no IconeFermer geometry is
        // found.
        var fermer = new Button
        {
            Classes = { "icone" },
            VerticalAlignment = VerticalAlignment.Top,
            Content = new PathIcon { Data = Application.Current?.FindResource("IconeFermer") as Geometry },
            [!Button.CommandProperty] = this[!FermerCommandProperty],
            [!ToolTip.TipProperty] = this[!InfobulleFermerProperty],
            [!AutomationProperties.NameProperty] = this[!InfobulleFermerProperty],
        };
        Grid.SetColumn(fermer, 1);
        // "*,Auto" gives the header content all the width the close button in column 1 leaves,
        // with 8 between them.
        var entete = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            ColumnSpacing = 8,
            Margin = new Thickness(0, 0, 0, 8),
            Children = { new ContentControl { [!ContentProperty] = this[!EnteteDetailProperty] }, fermer },
        };
        DockPanel.SetDock(entete, Dock.Top);
        // Only the detail scrolls; the header, docked on top, stays in view.
        var detail = new ScrollViewer { Content = new ContentControl { [!ContentProperty] = this[!DetailProperty] } };

        // An invisible control takes no layout space in Avalonia, so a closed pane lets the
        // content fill the whole width.
        var volet = new Border
        {
            Width = 520,
            Margin = new Thickness(12, 0, 0, 0),
            Padding = new Thickness(12),
            BorderThickness = new Thickness(1),
            Child = new DockPanel { Children = { entete, detail } },
            [!IsVisibleProperty] = this[!EstOuvertProperty],
        };
        // GetResourceObservable resolves each key from the border's own place in the tree and
        // pushes new values when the resource changes, so a theme switch restyles the pane.
        volet.Bind(Border.BackgroundProperty, volet.GetResourceObservable("Carte"));
        volet.Bind(Border.BorderBrushProperty, volet.GetResourceObservable("Bordure"));
        volet.Bind(Border.CornerRadiusProperty, volet.GetResourceObservable("CarteCornerRadius"));
        DockPanel.SetDock(volet, Dock.Right);

        // DockPanel docks its children in order and gives the last one the leftover space, so the
        // pane must come first for the content to fill the rest.
        Content = new DockPanel { Children = { volet, new ContentControl { [!ContentProperty] = this[!ContenuProperty] } } };
    }
}
