using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using DalsaLix.ViewModels;

namespace DalsaLix.Views
{
    // La fenêtre des rapprochements relevé ↔ fiche. En haut, les fiches à
    // rapprocher (fournisseurs ou salariés) ; en bas, les relevés. Un
    // double-clic ouvre la fiche ou le mouvement de la ligne.
    public partial class RapprochementVue : FicheVue
    {
        public RapprochementVue()
        {
            InitializeComponent();
            DataContextChanged += (_, _) =>
            {
                if (DataContext is RapprochementViewModel vm)
                {
                    // Rafraichir is queued on the UI thread, so the lists can be rebuilt whichever
                    // thread raises the event.
                    vm.ListesAReconstruire += () => Dispatcher.UIThread.Post(Rafraichir);
                    // La colonne du tiers (grille du haut) et la dernière colonne
                    // des relevés prennent les en-têtes donnés par le modèle, et
                    // les suivent quand ils changent.
                    var colonneTiers = GrilleFiches.Columns.First(c => c.Header as string == DalsaLix.T.Commun_Fournisseur);
                    var colonnes = GrilleReleves.Columns;
                    // This relies on the guessed-supplier column being the last column of
                    // GrilleReleves. A column added after it would receive this header instead.
                    colonnes[colonnes.Count - 1].Header = vm.ColonneDevine;
                    colonneTiers.Header = vm.ColonneTiers;
                    vm.PropertyChanged += (_, e) =>
                    {
                        if (e.PropertyName == nameof(RapprochementViewModel.ColonneDevine))
                        {
                            var c = GrilleReleves.Columns;
                            c[c.Count - 1].Header = vm.ColonneDevine;
                        }
                        if (e.PropertyName == nameof(RapprochementViewModel.ColonneTiers))
                            colonneTiers.Header = vm.ColonneTiers;
                    };
                }
            };
        }

        // Un double-clic DANS la case cochée ne doit rien ouvrir : on coche, c'est
        // tout. Ailleurs dans la ligne, il ouvre la fiche ou le mouvement.
        private void OuvrirFiche(object? sender, TappedEventArgs e)
        {
            // Passing true includes the tapped visual itself, so a tap that lands directly on the
            // CheckBox also counts as a tick.
            bool survoleCoche = (e.Source as Visual)?.FindAncestorOfType<CheckBox>(true) != null;
            if (survoleCoche) return;
            OuvrirLigne(sender, e);
        }

        public override void OuvrirLigneChoisie(DataGrid grille, object? ligne)
        {
            switch (ligne)
            {
                case LigneFiche lf: DalsaLix.Services.Fenetres.Ouvrir(lf.Fiche); break;
                case LigneReleve lrv: DalsaLix.Services.Fenetres.Ouvrir(lrv.Mouvement); break;
                // Rows that are neither a LigneFiche nor a LigneReleve fall back to the base
                // behaviour.
                default: base.OuvrirLigneChoisie(grille, ligne); break;
            }
        }
    }
}
