/*
 * Keeps the full list of order details for the selected site and gives the view model either all
 * of them or only those whose chapter and subcategory pair is selected. A site change reloads the
 * list, using site number 0 when none is selected, then refilters it. A category change only
 * refilters the cached list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using DalsaLix.Models;
using DalsaLix.ViewModels;

namespace DalsaLix.Services.Depenses
{
    public partial class DepensesPanel : UserControl
    {
        /// <summary>
        /// Cache that is replaced on each site change and reused by category changes.
        /// </summary>
        private List<CommandeDetail> _tousLesDetails = new();
        public DepensesPanel()
        {
            DataContext = new DepensesPanelViewModel();
            InitializeComponent();
        }
        private void OnChantierChanged(object? sender, EventArgs e)
        {
            if (sender is DepensesPanelViewModel vm)
            {
                _tousLesDetails = LibelleIndexService.GetDetailsParCategorie(vm.ChantierSelectionne?.NumeroChantier ?? 0);
                RafraichirListeCommandes(vm);
            }
        }

        private void OnCategorieChanged(object? sender, EventArgs e)
        {
            if (sender is DepensesPanelViewModel vm)
                RafraichirListeCommandes(vm);
        }

        private void RafraichirListeCommandes(DepensesPanelViewModel vm)
        {
            if ((vm.CategoriesSelectionnees?.Count ?? 0) > 0)
            {
                // On construit un HashSet  des paires "Chapitre|Sous-categorie" sélectionnées
                // depuis CategoriesSelectionnees (le pad les a déjà déroulées en paires)
                var ensemble = vm.CategoriesSelectionnees!
                    .Select(c => $"{c.Chapitre}|{c.SousCategorie}")
                    .ToHashSet();

                // Example: pairs A/B and C/D give keys "A|B" and "C|D", so a detail with A/B is
                // kept and one with A/D is dropped.
                var filtrees = _tousLesDetails
                    .Where(d => ensemble.Contains($"{d.Chapitre}|{d.SousCategorie}"))
                    .ToList();

                vm.TousLesDetails = filtrees;
                // Without this return, the assignment below would replace the filtered list with
                // the full one.
                return;
            }

            // Rien de sélectionné → on affiche tout
            vm.TousLesDetails = _tousLesDetails;
        }
    }
}
