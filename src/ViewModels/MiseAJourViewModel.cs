using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>
/// L'avis de la recherche demandée par l'utilisateur (<see cref="MiseAJour.Verifier"/>) : une
/// version plus récente est publiée. Il montre ses nouveautés, lues sur le site, et propose de
/// l'installer maintenant ou plus tard.
/// </summary>
public sealed partial class MiseAJourViewModel : ObservableObject
{
    public MiseAJourViewModel()
    {
        Version = MiseAJour.Publiee ?? MiseAJour.Actuelle;
        _ = ChargerNouveautes();
    }

    /// <summary>La version publiée, celle qui serait installée.</summary>
    public Version Version { get; }

    public string Titre => T.MAJ_NouvelleTitre;

    public string Question => Langues.F(T.MAJ_Mettre, Version);

    /// <summary>Sous Windows, l'installateur est téléchargé puis lancé à la fermeture.</summary>
    public string SousTitre => OperatingSystem.IsWindows()
        ? Langues.F(T.MAJ_NouvelleSousTitreWindows, Plateforme.DossierTelechargements)
        : T.MAJ_NouvelleSousTitre;

    /// <summary>Les notes des versions entre celle qui tourne et la publiée ; vide tant que le
    /// site n'a pas répondu, ou s'il ne répond pas.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SansNotes))]
    public partial IReadOnlyList<NotesVersion> Versions { get; set; } = [];

    public bool SansNotes => Versions.Count == 0;

    private async Task ChargerNouveautes()
        => Versions = Nouveautes.Lire(await MiseAJour.NouveautesEnLigne(), MiseAJour.Actuelle, Version, MiseAJour.Langue);

    /// <summary>« Installer maintenant » : téléchargement avec son avancement, puis installation.</summary>
    [RelayCommand]
    private Task Installer() => MiseAJour.Telecharger(Version);
}
