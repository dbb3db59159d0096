/*
 * Edits a single absence by reading and writing straight into the wrapped Absence, raising change
 * notifications for each bound field. Date setters keep only the date part and move the end along
 * with the start. The start date as last saved is kept apart, passed to the leave warning check
 * before saving, and updated only after a successful save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

public class AbsenceViewModel : ViewModelBase
{
    /// <summary>
    /// Début tel qu'enregistré (null pour une absence nouvelle).
    /// </summary>
    private DateTime? duEnregistre;

    /// <summary>Le liste déroulante du type : non éditable, comme les champs issus d'une liste.</summary>
    public List<ChoixTypeAbsence> Types { get; }
        = Enum.GetValues<TypeAbsence>().Select(t => new ChoixTypeAbsence(t)).ToList();

    public AbsenceViewModel(Absence absence)
    {
        Absence = absence;
        // A version of zero or below marks an unsaved absence, so the warning check receives no
        // stored start.
        duEnregistre = absence.Version <= 0 ? null : absence.Du;
    }

    public Absence Absence { get; }

    public override object Element => Absence;

    protected override object? NouvelleFiche()
    {
        var salarie = Donnees.Salarie(Absence.SalarieId);
        // A non-null refusal is shown to the user and no new form opens.
        var refus = Conges.RefusNouvelleAbsence(salarie, DateTime.Today);
        if (refus == null)
            return Donnees.NouvelleAbsence(Absence.SalarieId);
        Fenetres.Informer(refus);
        return null;
    }

    public ChoixTypeAbsence? TypeChoisi
    {
        get => new ChoixTypeAbsence(Absence.Type);
        set
        {
            if (value == null)
                return;
            Absence.Type = value.Valeur;
            OnPropertyChanged(nameof(TypeChoisi));
        }
    }

    public DateTime? Du
    {
        get => Absence.Du;
        set
        {
            // A null from the date field is ignored and both dates stay unchanged.
            if (value is not { } debut)
                return;
            // Absence d'un jour ou fin précédant le début : la fin suit le début.
            if (Absence.Au.Date == Absence.Du.Date || Absence.Au.Date < debut.Date)
            {
                // The test reads the old start, so it must run before the start is overwritten;
                // for example, a one-day absence on the 3rd moved to the 5th also ends on the 5th.
                Absence.Au = debut.Date;
                OnPropertyChanged(nameof(Au));
            }
            Absence.Du = debut.Date;
            OnPropertyChanged(nameof(Du));
            // Le nombre de jours dépend des deux dates.
            OnPropertyChanged(nameof(Jours));
        }
    }

    public DateTime? Au
    {
        get => Absence.Au;
        set
        {
            if (value is not { } fin)
                return;
            Absence.Au = fin.Date;
            OnPropertyChanged(nameof(Au));
            OnPropertyChanged(nameof(Jours));
        }
    }

    public int Jours => Absence.Jours;

    protected override async Task<bool> PeutEnregistrer()
    {
        var mise = Conges.Avertissement(Absence, duEnregistre, Donnees.Heures, DateTime.Today);
        // With no warning the save proceeds; otherwise the user's confirmation decides.
        return mise == null || await Fenetres.Confirmer(mise, T.Commun_Enregistrer);
    }

    protected override bool Sauver()
    {
        var ok = base.Sauver();
        // A failed save keeps the earlier stored start for later checks.
        if (ok)
            duEnregistre = Absence.Du;
        return ok;
    }

    public override string Titre => Langues.F(T.Tit_Absence, Donnees.Salarie(Absence.SalarieId)?.ToString() ?? "");

    protected override string HtmlImpression()
    {
        var a = Absence;
        // Blank or whitespace-only notes add no paragraph.
        return $"<h1>{Impression.E(Titre)}</h1><p class=discret>{Langues.F(T.Imp_FicheAbsence, Impression.Date(DateTime.Today))}</p>\n"
             + $"<p>{Langues.Deux(T.Abs_Type)}{Impression.E(Conges.Nom(a.Type))}<br>{Langues.Deux(T.Abs_Du)}{Impression.Date(a.Du)}<br>{Langues.Deux(T.Abs_Au)}{Impression.Date(a.Au)}<br>\n"
             + $"{Langues.Deux(T.Abs_Jours)}{a.Jours}</p>{(a.Notes.Trim() == "" ? "" : "<p>" + Impression.E(a.Notes) + "</p>")}";
    }
}
