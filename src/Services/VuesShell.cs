using Avalonia.Controls;
using DalsaLix.ViewModels;

namespace DalsaLix.Services;

/// <summary>
/// Les pages que le shell sait poser dans un onglet : une fabrique par type de ViewModel,
/// enregistrée au démarrage (RegistreVues.Enregistrer). Un ViewModel sans fabrique n'est pas
/// encore « migré » : le shell l'annonce au lieu de sa page.
/// </summary>
public static class VuesShell
{
    private static readonly Dictionary<Type, Func<ViewModelBase, Control?>> fabriques = new();

    /// <summary>Retient la fabrique d'un type de ViewModel ; la dernière enregistrée l'emporte.</summary>
    public static void Enregistrer(Type modele, Func<ViewModelBase, Control?> fabrique) => fabriques[modele] = fabrique;

    /// <summary>Vrai quand le shell sait afficher ce ViewModel (son type exact est enregistré).</summary>
    public static bool EstMigre(ViewModelBase vm) => fabriques.ContainsKey(vm.GetType());

    /// <summary>Une page neuve pour ce ViewModel ; null s'il n'est pas migré.</summary>
    public static Control? Creer(ViewModelBase vm) => fabriques.TryGetValue(vm.GetType(), out var fabrique) ? fabrique(vm) : null;
}
