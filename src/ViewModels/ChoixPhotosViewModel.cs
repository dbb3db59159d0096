using System.Collections.Generic;
using System.Collections.ObjectModel;
using DalsaLix.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.ViewModels;

/// <summary>Choix d’une ou plusieurs photos pour le rapport de visite.</summary>
public partial class ChoixPhotosViewModel : ObservableObject
{
    public ChoixPhotosViewModel(IEnumerable<Photo> photos)
    {
        // Copies the incoming sequence so later changes to it do not alter the shown list.
        Photos = new List<Photo>(photos);
        // Starts empty: no photo is ticked when the dialog opens.
        Selection = new ObservableCollection<Photo>();
    }

    /// <summary>Les photos disponibles.</summary>
    public List<Photo> Photos { get; }

    /// <summary>Les photos cochées.</summary>
    public ObservableCollection<Photo> Selection { get; }

    public bool DepuisMac { get; set; }
}
