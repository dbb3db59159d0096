using Avalonia;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using DalsaLix.ViewModels;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;
using DalsaLix.Models;
using DalsaLix.Services;
using System.Linq;

namespace DalsaLix.Views
{
    public partial class DocumentVue : FicheVue
    {
        /// <summary>
        /// Key under which the adjustable row heights are stored and read back between visits.
        /// </summary>
        private const string CleHauteurs = "DocumentWindow.lignes";

        /// Rangées réglables de la grille des lignes, dont on retient les hauteurs.
        private static readonly int[] RangeesReglables = { 1, 3, 5 };
        /// <summary>
        /// The handlers set up here run on every data context change and every detach, so they must
        /// not depend on earlier state.
        /// </summary>
        public DocumentVue()
        {
            InitializeComponent();
            SuivreMasquage();
            // Silencieux hors client : le handler teste le mode.
            GrilleOuvrages.AddHandler(DragDrop.DropEvent, async (_, e) =>
            {
                // Only files with a local path that PhotoLigne.EstPhoto accepts are kept; with no
                // photo the drop is left unhandled and other handlers still see it.
                var chemins = (e.DataTransfer.TryGetFiles() ?? [])
                    .Select(f => f.TryGetLocalPath()).OfType<string>()
                    .Where(PhotoLigne.EstPhoto).ToList();
                if (chemins.Count == 0 || DataContext is not DocumentViewModel vm
                    || !vm.EstClient)
                    return;
                e.Handled = true;
                // La ligne visée devient la sélection courante — l'ajout des
                // photos cible LigneSelectionnee, donc une ligne que l'on n'avait
                // jamais sélectionnée prendrait la photo à sa place.
                if (e.Source is Visual v && v.FindAncestorOfType<DataGridRow>(true)?.DataContext is Ligne l)
                    vm.LigneSelectionnee = l;
                if (vm.AjouterPhotosCommand.CanExecute(chemins))
                    await vm.AjouterPhotosCommand.ExecuteAsync(chemins);
            });
            // Les colonnes du détail ont leur propre source : ouvrage — client
            // seulement ; catégorie de commande — hors devis client seulement.
            DataContextChanged += (_, _) =>
            {
                // La volée : les colonnes du détail sont propres au document
                // affiché — on les règle à chaque affectation du contexte, d'où
                // qu'elle vienne.
                if (DataContext is not DocumentViewModel vm)
                    return;
                foreach (var c in GrilleOuvrages.Columns.Where(c => c.Tag as string == "ouvrage"))
                    c.IsVisible = vm.EstClient;
                foreach (var c in GrilleOuvrages.Columns.Where(c => c.Tag as string == "categorie"))
                    c.IsVisible = !vm.EstDevisClient;
                // Les hauteurs enregistrées ne valent qu'en client : hors
                // client, les rangées réglables après la première se
                // retrouvent à zéro.
                if (vm.EstClient)
                {
                    // En client, on reprend les hauteurs retenues, en
                    // proportions, si elles sont complètes.
                    if (PositionsFenetres.Hauteurs(CleHauteurs) is { Count: 3 } hauteurs
                        && hauteurs.All(x => x > 0))
                        foreach (var (r, h) in RangeesReglables.Zip(hauteurs))
                            GrilleLignes.RowDefinitions[r].Height = new GridLength(h, GridUnitType.Star);
                }
                else
                {
                    // Row 1 keeps its height; rows 3 and 5 collapse, and MinHeight is cleared
                    // first so that zero can take effect.
                    foreach (var r in RangeesReglables.Skip(1))
                    {
                        GrilleLignes.RowDefinitions[r].MinHeight = 0;
                        GrilleLignes.RowDefinitions[r].Height = new GridLength(0);
                    }
                }
                // Sans le module Salariés, sa rangée se resserre.
                if (vm.EstClient && !Modules.SalariesVisibles)
                {
                    // Hides row 3 even when heights were just restored from the saved proportions,
                    // so the Salariés row stays collapsed whatever was remembered.
                    GrilleLignes.RowDefinitions[3].MinHeight = 0;
                    GrilleLignes.RowDefinitions[3].Height = new GridLength(0);
                }
            };
            // Retient les hauteurs en quittant une fiche en client
            DetachedFromVisualTree += (_, _) =>
            {
                // La page quittée n'est jamais remontée (un retour en crée une neuve) : sa grille lâche
                // LigneSelectionnee, sinon elle y renverrait sa propre sélection, vide, à chaque choix.
                BindingOperations.GetBindingExpressionBase(GrilleOuvrages, DataGrid.SelectedItemProperty)?.Dispose();
                // Saving only with Salariés visible keeps a zero height for row 3 from being
                // stored, which would fail the all-positive check and block every later restore.
                if (DataContext is DocumentViewModel { EstClient: true }
                    && GrilleLignes.IsEffectivelyVisible
                    && Modules.SalariesVisibles)
                {
                    PositionsFenetres.RetenirHauteurs(CleHauteurs,
                        RangeesReglables.Select(r => GrilleLignes.RowDefinitions[r].ActualHeight)
                            .ToList());
                }
            };
        }

        /// Position de la zone de saisie survolée, relevée avant de basculer le
        /// focus sur les boutons de mise en forme — sans cela, Gras/Italique/
        /// Souligné perdent le texte sélectionné avant même le clic.
        private (TextBox, int start, int end)? saisieSurvolee;

        private void SurvolMiseEnForme(object? sender, Avalonia.Input.PointerEventArgs e)
        {
            // Records the selection only for a text box marked by EnForme.GetSaisie; otherwise
            // clears it so a click cannot format an unrelated field.
            saisieSurvolee = TopLevel.GetTopLevel(this)?.FocusManager?.GetFocusedElement() is TextBox t
                && EnForme.GetSaisie(t)
                    ? (t, t.SelectionStart, t.SelectionEnd)
                    : null;
        }

        /// Gras / Italique / Souligné — Tag = balise. La zone relevée au survol
        /// reprend le focus et sa sélection, puis reçoit la balise (ou s'en
        /// défait).
        private void MettreEnForme(object? sender, RoutedEventArgs e)
        {
            // Does nothing when no text box was recorded on hover or when the recorded box has
            // left the visual tree, since there is no selection to restore.
            if (sender is not Button { Tag: string balise }
                || saisieSurvolee is not ({ } t, var debut, var fin)
                || TopLevel.GetTopLevel(t) is null)
                return;
            // Focus comes first because it can reset the selection; the saved start and end are
            // written back only after it.
            t.Focus();
            t.SelectionStart = debut;
            t.SelectionEnd = fin;
            EnForme.Basculer(t, balise);
            // La balise inscrite fait bouger les positions : on les retient
            // pour que le prochain clic agisse sur la nouvelle sélection.
            saisieSurvolee = (t, t.SelectionStart, t.SelectionEnd);
        }
    }
}
