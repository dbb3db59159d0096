using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;

namespace DalsaLix.Views
{
    /// <summary>
    /// Recherche dans les fiches.
    /// </summary>
    public partial class RechercheVue : FicheVue
    {
        public RechercheVue()
        {
            InitializeComponent();

            // La zone de saisie prend le focus dès l'ouverture de l'outil.
            AttachedToVisualTree += (_, _) => Focaliser();

            // Clavier : passage de la saisie à la liste, ouverture d'une fiche.
            AddHandler(KeyDownEvent, Touche, RoutingStrategies.Tunnel);
        }

        public void Focaliser()
        {
            // Posting runs the focus after attachment has finished; a direct call could be lost
            // while the control is not yet ready for focus.
            Dispatcher.UIThread.Post(() =>
            {
                Champ.Focus();
                Champ.SelectAll();
            });
        }

        /// <summary>
        /// La recherche a ses règles propres :
        ///  - la flèche basse fait passer le curseur de la zone de saisie
        ///    à la liste (la première ligne est choisie si aucune ne l'est) ;
        ///  - Entrée, depuis la liste, ouvre la fiche sélectionnée
        ///    (ou la première s'il n'y en a pas).
        /// Le reste est géré par la DataGrid.
        /// </summary>
        private void Touche(object? sender, KeyEventArgs e)
        {
            // A modifier held with the key leaves the event to the grid and the box.
            if (DataContext is not DalsaLix.ViewModels.RechercheViewModel vm
                || !vm.AvecResultats || e.KeyModifiers != KeyModifiers.None)
                return;

            // The source test limits Enter to the grid itself, its rows and cells, so Enter inside
            // an expanded detail or the toggle button does not open a record.
            if (e.Key == Key.Enter && !Champ.IsFocused
                && (e.Source is DataGridCell or DataGridRow
                    || (e.Source is DataGrid g && g.Name == nameof(Grille))))
            {
                // Trouves[0] is reached only because the guard above returned when AvecResultats
                // is false, so the list is assumed non-empty here. The key press is marked handled
                // so the grid does not also act on it.
                vm.Ouvrir(Grille.SelectedItem as DalsaLix.Services.ResultatRecherche ?? vm.Trouves[0]);
                e.Handled = true;
            }
            else if (e.Key == Key.Down && Champ.IsFocused)
            {
                // Le curseur quitte la zone de saisie pour la liste des
                // résultats.
                if (Grille.SelectedItem == null)
                    Grille.SelectedItem = vm.Trouves[0];
                // Without a selection set first, the grid would take focus with no current row and
                // Enter would fall back to the first result.
                Grille.Focus();
                e.Handled = true;
            }
        }

        public override void OuvrirLigneChoisie(DataGrid grille, object? ligne)
        {
            if (ligne is DalsaLix.Services.ResultatRecherche r && DataContext is DalsaLix.ViewModels.RechercheViewModel vm)
                vm.Ouvrir(r);
            else
                base.OuvrirLigneChoisie(grille, ligne);
        }
    }
}
