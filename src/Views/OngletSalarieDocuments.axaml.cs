using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using DalsaLix.Models;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class OngletSalarieDocuments : OngletFiche
{
    public OngletSalarieDocuments()
    {
        InitializeComponent();
    }

    // Double-clic sur la DataGrid → ouvre le PDF (raccourci rapide)
    private async void OuvrirPdf(object? sender, TappedEventArgs e)
    {
        // Opening needs a selected row with non-empty bytes; double-clicking a header or empty
        // area, or a PDF without content, does nothing.
        if (DataContext is SalarieViewModel vm
            && vm.SelectedPdf is PdfJoint pdf
            && pdf.Donnees.Length > 0)
        {
            // async void handler: an exception thrown here is not caught by any caller.
            await BrowserHelper.OuvrirPdfAsync(pdf.Donnees);
        }
    }
}
