/*
 * Presents each responsable as a checkbox row whose checked state is read from and written to an
 * id collection shared with the caller. Pour builds one row per responsable, ordered by name, all
 * bound to the same collection.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.ViewModels;

/// <summary>Un responsable, coché ou non, pour la liste de choix des destinataires d’un rendez-vous.</summary>
public partial class ChoixResponsable : ObservableObject
{
    private readonly ObservableCollection<int> ids;

    public ChoixResponsable(Responsable responsable, ObservableCollection<int> ids)
    {
        this.ids = ids;
        Responsable = responsable;
    }

    public Responsable Responsable { get; }

    public string Libelle =>
        string.IsNullOrWhiteSpace(Responsable.Email)
            ? Langues.F(T.Div_SansEmail, Responsable)
            : Responsable.ToString();

    public bool Coche
    {
        get => ids.Contains(Responsable.Id);
        set
        {
            // Returning early when the state is unchanged keeps a checked id from being added
            // twice and avoids a needless change notification.
            if (value == Coche)
                return;
            if (value)
                ids.Add(Responsable.Id);
            else
                ids.Remove(Responsable.Id);

            OnPropertyChanged(nameof(Coche));
        }
    }

    public static System.Collections.Generic.List<ChoixResponsable> Pour(
        ObservableCollection<int> ids) =>
        Donnees.Responsables.OrderBy(r => r.Nom)
               .Select(r => new ChoixResponsable(r, ids)).ToList();
}
