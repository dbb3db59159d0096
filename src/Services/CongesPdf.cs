/*
 * Builds the content of a leave-tracking PDF sheet for one employee and one year. De passes
 * Contenu a localized title, the employee block from Cadre with contact details left out, and one
 * untitled section from Section. Section takes the employee's absences from Donnees.Absences and
 * gets the balance from Conges. It then lists every absence that touches the year and adds a
 * signed breakdown that ends in the final balance. All texts use the employee's Langue.
 */
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>Crée la fiche de suivi des congés d'un salarié pour une année donnée.</summary>
public static class CongesPdf
{
    /// <summary>
    /// When aujourdhui is null, Section falls back to today to find the evaluation date.
    /// </summary>
    public static ContenuFiche De(Salarie s, int annee, DateTime? aujourdhui = null)
    {
        var langue = s.Langue;
        return Contenu(s, Langues.F(Langues.Texte("Con_TitrePdf", langue), annee),
                       Cadre(s, langue, contact: false), [Section(s, annee, langue, "", aujourdhui)], langue);
    }

    /// <summary>Le contenu du document : en-tête de la société, cartouche du salarié et sections.</summary>
    internal static ContenuFiche Contenu(Salarie s, string titre, IReadOnlyList<string> cadre,
                                         IReadOnlyList<SectionPdf> sections, string langue)
    {
        string L(string nom) => Langues.Texte(nom, langue);
        var soc = Donnees.Societe;
        // The printed issue date is always the real current date, even when De was given another
        // evaluation date.
        return new ContenuFiche(titre, [L("Con_EditeLe") + " " + Impression.Date(DateTime.Today)],
                                soc.Nom, Impression.LignesCoordonnees(soc, langue),
                                L("Rapp_Salarie"), s.ToString(), cadre, sections, soc.Logo,
                                L("Imp_Page"), "—", false);
    }

    /// <summary>Le cartouche propre au salarié : identifiants, poste, adresse, contact éventuel,
    /// dates d'entrée et de sortie. Les lignes vides sont écartées.</summary>
    internal static List<string> Cadre(Salarie s, string langue, bool contact) => new[]
    {
        s.NumeroFiscal == "" ? "" : Langues.Deux(Langues.Texte("Sal_DniNie", langue), langue) + s.NumeroFiscal,
        s.NumeroSecuriteSociale == "" ? "" : Langues.Deux(Langues.Texte("Imp_NumSs", langue), langue) + s.NumeroSecuriteSociale,
        s.Poste == "" ? "" : Langues.Deux(Langues.Texte("Sal_Poste", langue), langue) + s.Poste,
        s.Adresse, s.CodePostal + " " + s.Ville,
        contact && s.Telephone != "" ? Langues.Deux(Langues.Texte("Imp_Tel", langue), langue) + s.Telephone : "",
        contact ? s.Email : "",
        !s.DateEntree.HasValue ? "" : Langues.Deux(Langues.Texte("Sal_Entree", langue), langue) + Impression.Date(s.DateEntree),
        !s.DateSortie.HasValue ? "" : Langues.Deux(Langues.Texte("Sal_Sortie", langue), langue) + Impression.Date(s.DateSortie)
    }.Select(l => l.Trim()).Where(l => l != "").ToList();

    /// <summary>Le détail des congés d'un salarié pour une année : solde, permisos et bajas,
    /// finiquito et la liste des absences de l'année.</summary>
    internal static SectionPdf Section(Salarie s, int annee, string langue, string titre, DateTime? aujourdhui = null)
    {
        var culture = Langues.Culture(langue);
        string Texte(string nom) => Langues.Texte(nom, langue);
        // Numbers show at most one decimal: 3 gives "3" and 1.5 gives "1.5".
        string Nombre(decimal x) => x.ToString("0.#", culture);
        // The three-part format adds a sign: 2 gives "+2", -1.5 gives "-1.5" and 0 gives "0".
        string Signe(decimal x) => x.ToString("+0.#;-0.#;0", culture);

        var jour = Conges.DateDuSolde(s, aujourdhui ?? DateTime.Today);
        // Example for 2024: an evaluation date of 2024-06-15 gives true, so the entitlement label
        // names that date. A date of 2024-12-31, or any date in another year, gives false.
        var actuel = jour.Year == annee && jour < new DateTime(annee, 12, 31);
        // Absences from every year are kept, because Conges.Solde receives the full list.
        var absences = Donnees.Absences.Where(a => a.SalarieId == s.Id).ToList();
        var solde = Conges.Solde(s, absences, annee, jour);

        // Membership uses the days in the whole year, not only those up to jour. Absences that lie
        // later in the year are therefore still listed.
        var recus = absences.Where(a => Conges.JoursDansAnnee(a, annee) > 0)
                            .OrderBy(a => a.Du).ToList();

        // Les jours comptés jusqu'au jour d'évaluation, avec le signe de leur effet sur le solde.
        string Jours(Absence a)
        {
            var dans = Conges.JoursDansAnnee(a, annee, jour);
            // When no day has been counted yet, or the type does not count toward leave, the
            // absence's own unsigned day total is shown.
            if (dans == 0 || !DecomptesConges(a))
                return a.Jours.ToString(culture);
            // Vacances and Autre reduce the balance and Compensation adds to it. Example: 3
            // vacation days before jour show as "-3".
            var negatif = a.Type is TypeAbsence.Vacances or TypeAbsence.Autre;
            return Signe(negatif ? -dans : dans);
        }

        var lignes = new List<string>();
        lignes.Insert(0, Langues.F(Texte("Con_PermisosBajas"), solde.Permisos, solde.Bajas));
        // Inserting at index 0 places the finiquito line above the permisos/bajas line.
        if (solde.Finiquito is { } finiquito)
            lignes.Insert(0, string.Format(culture, Texte("Con_Finiquito"), finiquito));
        // This note is appended last, only when a counted absence still has days in the year after
        // the evaluation date.
        if (recus.Any(a => DecomptesConges(a) && Conges.JoursDansAnnee(a, annee, jour) < Conges.JoursDansAnnee(a, annee)))
            lignes.Add(Langues.F(Texte("Con_AVenir"), Impression.Date(jour)));

        // The five headers, the five widths and the five cells of each row must stay aligned. Days
        // taken are negated so every breakdown row reads as a signed contribution. Only the final
        // balance is unsigned and carries the true flag.
        return new SectionPdf(titre,
            [Texte("Abs_Du"), Texte("Abs_Au"), Texte("Abs_Jours"), Texte("Abs_Type"), Texte("Commun_Notes")],
            [1.3f, 1.3f, 1, 1.5f, 4f], [2],
            recus.Select(a => new[] { Impression.Date(a.Du), Impression.Date(a.Au),
                                      Jours(a), Conges.Nom(a.Type, langue), a.Notes.Trim() }).ToList(),
            [ (actuel ? Langues.F(Texte("Con_DroitAu"), Impression.Date(jour)) : Texte("Con_Droit"),
                Signe(solde.Droit), false),
              (Texte("Con_Report"), Signe(solde.Report), false),
              (Texte("Con_Compensations"), Signe(solde.Compensations), false),
              (Texte("Con_Pris"), Signe(-solde.Pris), false),
              (Texte("Con_Solde"), Nombre(solde.Solde), true) ],
            lignes,
            solde.Solde < 0 ? 4 : null);
    }

    /// <summary>Les types d'absence qui entrent dans le calcul du solde des congés.</summary>
    internal static bool DecomptesConges(Absence a) => a.Type is TypeAbsence.Vacances or TypeAbsence.Compensation or TypeAbsence.Autre;
}
