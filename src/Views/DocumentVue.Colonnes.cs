using Avalonia.Controls;
using Avalonia.Input; // Pour l'événement DoubleTapped
using Avalonia.Interactivity;
using System.Collections.Generic;                 // ← ajout nécessaire pour IList
using System.Globalization;                       // ← ajout nécessaire pour NumberStyles
using System.Linq;                                // ← ajout nécessaire pour Where / Any / Cast
using DalsaLix.Services;
using DalsaLix.Models;
using DalsaLix.ViewModels;
using Avalonia.Threading;
using Avalonia.Platform.Storage; // obligatoire pour les types IStorage*

namespace DalsaLix.Views
{
    public partial class DocumentVue : FicheVue
    {
        /// <summary>
        /// Column hiding is wired per document scenario; the view model raises MasquerLesColonnes
        /// with the extraction scenario and the view decides which tagged grid columns to hide.
        /// Called once by the constructor (DocumentVue.axaml.cs).
        /// </summary>
        private void SuivreMasquage()
        {
            // Subscribes on every DataContext change, so a view model set again gets another
            // handler; the lambda holds no reference to unsubscribe later.
            this.DataContextChanged += (_, _) =>
            {
                if (DataContext is DocumentViewModel dm)
                {
                    dm.MasquerLesColonnes += scn =>
                    {
                        // Colonnes à masquer pour les documents en cours issus de l'atelier
                        if (scn == ScenarioExtraction.CommandeAtelier)
                        {
                            // Marking comes before hiding because MasquerColonnesTaggees acts only
                            // on the columns marked so far; matching is exact on the string Tag.
                            MarquerColonnesAMasquer(c => c.Tag is string a && a == "ouvrage");
                            MasquerColonnesTaggees();
                        }
                        // Colonnes à masquer pour les documents tcd
                        if (scn == ScenarioExtraction.Tcd)
                        {
                            MarquerColonnesAMasquer(c => c.Tag is string a && a == "categorie");
                            MasquerColonnesTaggees();
                        }
                        
                    };
                }
            };
        }

        /// Les colonnes du détail marquées, que MasquerColonnesTaggees cache ensuite.
        private readonly List<DataGridColumn> colonnesAMasquer = [];

        private void MarquerColonnesAMasquer(System.Func<DataGridColumn, bool> critere)
            => colonnesAMasquer.AddRange(GrilleOuvrages.Columns.Where(critere));

        private void MasquerColonnesTaggees()
        {
            foreach (var c in colonnesAMasquer) c.IsVisible = false;
            colonnesAMasquer.Clear();
        }
    }
}
