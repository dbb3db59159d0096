using Avalonia.Controls;
using Avalonia.Data;

namespace DalsaLix.Views;

/// <summary>
/// Une colonne de <see cref="DataGrid"/> dont le contenu est <em>à droite</em>.
///
/// <para>Un montant ou un compteur se lit en colonne, et en colonne il s'aligne par la droite.
/// L'alignement vient du thème <c>CelluleNombre</c> des ressources de l'application, posé sur
/// la <em>cellule</em>.</para>
/// </summary>
public class ColonneNombre : DataGridTextColumn
{
    private string format = "N2";
    private string? champ;

    public ColonneNombre()
    {
        // The theme is looked up once at construction; if the resource is missing, CellTheme is
        // null and cells keep the default alignment.
        CellTheme = Avalonia.Application.Current?.FindResource("CelluleNombre") as Avalonia.Styling.ControlTheme;
    }

    /// <summary>
    /// Le champ lié — <c>"Quantite"</c>… Une propriété, et non un paramètre du constructeur,
    /// pour que le XAML en fasse un objet initialisé comme les autres colonnes de la grille.
    /// </summary>
    public string? Champ
    {
        get => champ;
        set
        {
            champ = value;
            // Champ and Format may arrive in either order from XAML, so each setter rebuilds the
            // binding from both current values.
            Maj();
        }
    }

    /// <summary>
    /// Le format à l'affichage — <c>"N2"</c> par défaut : deux décimales.
    /// </summary>
    public string Format
    {
        get => format;
        set
        {
            format = value;
            Maj();
        }
    }

    private void Maj()
    {
        // Sans Champ, pas de liaison.
        if (champ is null) return;
        // With "N2", 1234.5 shows as 1,234.50 under an English culture; separators follow the
        // current culture.
        Binding = new Binding(champ) { Mode = BindingMode.OneWay, StringFormat = format };
    }
}
