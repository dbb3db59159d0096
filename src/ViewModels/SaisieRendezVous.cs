using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using Models = DalsaLix.Models;

namespace DalsaLix.ViewModels;

/// <summary>Champs d’un rendez-vous, sur la note de suivi qui le porte.</summary>
public partial class SaisieRendezVous : ObservableObject
{
    public SaisieRendezVous(Models.NoteSuivi note)
    {
        Note = note;
        Salaries = Choix();

        // A new date changes who is available, so the participant list is rebuilt.
        Note.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(Models.NoteSuivi.DateAction))
            {
                Salaries = Choix();
                OnPropertyChanged(nameof(Date));
            }
            else if (e.PropertyName is nameof(Models.NoteSuivi.HeureRdv)
                                    or nameof(Models.NoteSuivi.DureeRdv))
            {
                // Time and duration both drive whether this is an appointment, so all three
                // bindings refresh.
                OnPropertyChanged(nameof(RendezVous));
                OnPropertyChanged(nameof(Heure));
                OnPropertyChanged(nameof(Duree));
            }
        };
    }

    /// <summary>La note de suivi portée.</summary>
    public Models.NoteSuivi Note { get; }

    /// <summary>L’horaire existe, donc c’est un rendez-vous dans l’agenda.</summary>
    public bool RendezVous
    {
        get => Note.EstRendezVous;
        set
        {
            // Setting the same state must not overwrite an existing time or duration.
            if (value == RendezVous)
                return;
            // Turning on defaults to 9:00 for 1 hour; turning off clears both, which ends the
            // appointment.
            Note.HeureRdv = value ? new TimeSpan(9, 0, 0) : null;
            Note.DureeRdv = value ? 1 : null;
        }
    }

    /// <summary>L’heure de début, en 24 h.</summary>
    public string Heure
    {
        // Shown as 24-hour "hh:mm", e.g. 14:30; empty when there is no time.
        get => Note.HeureRdv?.ToString(@"hh\:mm") ?? "";
        set
        {
            // Only times within one day are kept, with seconds dropped: "9:05:42" becomes 09:05.
            if (TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out var h)
                && h >= TimeSpan.Zero && h < TimeSpan.FromDays(1))
                Note.HeureRdv = new TimeSpan(h.Hours, h.Minutes, 0);
            else
                OnPropertyChanged(nameof(Heure));
        }
    }

    /// <summary>La date du rendez-vous.</summary>
    public DateTime? Date
    {
        get => Note.DateAction;
        set => Note.DateAction = value;
    }

    /// <summary>Toutes les conditions de RendezVousEnvoi.PeutRenvoyer, pour la désactivation de l’interface.</summary>
    public bool PeutRenvoyer => RendezVousEnvoi.PeutRenvoyer(Note);

    /// <summary>La durée, en heures.</summary>
    public decimal? Duree
    {
        get => Note.DureeRdv;
        set => Note.DureeRdv = value;
    }

    /// <summary>Les salariés du jour, plus ceux déjà choisis.</summary>
    [ObservableProperty]
    public partial List<ChoixSalarieRdv> Salaries { get; set; }

    private List<ChoixSalarieRdv> Choix()
    {
        // Without a date, every employee is offered.
        List<Models.Salarie> disponibles = Note.DateAction is { } date
                                               ? CalculsHeures.SalariesDuJour(Donnees.Salaries, date)
                                               : [.. Donnees.Salaries];

        // Ids that match no employee are dropped; already chosen ones stay listed even if absent
        // that day.
        var voulus = Note.SalarieIds.Select(Donnees.Salarie).OfType<Models.Salarie>();

        // Distinct removes people both available and chosen; names are sorted ignoring case.
        return disponibles.Concat(voulus).Distinct()
                          .OrderBy(s => s.Nom, StringComparer.CurrentCultureIgnoreCase)
                          .Select(s => new ChoixSalarieRdv(s, Note.SalarieIds))
                          .ToList();
    }

    /// <summary>Le dossier, le contact, le chantier ou le responsable lié.</summary>
    public object? Rattachement =>
        Note.AffaireId is { } affaire ? Donnees.Affaire(affaire)
        : Note.TiersId is { } tiers ? Donnees.Tiers(tiers)
        : Note.ChantierId is { } chantier ? Donnees.Chantier(chantier)
        : Note.ResponsableId is { } responsable ? Donnees.Responsable(responsable)
        : null;

    /// <summary>Le titre du rattachement.</summary>
    public string TitreRattachement =>
        Note.AffaireId != null ? T.Aff_Singulier
        : Note.TiersId != null ? T.Contact_Singulier
        : Note.ChantierId != null ? T.Commun_Chantier
        : T.Responsable_Singulier;

    /// <summary>La ligne « Confirmé le… », ou rien si le rendez-vous n’a pas été confirmé.</summary>
    public string InfoConfirmation =>
        Note.ConfirmeLe is { } date ? Langues.F(T.Rdv_ConfirmeLe, date) : "";

    /// <summary>Recalcule les libellés liés aux envois et à la confirmation, après un envoi.</summary>
    public void Rafraichir()
    {
        // These depend on send and confirmation data that raise no change themselves.
        OnPropertyChanged(nameof(InfoConfirmation));
        OnPropertyChanged(nameof(PeutRenvoyer));
    }
}
