/*
 * Checks whether a record can be saved and returns a ready-to-show message for the first problem
 * found, or null when it passes. A type switch picks the record's rules. Each arm tests its
 * conditions in a fixed order and stops at the first failure, so fixing one problem can reveal the
 * next. Documents pass their lines to IncompletLignes. Categories, units, trades and origins share
 * NomRequis, which compares the name against the other entries of the in-memory list. Some checks
 * read other in-memory data (sites, employees, budgets, absences), so the same record can pass or
 * fail depending on what is loaded. Any type not listed returns null.
 */
using System.Net.Mail;
using DalsaLix.Models;

namespace DalsaLix.Services;

public static partial class Donnees
{
    /// <summary>Ce qui manque à la fiche pour être enregistrée, ou ce qui la rend fausse ; null
    /// quand elle peut l'être. Le premier manque trouvé est rendu, prêt à afficher.</summary>
    public static string? Incomplet(object fiche) => fiche switch
    {
        Planning p => p.SalarieId == 0 ? T.Inc_PlanningSalarie
            : p.ChantierId == 0 ? T.Inc_PlanningChantier
            : p.Au.Date < p.Du.Date ? T.Inc_PlanningDates
            : p.HeuresParJour <= 0 ? T.Inc_PlanningHeures
            : Chantier(p.ChantierId) is { Ouvert: false } ferme ? Langues.F(T.Inc_PlanningChantierFerme, ferme)
            : Salarie(p.SalarieId) is { DateSortie: { } sortie } s && sortie.Date < p.Au.Date
                ? Langues.F(T.Inc_PlanningSalarieSorti, s, Impression.Date(sortie))
            : null,
        HeuresChantier h => h.SalarieId == 0 ? T.Inc_HeuresSalarie
            : h.Heures <= 0 ? T.Inc_HeuresNombre
            : Chantier(h.ChantierId) is { Ouvert: false } ferme ? Langues.F(T.Inc_HeuresChantierFerme, ferme)
            : null,
        PosteBudget b => b.ChantierId == 0 ? T.Inc_BudgetChantier
            : b.Initial && Budgets.Any(x => x != b && x.Initial && x.ChantierId == b.ChantierId && x.CategorieId == b.CategorieId)
                ? T.Inc_BudgetInitialDouble
            : !b.Initial && b.Montant == 0 ? T.Inc_BudgetMontantZero
            : !b.Initial && b.Raison.Trim() == "" ? T.Inc_BudgetRaison
            : null,
        Absence a => a.Au.Date < a.Du.Date ? T.Inc_AbsenceDates
            : Salarie(a.SalarieId) is { DateSortie: { } sortie } && sortie.Date < a.Du.Date ? T.Inc_AbsenceSalarieParti
            : Salarie(a.SalarieId) is { DateSortie: { } fin } && fin.Date < a.Au.Date ? T.Inc_AbsenceApresSortie
            : Absences.Any(x => x != a && x.SalarieId == a.SalarieId && x.Du.Date <= a.Au.Date && a.Du.Date <= x.Au.Date)
                ? T.Inc_AbsenceChevauche
            : null,
        Tiers t => t.Nom.Trim() == "" && t.Societe.Trim() == "" ? (t.Fournisseur ? T.Inc_TiersNom : T.Inc_ContactNom)
            : !EmailValide(t.Email) ? T.Inc_EmailInvalide
            : t.Interlocuteurs.Any(i => i.Nom.Trim() == "") ? T.Inc_InterlocuteurNom
            : null,
        Affaire a => a.TiersId == 0 ? T.Inc_AffaireContact
            : a.Intitule.Trim() == "" && a.Numero.Trim() == "" ? T.Inc_AffaireIntitule
            : a.Etape == EtapeAffaire.Perdue && a.MotifPerte.Trim() == "" ? T.Inc_AffaireMotif
            : a.Intervenants.Any(i => i.TiersId == null && i.InterlocuteurId == null) ? T.Inc_AffaireIntervenant
            : !Cent(a.Echeancier) ? T.Inc_EcheancierCent
            : null,
        Document d => d.TiersId == 0 ? T.Inc_ChoisirTiers
            : d.HorsActivite && d.AffaireId != null ? T.Inc_FactureHorsActiviteAffaire
            : IncompletLignes(d),
        Commande c => c.TiersId == 0 ? T.Inc_CommandeFournisseur
            : c.Designation.Trim() == "" ? T.Inc_CommandeDesignation
            : c.ChantierId == null ? T.Inc_CommandeChantier
            : null,
        BulletinSalaire b => b.SalarieId == 0 ? T.Inc_BulletinSalarie : null,
        Salarie s => s.Nom.Trim() == "" ? T.Inc_SalarieNom : null,
        Chantier c => c.Nom.Trim() == "" ? T.Inc_ChantierNom : null,
        Responsable r => r.Nom.Trim() == "" ? T.Inc_ResponsableNom : !EmailValide(r.Email) ? T.Inc_EmailInvalide : null,
        Scenario sc => sc.Nom.Trim() == "" ? T.Inc_ScenarioNom : null,
        Categorie g => NomRequis(g.Nom, Categories.Where(x => x != g).Select(x => x.Nom), T.Inc_CategorieNom, T.Inc_CategorieExiste),
        Unite u => NomRequis(u.Nom, Unites.Where(x => x != u).Select(x => x.Nom), T.Inc_UniteNom, T.Inc_UniteExiste),
        CorpsMetier m => NomRequis(m.Nom, CorpsMetiers.Where(x => x != m).Select(x => x.Nom), T.Inc_CorpsMetierNom, T.Inc_CorpsMetierExiste),
        OrigineContact o => NomRequis(o.Nom, Origines.Where(x => x != o).Select(x => x.Nom), T.Inc_OrigineNom, T.Inc_OrigineExiste),
        Societe s => !EmailValide(s.Email) ? T.Inc_EmailInvalide
            : !EmailValide(s.SmtpExpediteur) ? T.Inc_ExpediteurInvalide
            : !Cent(s.EcheancierDefaut) ? T.Inc_EcheancierCent
            : null,
        _ => null,
    };

