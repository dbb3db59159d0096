namespace DalsaLix.Services;

/// <summary>Les congés d'un salarié : nom des types d'absence, jours comptés dans une année, solde
/// (droit acquis au prorata de la présence, report de l'année d'avant, compensations, jours pris)
/// et les avertissements à la saisie d'une absence.</summary>
public static class Conges
{
    /// <summary>Le solde d'une année, en jours calendaires. Finiquito : le solde à régler au départ
    /// du salarié, quand il part dans l'année.</summary>
    public record SoldeConges(decimal Droit, decimal Report, int Compensations, decimal Pris,
                              int Permisos, int Bajas, decimal? Finiquito, decimal Solde);

    /// <summary>Le nom d'un type d'absence, dans la langue donnée (celle de l'interface à défaut).</summary>
    public static string Nom(TypeAbsence type, string? langue = null) => Langues.Texte(type switch
    {
        TypeAbsence.Permiso => "Abs_Permiso",
        TypeAbsence.Baja => "Abs_Baja",
        TypeAbsence.Autre => "Abs_Autre",
        TypeAbsence.Compensation => "Abs_Compensation",
        _ => "Abs_Vacances",
    }, langue ?? Langues.Courante);

    /// <summary>Les types qui se retirent du droit : les congés et « Autre ».</summary>
    static bool Pris(Absence a) => a.Type is not (TypeAbsence.Permiso or TypeAbsence.Baja or TypeAbsence.Compensation);

    /// <summary>Le jour où se lit le solde : aujourd'hui, ou le jour du départ s'il est passé.</summary>
    public static DateTime DateDuSolde(Salarie s, DateTime aujourdhui) =>
        s.DateSortie is { } sortie && sortie.Date < aujourdhui.Date ? sortie.Date : aujourdhui.Date;

    /// <summary>Les jours calendaires de l'absence tombant dans l'année, jusqu'au jour donné compris.</summary>
    public static int JoursDansAnnee(Absence a, int annee, DateTime? jusquA = null)
    {
        var fin = new DateTime(annee, 12, 31);
        if (jusquA?.Date < fin) fin = jusquA.Value.Date;
        var du = a.Du.Date.Year < annee ? new DateTime(annee, 1, 1) : a.Du.Date;
        var au = a.Au.Date < fin ? a.Au.Date : fin;
        return au < du ? 0 : (au - du).Days + 1;
    }

    /// <summary>Le solde de l'année, compté jusqu'au jour donné. Le droit court au prorata des jours
    /// de présence ; le report est celui saisi pour l'année (ReportAnnee), sinon le solde au 31
    /// décembre de l'année d'avant, depuis l'année du report saisi ou de l'entrée.</summary>
    public static SoldeConges Solde(Salarie s, IEnumerable<Absence> absences, int annee, DateTime jour)
    {
        var siennes = absences.Where(a => a.SalarieId == s.Id).ToList();
        var debut = new DateTime(annee, 1, 1);
        var fin = new DateTime(annee, 12, 31) < jour.Date ? new DateTime(annee, 12, 31) : jour.Date;
        // Presence inside the year, up to the evaluation day: 30 days a year over 365 gives 15.0
        // for an employee who joined on 2 July.
        var present = (s.DateSortie?.Date < fin ? s.DateSortie.Value.Date : fin)
                      - (s.DateEntree?.Date > debut ? s.DateEntree.Value.Date : debut);
        var jours = present.Days < 0 ? 0 : present.Days + 1;
        var droit = Math.Round(s.JoursVacancesAn * jours / (DateTime.IsLeapYear(annee) ? 366 : 365), 1);

        // The first year of the history carries nothing unless a report was entered for it.
        var premiere = s.ReportAnnee ?? s.DateEntree?.Year
                       ?? (siennes.Count > 0 ? siennes.Min(a => a.Du.Year) : annee);
        var report = annee == s.ReportAnnee ? s.ReportJours
            : annee > premiere ? Solde(s, siennes, annee - 1, fin < debut ? fin : debut.AddDays(-1)).Solde
            : 0;

        int Somme(Func<Absence, bool> type) => siennes.Where(type).Sum(a => JoursDansAnnee(a, annee, fin));
        var compensations = Somme(a => a.Type == TypeAbsence.Compensation);
        var pris = Somme(Pris);
        var solde = droit + report + compensations - pris;
        var finiquito = s.DateSortie is { } sortie && sortie.Year == annee && sortie.Date <= fin ? solde : (decimal?)null;
        return new(droit, report, compensations, pris, Somme(a => a.Type == TypeAbsence.Permiso),
                   Somme(a => a.Type == TypeAbsence.Baja), finiquito, solde);
    }

    /// <summary>Le refus d'une nouvelle absence : le salarié est déjà parti. Null quand rien ne s'y oppose.</summary>
    public static string? RefusNouvelleAbsence(Salarie? s, DateTime aujourdhui) =>
        s?.DateSortie is { } sortie && sortie.Date < aujourdhui.Date
            ? T.Inc_AbsenceSalarieParti
            : null;

    /// <summary>Ce qu'il faut confirmer avant d'enregistrer une absence : des heures déjà saisies sur
    /// ses jours, ou des congés posés (ou déplacés) moins de deux mois avant leur début. Null sinon.</summary>
    public static string? Avertissement(Absence a, DateTime? duEnregistre, IEnumerable<HeuresChantier> heures, DateTime aujourdhui)
    {
        var textes = new List<string>();
        var saisies = heures.Where(h => h.SalarieId == a.SalarieId && h.Heures != 0 && h.Date is { } d
                                        && d.Date >= a.Du.Date && d.Date <= a.Au.Date)
            .Select(h => h.Date!.Value.Date).Distinct().Order().ToList();
        if (saisies.Count > 0)
            textes.Add(Langues.F(T.Abs_HeuresSaisies, string.Join(", ", saisies.Select(d => Impression.Date(d)))));
        // The two months' notice applies to leave whose start is new or moved, and still to come.
        if (Pris(a) && a.Type != TypeAbsence.Autre && duEnregistre?.Date != a.Du.Date
            && a.Du.Date >= aujourdhui.Date && a.Du.Date < aujourdhui.Date.AddMonths(2))
            textes.Add(Langues.F(T.Abs_MoinsDeDeuxMois, Impression.Date(a.Du)));
        return textes.Count == 0 ? null : string.Join("\n", textes.Append(T.Abs_EnregistrerQuandMeme));
    }

    /// <summary>Les salariés disponibles le jour donné : entrés, pas encore partis, et sans absence ce jour-là.</summary>
    public static List<Salarie> SalariesDisponibles(IEnumerable<Salarie> salaries, IEnumerable<Absence> absences, DateTime jour)
    {
        var j = jour.Date;
        return salaries.Where(s => !(s.DateEntree?.Date > j) && !(s.DateSortie?.Date < j)
                                   && !absences.Any(a => a.SalarieId == s.Id && a.Du.Date <= j && j <= a.Au.Date))
            .ToList();
    }
}
