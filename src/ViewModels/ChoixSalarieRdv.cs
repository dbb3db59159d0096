/*
 * Presents a salarié as a checkbox row: it is checked when its Id is in the shared ids collection,
 * and setting Coche adds or removes that Id there.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.ViewModels;

/// <summary>Un salarié coché ou non dans la liste des participants d’une note ou d’un rendez-vous.</summary>
public partial class ChoixSalarieRdv : ObservableObject
{
    private readonly ObservableCollection<int> ids;

    public ChoixSalarieRdv(Salarie salarie, ObservableCollection<int> ids)
    {
        this.ids = ids;
        Salarie = salarie;
    }

    public Salarie Salarie { get; }

    public string Libelle => Salarie.ToString() ?? "";

    public bool Coche
    {
        get => ids.Contains(Salarie.Id);
        set
        {
            // Skipping unchanged values prevents duplicate Ids, since ObservableCollection.Add
            // does not check for an existing entry.
            if (value == Coche)
                return;
            if (value)
                ids.Add(Salarie.Id);
            else
                ids.Remove(Salarie.Id);

            OnPropertyChanged(nameof(Coche));
        }
    }
}
