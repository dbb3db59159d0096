using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels
{
    // La liste des tiers d'un sens (`Sens`).
    public partial class ListesViewModel : ViewModelBase
    {
        public ListesViewModel(Sens sens)
        {
            Sens      = sens;
            Listes    =
            [
                new(ListeFournisseurs.Tous,       sens == Sens.Fournisseur ? T.Four_ListeTous : SensTexte.Pluriel(sens)),
                new(ListeFournisseurs.APayer,     T.Four_APayer),
                new(ListeFournisseurs.AJour,      T.Four_AJour),
                new(ListeFournisseurs.Potentiels, T.Four_ListePotentiels),
            ];
            tiers     = new();
            // Starts as an empty string so Trim and Split in Rafraichir always have text.
            // Correspond("dupont lyon", name, city) is true when "Dupont" and "Lyon" appear in any
            // fields, ignoring case and accents.
            recherche = "";
        }
        
        // Le sens de la liste — client ou fournisseur.
        public Sens Sens { get; }
        // L'identité de l'écran ouvert (le préfixe rend deux listes possibles côte à côte).
        public override string CleOnglet => "listes:" + Sens;
        /// <summary>
        /// Nothing to do when this screen is asked for again.
        /// </summary>
        public override void Reprendre(ViewModelBase demande)
        {}
        // Le libellé des tiers, « Client », « Code fournisseur », etc.
        public string LibelleTiers => SensTexte.Titre(Sens);
        // La liste filtrée des tiers est une liste de fournisseurs.
        public bool EstFournisseur => Sens == Sens.Fournisseur;
        // Les libellés des infobulles des boutons de la fiche.
        public string TipPrecedent => Langues.F(T.LVM_Precedent, LibelleTiers);
        public string TipSuivant   => Langues.F(T.LVM_Suivant,   LibelleTiers);
        // La liste des catégories des tiers à afficher.
        public IReadOnlyList<ChoixListeFournisseurs> Listes { get; }
        // La catégorie sélectionnée.
        [ObservableProperty, NotifyPropertyChangedFor(nameof(Titre))]
        ListeFournisseurs liste;
        
        /// <summary>
        /// Changing category rebuilds the list with counts, and may close a partner that is not in
        /// the new category.
        /// </summary>
        partial void OnListeChanged(ListeFournisseurs value) => Rafraichir();
        public override IEnumerable<string> Filtres => ["Liste"];
        // Les tiers affichés dans le tableau.
        [ObservableProperty, NotifyPropertyChangedFor(nameof(EstVide))]
        List<Tiers> tiers;
        public bool EstVide => Tiers.Count == 0;
        // Le tiers sélectionné.
        [ObservableProperty]
        object? selection;
        protected override object? ASupprimer => Selection;

        // Le tiers dont la fiche est ouverte dans le volet.
        [ObservableProperty, NotifyPropertyChangedFor(nameof(EstVoletOuvert), nameof(Titre))]
        Tiers? tiersFiltre;
        public bool EstVoletOuvert => TiersFiltre is not null;
        // La fiche du tiers affichée dans le volet.
        [ObservableProperty]
        TiersViewModel? fiche;
        protected override ViewModelBase? FicheIntegree => Fiche;
        public override bool AvecFicheIntegree => true;
        public override Func<object, bool>? Portee =>
            TiersFiltre is { } t ? DuTiers(t.Id) : null;

        [RelayCommand]
        async Task FermerVolet()
        {
            // Stops when the user keeps an unsaved record open.
            if (!await FicheQuittable()) return;
            SansQuestionDeLigne(() => TiersFiltre = null);
        }

        [RelayCommand]
        async Task FicheComplete()
        {
            // Nothing opens when no partner is shown or the current record cannot be left.
            if (TiersFiltre is not { } t || !await FicheQuittable()) return;
            Fenetres.Ouvrir(t);
        }

        async Task<bool> FicheQuittable()
        {
            if (Fiche is not { } fiche) return true;
            // The modified state is refreshed before it is read. An unmodified record closes
            // without asking.
            fiche.VerifierModifie();
            return !fiche.Modifie || await fiche.PeutFermer();
        }

        // Le titre de la fenêtre précise la catégorie de la liste.
        public override string Titre =>
            Listes.First(l => l.Valeur == Liste).Nom
            + (TiersFiltre is { } c ? $" — {c}" : "")
            + " · " + Donnees.Societe.Nom;

        [RelayCommand(CanExecute = nameof(PeutPrecedente))]
        void LignePrecedente() => AllerAuTiers(-1);

        [RelayCommand(CanExecute = nameof(PeutSuivante))]
        void LigneSuivante() => AllerAuTiers(1);

        bool PeutPrecedente() => APrecedente(Tiers, TiersFiltre);
        bool PeutSuivante()   => ASuivante(Tiers, TiersFiltre);

        void AllerAuTiers(int pas)
        {
            // A step of -1 or +1 moves to the neighbouring row in the displayed list, and the
            // selection follows so the grid matches.
            TiersFiltre = Voisine(Tiers, TiersFiltre, pas) as Tiers;
            Selection   = TiersFiltre;
        }

        void RevoirBoutons()
        {
            // Both buttons are re-evaluated after any change to the list, selection or open
            // partner, since their state depends on the position in Tiers.
            LignePrecedenteCommand.NotifyCanExecuteChanged();
            LigneSuivanteCommand.NotifyCanExecuteChanged();
        }

        // Le texte recherché dans la liste.
        [ObservableProperty]
        string recherche;
        // Une recherche ne recompte pas les listes.
        bool seulementLaRecherche;

        partial void OnRechercheChanged(string value)
        {
            // The flag keeps list counts unchanged during a search-only refresh; the finally block
            // resets it even if the refresh throws, so later category changes still recount.
            seulementLaRecherche = true;
            try
            {
                Rafraichir();
            }
            finally
            {
                seulementLaRecherche = false;
            }
        }
        
        partial void OnSelectionChanged(object? value)
        {
            // Only a Tiers selection opens a record. Any other value leaves the current record in
            // the panel.
            if (value is Tiers t) TiersFiltre = t;
            RevoirBoutons();
        }

        partial void OnTiersFiltreChanged(Tiers? oldValue, Tiers? newValue)
        {
            // If leaving the current record is refused, the callback puts back both the filter and
            // the selection and the embedded record is not rebuilt.
            if (!this.QuitterFicheIntegree(oldValue, newValue, t =>
                {
                    TiersFiltre = t;
                    Selection   = t;
                }))
                return;
            // The embedded record is built for the new partner and follows the list's search text
            // for its documents.
            Fiche = Integrer(Fiche, newValue, () => new TiersViewModel(newValue!));
            if (Fiche is not null)
                Fiche.RechercheDocuments = Recherche;
            Fiche?.Rafraichir();
            // Closing the panel also clears the grid selection so both stay in step.
            if (newValue is null)
                Selection = null;
            RevoirBoutons();
        }

        // Les tiers affichés dans le tableau dépendent de la catégorie sélectionnée.
        IEnumerable<Tiers> Source(ListeFournisseurs liste) => liste switch
        {
            ListeFournisseurs.APayer => Donnees.TiersDuSens(Sens).Where(t => t.StatutFournisseurCode == "attente"),
            ListeFournisseurs.AJour  => Donnees.TiersDuSens(Sens).Where(t => t.StatutFournisseurCode == "signee"),
            ListeFournisseurs.Potentiels => Donnees.TiersDuSens(Sens).Where(t => t.StatutFournisseurCode == "cloturee"),
            _ => Donnees.TiersDuSens(Sens)
        };
        // Le statut fournisseur de chaque : déterminé à l'affichage.
        void PoserStatuts()
        {
            // Statuses are only computed for suppliers. A supplier is "to pay" when it has a
            // supplier invoice with Reste above zero; a prospect wins over both other states.
            if (!EstFournisseur) return;
            var aPayer = Donnees.Documents
                .Where(d => d is { Type: TypeDocument.Facture, Sens: Sens.Fournisseur, Reste: > 0 })
                .Select(d => d.TiersId).ToHashSet();
            foreach (var c in Donnees.TiersDuSens(Sens))
                if (c.Potentiel)
                {
                    c.StatutFournisseur     = T.Tiers_Potentiel;
                    c.StatutFournisseurCode = "cloturee";
                }
                else if (aPayer.Contains(c.Id))
                {
                    c.StatutFournisseur     = T.Four_APayer;
                    c.StatutFournisseurCode = "attente";
                }
                else
                {
                    c.StatutFournisseur     = T.Four_AJour;
                    c.StatutFournisseurCode = "signee";
                }
        }
        public override void Rafraichir()
        {
            // Statuses must be set before any call to Source, because the categories filter on
            // StatutFournisseurCode values written here.
            PoserStatuts();
            // Le fournisseur affiché doit appartenir à la liste en cours, sinon la fiche
            // resterait ouverte alors que le tiers ne figure plus dans aucune liste.
            if (TiersFiltre is { } courant
                && (!Donnees.TousLesTiers.Contains(courant) || !Source(Liste).Contains(courant)))
                TiersFiltre = null;
            // Le compte de chaque liste
            if (!seulementLaRecherche)
                foreach (var l in Listes)
                    l.Nombre = Source(l.Valeur).Count();
            // Les tiers ayant un document qui correspond à la recherche
            HashSet<int>? parDocuments = null;
            // A blank search leaves parDocuments null, so the document, order and payment scans
            // are skipped.
            if (Recherche.Trim() != "")
            {
                var documents = Donnees.Documents
                    .Where(d => d.Sens == Sens && TiersViewModel.Correspond(Recherche, d))
                    .Select(d => d.TiersId);
                // Un bon de commande est une commande : il n'apparaît aux tiers que côté fournisseur.
                var commandes = EstFournisseur
                    ? Donnees.Commandes.Where(c => TiersViewModel.Correspond(Recherche, c)).Select(c => c.TiersId)
                    : [];
                parDocuments = documents
                    .Concat(commandes)
                    .Concat(Donnees.Reglements.Where(r => r.Sens == Sens && TiersViewModel.Correspond(Recherche, r)).Select(r => r.TiersId))
                    .ToHashSet();
            }
            // With an empty or blank search, Correspond gets no words and All over nothing is
            // true, so the whole category shows. Otherwise a partner shows if it has a matching
            // document, order or payment, or if its own fields match.
            Tiers = Source(Liste)
                .Where(c => parDocuments is not null && parDocuments.Contains(c.Id)
                    || Correspond(Recherche, c.ToString(), c.Email, c.Telephone, c.Ville, c.CodePostal, c.NumeroFiscal))
                .ToList();
            // Le fournisseur filtré doit figurer parmi les fournisseurs affichés : dans le
            // cas contraire le tableau restaurerait le fournisseur courant à la prochaine
            // synchronisation, et la fiche serait coupée du reste de l'écran.
            Dispatcher.UIThread.Post(() =>
            {
                // This is posted to the UI thread so it runs after the grid has rebound to the new
                // list. It reselects the open partner only if it is still shown and not already
                // selected.
                if (TiersFiltre is { } f && Tiers.Contains(f) && Selection != f)
                    Selection = f;
            });

            // La recherche des documents du fournisseur affiché suit celle de la liste.
            if (Fiche is not null)
                Fiche.RechercheDocuments = Recherche;
            Fiche?.Rafraichir();
            // Raised explicitly so bindings on Fiche update even when the same instance was only
            // refreshed.
            OnPropertyChanged(nameof(Fiche));
            RevoirBoutons();
            base.Rafraichir();
        }
        // Le nom des pièces réelles d'un document (pour la recherche et le tri « PDF »).
        public static string NomsPdf(Document d) => string.Join(" ", d.PiecesJointes.Select(p => p.Designation));
        // Chaque mot de la recherche doit figurer dans l'un des champs, sans tenir
        //  compte de la casse ni des accents.
        public static bool Correspond(string recherche, params string?[] champs) =>
            recherche.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .All(mot => champs.Any(c => c is not null
                    && CultureInfo.InvariantCulture.CompareInfo.IndexOf(c, mot,
                        CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0));

        [RelayCommand]
        void Nouveau() => Fenetres.Ouvrir(Donnees.NouveauTiers(EstFournisseur));

        protected override string HtmlImpression() =>
            $"<h1>{Impression.E(Titre)}</h1><p class=discret>{Impression.Date(DateTime.Today)}</p>"
            + Impression.Tableau([LibelleTiers, T.Commun_Telephone, T.Commun_Email, T.Commun_Ville],
                                 Tiers.Select(c => new[] { Impression.E(c.ToString()), Impression.E(c.Telephone), Impression.E(c.Email), Impression.E(c.Ville) }));
    }
}
