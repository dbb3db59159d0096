using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using DalsaLix.Services;
using static DalsaLix.Services.ExportGestor;
using Avalonia.Markup.Xaml;

namespace DalsaLix.Views;

public partial class ExportGestorVue : FicheVue
{
    public ExportGestorVue()
    {
        InitializeComponent();
    }

    /// <summary>Fiche de la dernière ligne double-cliquée.</summary>
    public static Window? Derniere { get; set; }

    /// <summary>Façon Excel : un double-clic sur la ligne ouvre la fiche correspondante.</summary>
    public override void OuvrirLigneChoisie(DataGrid grille, object? ligne)
    {
        // Only rows that are an Incidence with a non-null Objet open a record; any other row, or
        // an empty selection, does nothing and leaves Derniere unchanged.
        object? objet = ligne is Incidence inc ? inc.Objet : null;
        // Derniere keeps the window Fenetres.Ouvrir returned for this object.
        if (objet is not null) { Derniere = Fenetres.Ouvrir(objet); return; }
    }
}
