using Avalonia.Controls;
using Avalonia.Data;

namespace DalsaLix.Views;

/// <summary>
/// Une date affichée en <c>jj/mm/aaaa</c> — en lecture seule.
///
/// <para>La liaison est en <c>OneWay</c> : c'est un affichage.</para>
/// </summary>
public class ColonneDate : DataGridTextColumn
{
    private string? champ;

    /// <summary>
    /// Le champ lié. Une propriété posée après coup recâble la liaison : la colonne garde son
    /// rang dans la grille.
    /// </summary>
    public string? Champ
    {
        get => champ;
        set
        {
            champ = value;
            // A new Binding replaces the column's previous one, so setting Champ twice keeps only
            // the last field.
            Binding = new Binding(value)
            {
                Mode = BindingMode.OneWay,
                StringFormat = "dd/MM/yyyy",
            };
        }
    }
}
