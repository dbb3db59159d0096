using System;
using System.Collections.Generic;
using System.Linq;
using DalsaLix.Models;

namespace DalsaLix.Services;

public static class BudgetChantier
{
    /// <summary>Vrai dès qu'au moins un poste du chantier n'est pas marqué Initial.</summary>
    public static bool InitialFige(int chantierId, IEnumerable<PosteBudget> lignes)
        => lignes.Any(b => b.ChantierId == chantierId && !b.Initial);

    /// <summary>Les postes d'un chantier, fusion du prévu (lignes PosteBudget) et du dépensé
    /// (dépense TTC par catégorie). Une catégorie sans catégorie connue est remontée en
    /// « Sans catégorie ». « Achat d'un bien » en premier, puis les catégories triées A→Z
    /// (insensible à la casse), « Sans catégorie » en dernier ; ligne « Total » toujours
    /// ajoutée à la fin.</summary>
    public static List<PosteCalcule> Postes(Chantier ch,
        IEnumerable<PosteBudget> lignes,
        IReadOnlyList<Depenses.LigneCategorie> depenses,
        IEnumerable<Categorie> categories)
    {
        // ToDictionary throws if two categories share an Id.
        var noms = categories.ToDictionary(c => c.Id, c => c.Nom);

        string NomCategorie(int? id) => id is int i && noms.TryGetValue(i, out var nom)
            ? nom : Depenses.SansCategorie;

        // Postes budgétaires du chantier.
        var budget = lignes.Where(b => b.ChantierId == ch.Id).ToList();

        // The total row is left out so it is not counted again as a category. Spending is keyed by
        // category name, not Id.
        var depense = depenses.Where(d => !d.EstTotal) // défensif : dernière ligne = total
            .GroupBy(d => d.Categorie)
            .ToDictionary(g => g.Key, g => g.Sum(d => d.DepenseTTC));

        // This union of planned and spent names keeps categories that only have a budget or only
        // have spending.
        var postes = budget.Select(b => NomCategorie(b.CategorieId))
            .Concat(depense.Keys)
            .Distinct()
            .Select(nom =>
            {
                // Budget lines are matched by resolved name, so all unknown or null category ids
                // are pooled under « Sans catégorie ».
                var ligne = budget.Where(b => NomCategorie(b.CategorieId) == nom).ToList();
                var dep = depense.GetValueOrDefault(nom);
                // A name with no matching category falls back to the default pair, whose key 0
                // becomes null, so a real category with Id 0 also gets a null Id. When several
                // categories share a name, the first one wins.
                int? catId = noms.FirstOrDefault(x => x.Value == nom).Key is 0 ? null : noms.FirstOrDefault(x => x.Value == nom).Key;

                // For « Achat d'un bien », Calcule equals the spending, so Ecart is 0. That row is
                // never in overrun and has nothing left to spend.
                if (nom != T.Chantier_AchatBien)
                {
                    return new PosteCalcule(
                        nom,
                        catId,
                        ligne.Where(b => b.Initial).Sum(b => b.Montant),
                        ligne.Where(b => !b.Initial).Sum(b => b.Montant),
                        dep)
                    { SansBudget = budget.Count == 0 };
                }
                // « Achat d'un bien » : sans poste prévu, sa dépense est reprise comme
                // montant calculé.
                return new PosteCalcule(nom, null, 0m, 0m, dep, dep)
                { SansBudget = budget.Count == 0 };
            })
            .OrderBy(p => p.Categorie != T.Chantier_AchatBien)
            .ThenBy(p => p.Categorie == Depenses.SansCategorie) // « Sans catégorie » en fin de liste
            .ThenBy(p => p.Categorie, StringComparer.CurrentCultureIgnoreCase)
            .ToList();

        // ResteTotal adds the floored remainders of the postes, not the floor of the total
        // variance. With variances 100 and −40 it is 100 + 0 = 100, while the total Ecart is 60.
        postes.Add(new PosteCalcule(T.RMV_Total, null,
            postes.Sum(p => p.Initial),
            postes.Sum(p => p.Corrections),
            postes.Sum(p => p.DepenseTTC),
            postes.Sum(p => p.Calcule))
        { EstTotal = true, ResteTotal = postes.Sum(p => p.ResteADepenser), SansBudget = budget.Count == 0 });

        return postes;
    }

    /// <summary>Coût final du chantier = colonne Dépense TTC + colonne Reste à dépenser,
    /// sur les postes non total (ligne Total exclue).</summary>
    public static decimal CoutFinal(IEnumerable<PosteCalcule> postes)
        => postes.Where(p => !p.EstTotal)
            .Sum(p => p.DepenseTTC + p.ResteADepenser);

    /// <summary>Marge finale du projet = PrixVentePrevu − coût final. Null si aucun prix
    /// de vente n'est prévu.</summary>
    public static decimal? MargeFinale(Chantier ch, IEnumerable<PosteCalcule> postes)
        => ch.PrixVentePrevu is { } pv ? pv - CoutFinal(postes) : null;

    /// <param name="CategorieId">Null pour la ligne « Total », « Achat d'un bien » et les
    /// catégories inconnues.</param>
    /// <param name="Initial">Somme des postes prévus marqués Initial.</param>
    /// <param name="Corrections">Somme des postes prévus non marqués Initial.</param>
    /// <param name="Calcule">Montant compris dans Actuel au même titre que Initial et
    /// Corrections. Ligne « Total » = Σ des Calcule des postes.</param>
    public record PosteCalcule(string Categorie, int? CategorieId, decimal Initial,
        decimal Corrections, decimal DepenseTTC, decimal Calcule = 0m) : ILigneTotal
    {
        public bool EstTotal { get; init; }

        public decimal Actuel => Initial + Corrections + Calcule;

        /// <summary>Écart = Actuel − Dépense TTC. Négatif = dépassement.</summary>
        public decimal Ecart => Actuel - DepenseTTC;

        /// <summary>Reste à dépenser : l'écart plancher à 0 ; sur la ligne « Total »,
        /// <see cref="ResteTotal"/>.</summary>
        public decimal ResteADepenser
            => EstTotal ? ResteTotal : Math.Max(0m, Ecart);

        /// <summary>
        /// A project with no budget lines never reports an overrun, even when spending exceeds
        /// zero.
        /// </summary>
        public bool EnDepassement => !SansBudget && Ecart < 0m;

        /// <summary>Vrai si le chantier n'a aucune ligne de budget prévu.</summary>
        public bool SansBudget { get; init; }

        /// <summary>Σ du reste des postes si <see cref="EstTotal"/>. Sans objet sur les
        /// autres lignes.</summary>
        public decimal ResteTotal { get; init; }
    }
}
