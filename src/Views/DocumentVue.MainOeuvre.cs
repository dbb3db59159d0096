/*
 * Supplies the shared cell templates for the quote and invoice grid, one pair per column where
 * both exist: a read-only TextBlock that shows a row property and a TextBox or searchable list
 * that edits it. Each template builds a fresh control bound by name to a property of the row it is
 * given (LigneDetail, or LigneMainOeuvre for hours). Read-only numeric cells format with N2 and
 * align right. Numeric input cells convert through VideEnZero. The category list takes its choices
 * from the Categories of the DataContext of the enclosing DataGrid, so every row offers the same
 * list.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// Vue commune des devis et des factures.
///
/// Les lignes sont écrites une seule fois. Chaque colonne a une cellule de
/// consultation, en lecture seule, et une cellule de saisie.
/// </summary>
public partial class DocumentVue : FicheVue
{
    // ── Main-d’œuvre ─────────────────────────────────────────────────────────

    private static readonly FuncDataTemplate<LigneMainOeuvre> SaisieHeures = new((_, _) => new TextBox
    {
        [!TextBox.TextProperty] = new Binding("Heures") { Converter = VideEnZero.Instance },
        TextAlignment = TextAlignment.Right,
    });

    // ── Désignation ──────────────────────────────────────────────────────────

    private static readonly FuncDataTemplate<LigneDetail> ConsultationDesignation = new((_, _) => new TextBlock
    {
        [!TextBlock.TextProperty] = new Binding("Designation"),
        TextWrapping = TextWrapping.Wrap,
        Margin = new Thickness(12, 8, 12, 8),
    });

    /// <summary>
    /// The input cell has no margin or wrapping, unlike its read-only twin, so the TextBox fills
    /// the cell. Its Text binding uses the TextBox default mode, which writes edits back to
    /// Designation.
    /// </summary>
    private static readonly FuncDataTemplate<LigneDetail> SaisieDesignation = new((_, _) => new TextBox
    {
        [!TextBox.TextProperty] = new Binding("Designation"),
    });

    // ── Unité ────────────────────────────────────────────────────────────────

    private static readonly FuncDataTemplate<LigneDetail> ConsultationUnite = new((_, _) => new TextBlock
    {
        [!TextBlock.TextProperty] = new Binding("Unite"),
        Margin = new Thickness(12, 8, 12, 8),
    });

    // ── Catégorie ────────────────────────────────────────────────────────────

    private static readonly FuncDataTemplate<LigneDetail> SaisieCategorie = new((_, _) => new ListeCherchable
    {
        [!ItemsControl.ItemsSourceProperty] = new Binding("DataContext.Categories")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(DataGrid) },
        },
        [!ListeCherchable.ChoisiProperty] = new Binding("Categorie"),
        HorizontalAlignment = HorizontalAlignment.Stretch,
    });

    // ── Quantité ─────────────────────────────────────────────────────────────

    private static readonly FuncDataTemplate<LigneDetail> ConsultationQuantite = new((_, _) => new TextBlock
    {
        [!TextBlock.TextProperty] = new Binding("Quantite") { StringFormat = "N2" },
        TextAlignment = TextAlignment.Right,
        Margin = new Thickness(12, 8, 12, 8),
    });

    /// <summary>
    /// No StringFormat here, unlike the read-only cell. Text goes both ways through VideEnZero, so
    /// the field does not show the N2 form: a quantity shown as "2.50" when read-only is not padded
    /// to two decimals while it is being edited.
    /// </summary>
    private static readonly FuncDataTemplate<LigneDetail> SaisieQuantite = new((_, _) => new TextBox
    {
        [!TextBox.TextProperty] = new Binding("Quantite") { Converter = VideEnZero.Instance },
        TextAlignment = TextAlignment.Right,
    });

    // ── P.U. BASE ────────────────────────────────────────────────────────────

    private static readonly FuncDataTemplate<LigneDetail> ConsultationPrixBase = new((_, _) => new TextBlock
    {
        [!TextBlock.TextProperty] = new Binding("PrixBase") { StringFormat = "N2" },
        TextAlignment = TextAlignment.Right,
        Margin = new Thickness(12, 8, 12, 8),
    });

    /// <summary>
    /// Same pattern as the quantity input. The read-only cell shows PrixBase formatted with N2,
    /// while this box binds it through VideEnZero and keeps the right alignment, so the numbers
    /// stay in line when a row switches modes.
    /// </summary>
    private static readonly FuncDataTemplate<LigneDetail> SaisiePrixBase = new((_, _) => new TextBox
    {
        [!TextBox.TextProperty] = new Binding("PrixBase") { Converter = VideEnZero.Instance },
        TextAlignment = TextAlignment.Right,
    });
}