    /// <summary>Les lignes d'un document : une ligne chiffrée a sa désignation ; un ouvrage, ses
    /// salariés (chacun une fois) avec leurs heures, et ses fournitures décrites.</summary>
    private static string? IncompletLignes(Document d)
    {
        // Lines are checked in order, and the first failing check on the earliest failing line is
        // returned, so a problem on a later line shows only once the earlier lines pass.
        foreach (var l in d.Lignes)
        {
            // A line with no designation is refused only when it has a unit price or a detail, so
            // an unpriced line with no detail may stay blank.
            if (l.Designation.Trim() == "" && (l.PrixUnitaire is not null || l.AvecDetail)) return T.Inc_LigneDesignation;
            // The labour checks apply to any line whose MainOeuvre list has entries, and an empty
            // list passes all three. A missing employee is reported before bad hours or
            // duplicates.
            if (l.MainOeuvre.Any(m => m.SalarieId == 0)) return T.Inc_OuvrageMainOeuvreSalarie;
            if (l.MainOeuvre.Any(m => m.Heures <= 0)) return T.Inc_OuvrageMainOeuvreHeures;
            // Example: two entries for employee 7 with 3 and 4 hours pass the checks above, but
            // they form a group of 2 for employee 7, so the duplicate message is returned. Two
            // entries with employee 0 are already stopped by the missing-employee check.
            if (l.MainOeuvre.GroupBy(m => m.SalarieId).Any(g => g.Count() > 1)) return T.Inc_MainOeuvreUnique;
            // A detail entry whose description is null, empty or only whitespace fails.
            if (l.Detail.Any(x => string.IsNullOrWhiteSpace(x.Descriptif))) return T.Inc_OuvrageDetailDescriptif;
        }
        // Null is also returned for a document with no lines, and Incomplet passes it on as the
        // document's result.
        return null;
    }

    /// <summary>Un nom rempli, que n'a pas déjà une autre fiche du même référentiel (casse et
    /// espaces autour ignorés).</summary>
    private static string? NomRequis(string nom, IEnumerable<string> autres, string vide, string existe) =>
        nom.Trim() == "" ? vide
        : autres.Any(x => string.Equals(x.Trim(), nom.Trim(), StringComparison.CurrentCultureIgnoreCase)) ? existe
        : null;

    /// <summary>Une adresse vide, ou qui se lit comme une adresse de courriel.</summary>
    private static bool EmailValide(string adresse) => adresse.Trim() == "" || MailAddress.TryCreate(adresse.Trim(), out _);

    /// <summary>Un échéancier vide, ou dont les étapes font 100 %.</summary>
    private static bool Cent(IEnumerable<EtapePaiement> etapes) => !etapes.Any() || etapes.Sum(e => e.Pourcentage) == 100;
}
