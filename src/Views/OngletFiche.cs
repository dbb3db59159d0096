using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.VisualTree;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// Base commune des onglets affichés dans une fiche.
/// Hérite de UserControl et porte la classe <c>ongletFiche</c>, ciblée par le style des onglets.
/// </summary>
public class OngletFiche : UserControl
{
    public OngletFiche()
    {
        // Tab styles select on this class, so every derived tab receives them.
        Classes.Add("ongletFiche");
    }

    /// <summary>
    /// Simple relais vers la fenêtre hôte (FicheVue) qui connaît la méthode
    /// OuvrirLigne de la page correspondante. Les onglets embarqués (Règlements d'un document)
    /// doivent pouvoir ré-ouvrir la fiche d'une ligne au double-clic, mais n'ont pas de page
    /// hôte propre : on remonte donc jusqu'à la fenêtre.
    /// </summary>
    public void OuvrirLigne(object? sender, TappedEventArgs e)
    {
        // Prefers an enclosing FicheVue, otherwise falls back to the top-level window if it
        // implements IHoteFiche.
        var fenetre = this.FindAncestorOfType<FicheVue>()
                      ?? TopLevel.GetTopLevel(this) as IHoteFiche;
        // When neither host is found, the double-click is silently ignored.
        fenetre?.OuvrirLigne(sender, e);
    }

    /// <summary>
    /// Ouvre le PDF de l'élément affiché dans l'onglet lors d'un double-clic sur la grille.
    /// </summary>
    public void OuvrirPdf(object? sender, TappedEventArgs e)
    {
        (sender as DataGrid)?.CancelEdit();
        // Only contexts implementing IAccepteLesPdf open a PDF; any other context makes the
        // double-click do nothing.
        if (DataContext is IAccepteLesPdf docPdf)
            docPdf.OuvrirPdfCommand.Execute(null);
    }
}
