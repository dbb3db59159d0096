using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels;

/// <summary>Un onglet de fenêtre, qui relaie le titre et l'état modifié de sa fiche.</summary>
public partial class OngletShell : ObservableObject
{
    public OngletShell(ViewModelBase vm)
    {
        Vm = vm;
        // The tab listens to its sheet so that title and modified state follow it live.
        vm.PropertyChanged += SurChangement;
        // The sheet's snapshot is taken when it enters a tab, so later edits can be compared with
        // it.
        vm.PhotographierSiBesoin();
    }

    void SurChangement(object? a, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Le titre d'un scénario, d'un classement… change en cours d'édition. Sans relais,
        // l'onglet garderait celui du bouton qui l'a ouvert jusqu'à une fermeture/réouverture.
        if (e.PropertyName == nameof(ViewModelBase.Titre)) OnPropertyChanged(nameof(Titre));
        if (e.PropertyName == nameof(ViewModelBase.Modifie)) OnPropertyChanged(nameof(Modifie));
    }

    public ViewModelBase Vm { get; private set; }
    public string Titre => Vm.Titre;
    public bool Modifie => Vm.Modifie;

    /// <summary>
    /// Change de fiche sans changer l'onglet.
    /// </summary>
    public void Remplacer(ViewModelBase vm)
    {
        // Unhooked before the swap so the old sheet no longer drives this tab's title or modified
        // flag.
        Vm.PropertyChanged -= SurChangement;
        Vm = vm;
        vm.PropertyChanged += SurChangement;
        vm.PhotographierSiBesoin();
        // Vm, Titre and Modifie all change at once with the new sheet, so each is announced.
        OnPropertyChanged(nameof(Vm));
        OnPropertyChanged(nameof(Titre));
        OnPropertyChanged(nameof(Modifie));
    }

    [ObservableProperty] public partial bool EstActif { get; set; }

    [ObservableProperty] public partial string? Entree { get; set; }

    /// <summary>
    /// La fiche autonome réduite dans cet onglet.
    /// </summary>
    [ObservableProperty] public partial FeuilleShell? Feuille { get; set; }
}

/// <summary>
/// Une fiche autonome, réduite à une case parmi les onglets de sa fenêtre.
/// </summary>
public sealed class FeuilleShell
{
    /// <summary>
    /// Fin is created with the sheet, so a caller can await its return from the moment it exists.
    /// </summary>
    public FeuilleShell(object contenu) { Contenu = contenu; Fin = new(); }

    /// <summary>La fiche ou l'éditeur affiché.</summary>
    public object Contenu { get; }

    /// <summary>Achevée quand la fiche est rendue : le <c>await</c> resté en attente reprend.</summary>
    internal TaskCompletionSource<object?> Fin { get; }
}

/// <summary>
/// Le choix des modifications d'un dialogue. Le résultat est un <see cref="ChoixModifications"/>.
/// </summary>
public sealed class BoiteModifications
{
    public BoiteModifications(IReadOnlyList<string> titres)
    {
        Titres = titres;
        Fin = new();
    }

    /// <summary>Les propriétés modifiées, à choisir.</summary>
    public IReadOnlyList<string> Titres { get; }

    /// <summary>
    /// Completed with the user's choice; a null result is possible, as the nullable type allows.
    /// </summary>
    internal TaskCompletionSource<ChoixModifications?> Fin { get; }
}
