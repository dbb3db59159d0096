using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace DalsaLix.Views;

/// <summary>
/// Une colonne de <see cref="DataGrid"/> qui signale ce que la lecture du PDF n'a pas su lire :
/// un triangle d'avertissement sur la ligne dont <c>ErreursLecture</c> n'est pas vide, le détail
/// en infobulle. Vide sur une ligne bien lue.
/// </summary>
public class ColonneErreurLecture : DataGridTemplateColumn
{
    /// <summary>Un triangle, son point d'exclamation évidé.</summary>
    private static readonly Geometry Triangle =
        Geometry.Parse("F0 M12,2 L1,21 L23,21 Z M11,9 L13,9 L13,15 L11,15 Z M11,17 L13,17 L13,19 L11,19 Z");

    public ColonneErreurLecture()
    {
        CanUserSort = false;
        CanUserResize = false;
        IsReadOnly = true;
        CellTemplate = new FuncDataTemplate<object>((_, _) =>
        {
            var icone = new PathIcon
            {
                Data = Triangle,
                Width = 14,
                Height = 14,
                Margin = new Avalonia.Thickness(8, 0),
                [!ToolTip.TipProperty] = new Binding("ErreursLecture") { Mode = BindingMode.OneWay },
                [!PathIcon.IsVisibleProperty] = new Binding("ErreursLecture")
                {
                    Mode = BindingMode.OneWay,
                    Converter = StringConverters.IsNotNullOrEmpty,
                    FallbackValue = false,
                },
            };
            icone.Bind(PathIcon.ForegroundProperty, icone.GetResourceObservable("Danger"));
            return icone;
        });
    }
}
