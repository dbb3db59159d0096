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
    private void OuvrirPdf(object? sender, TappedEventArgs e)
    {
        // Opening needs a selected row; double-clicking a header or empty area does nothing.
        if (DataContext is SalarieViewModel vm
            && vm.PieceSelectionnee is PdfJoint pdf)
        {
            Fenetres.OuvrirPiece(pdf.Nom);
        }
    }
}
