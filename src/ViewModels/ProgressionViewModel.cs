using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels;

/// <summary>
/// La progression d'un import : titre, compteur, texte en cours et annulation.
/// </summary>
public partial class ProgressionViewModel : ObservableObject
{
    /// <summary>Le titre de la fenêtre.</summary>
    [ObservableProperty]
    public partial string Titre { get; set; } = T.Div_ImportEnCours;

    /// <summary>
    /// Jeton d'annulation : l'import l'interroge (<see cref="CancellationToken.ThrowIfCancellationRequested"/>).
    /// </summary>
    public CancellationTokenSource? Annulation { get; init; }

    /// <summary>Le bouton « Annuler » ne figure que s'il y a un import à annuler.</summary>
    public bool Annulable => Annulation != null;

    /// <summary>L'annulation a été demandée.</summary>
    [ObservableProperty]
    public partial bool Annule { get; set; }

    [RelayCommand]
    private void Annuler()
    {
        // Annulation may be null for imports that cannot be cancelled; the flag and text are still
        // updated.
        Annulation?.Cancel();
        // Cancel only signals the token; the import stops the next time it checks the token, so
        // Annule shows the request, not the end of the import.
        Annule = true;
        Texte = T.Div_Annulation;
    }

    /// <summary>
    /// Faux sur les imports en une seule fois : il n'y a alors pas de compteur, seulement le texte en cours.
    /// </summary>
    public bool AvecCompteur { get; init; } = true;

    /// <summary>Notifié avec le compteur.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Compteur))]
    public partial int Fait { get; set; }

    /// <summary>
    /// Fait and Total both notify Compteur, so the counter text follows either one.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Compteur))]
    public partial int Total { get; set; }

    /// <summary>Le texte en cours : ligne en cours, question posée, étape de l'import. Vide entre deux.</summary>
    [ObservableProperty]
    public partial string Texte { get; set; } = "";

    /// <summary>« 437 / 1432 ».</summary>
    public string Compteur => $"{Fait} / {Total}";
}
