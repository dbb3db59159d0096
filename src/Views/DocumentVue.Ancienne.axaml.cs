using System;
using System.IO;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.ViewModels;
using QuestPDF.Fluent;

namespace DalsaLix.Views;

// Morceau de corps de document (devis ou facture) : en-tête éditable +
// tableau de lignes + récapitulatif de taxes + mentions + actions.
public partial class DocumentVue : FicheVue
{
    public DocumentVue()
    {
        // InitializeComponent must run first, since DataGridLignes does not exist before it. The
        // focus handler posts the recalculation so it runs after the current focus change has
        // finished, not inside it.
        InitializeComponent();
        // Recalcul à la perte du focus.
        DataGridLignes.AddHandler(
            InputElement.LostFocusEvent,
            (_, _) => Dispatcher.UIThread.Post(() => ((DocumentViewModel)Document).Recalculer()),
            RoutingStrategies.Bubble);
    }

    // ------------------------------------------------------------------ PDF
    // Gel en PDF figé puis ouverture dans le lecteur externe (comme les fiches).
    private async void OnPdfClick(object? sender, RoutedEventArgs e)
    {
        try
        {
            // A document with no EdmId has never been saved, so there is nothing to render yet.
            if (Document.EdmId is not int edm)
            {
                await Document.Messager.Afficher("Le document n'est pas encore enregistré.");
                return;
            }
            byte[] contenu;
            using (var stream = new MemoryStream())
            {
                // The generator hands each rendered document to the callback, which writes it into
                // this same memory stream.
                DocumentGenerateur.Generer(stream, edm,
                    _services.Entreprises.Lire, _services.Chantiers.Lire,
                    _services.Lignes.ListerPourFacture, _services.Taxes.Lire,
                    _services.Reglements.Lister, _services.Contacts.LireEntreprise,
                    page => ((QuestPDF.Infrastructure.IDocument)page).GeneratePdf(stream));
                contenu = stream.ToArray();
            }
            // The name depends only on Genre and NumeroDocument, so exporting the same document
            // again overwrites the earlier temporary file.
            var fichier = Path.Combine(Path.GetTempPath(),
                Document.Genre + "-" + Document.NumeroDocument + ".pdf");
            await File.WriteAllBytesAsync(fichier, contenu);
            OuvrirCommandePdf.Ouvrir(fichier);
        }
        catch (Exception ex)
        {
            // This is an async void handler, so an error not caught here would go unhandled.
            await Document.Messager.Afficher(ex.Message);
        }
    }

    // ------------------------------------------------------------------ lignes
    // Enregistrement immédiat à chaque cellule éditée (CellEditEnded).
    private async void OnCelleTerminee(object? sender, DataGridCellEditEndedEventArgs e)
    {
        try { await Document.SauverLigne(e.Row.DataContext as Ligne); }
        catch (Exception ex) { await Document.Messager.Afficher(ex.Message); }
    }
}
