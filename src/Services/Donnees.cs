using System.Collections.ObjectModel;
using DalsaLix.Models;
using Avalonia.Threading;
using Npgsql;

namespace DalsaLix.Services;

public static partial class Donnees
    {
        private static IndexReglements? indexReglements;
        private static bool signauxSuspendus;
        private static TimeSpan delaiRafale = TimeSpan.FromMilliseconds(250);
        private static DispatcherTimer? rafale;
        private static bool signalEnAttente;
        /// <summary>
        /// Upper limit for a logo: 2 × 1024 × 1024 = 2,097,152 bytes.
        /// </summary>
        public const int TailleMaxLogo = 2 * 1024 * 1024;
        private static readonly Dictionary<string, object> piecesEnAttente = new();
        private static readonly string DossierPdf = Path.Combine(Path.GetTempPath(), "DalsaLix");
        private const string MarqueOrdenante = "virement fait par une autre société :";
        public static readonly string[] EtatsCommande = { "Sans facture", "Facture partielle", "Validée", "Erreur" };
        public static readonly string[] EtatsRapprochement = { "Sans règlement", "À rapprocher", "Rapprochée en partie", "Rapprochée" };

        /// <summary>
        /// Les règlements indexés par fiche liée, pour que les calculs
        /// se fassent en un passage et pas en multipliant un parcours par fiche
        /// (Lexique)
        /// </summary>
        public static IndexReglements ReglementsPar => indexReglements
            ??= Indexer(Reglements.ToList());

        /// <param name="r">copie des règlements</param>
        private static IndexReglements Indexer(List<Reglement> r) => new(
            IndexerPar(r, x => x.FactureId),
            IndexerPar(r, x => x.CommandeId),
            IndexerPar(r, x => x.BulletinId),
            IndexerPar(r, x => x.CompteCourantId),
            IndexerPar(r, x => x.ImpotId),
            IndexerPar(r, x => x.MouvementId));

        /// <summary>
        /// L'index se refait à la prochaine lecture
        /// </summary>
        public static void ReglementsDeplaces() => indexReglements = null;

        public static ObservableCollection<Tiers> TousLesTiers { get; } = new();
        private static Dictionary<int, Tiers>? tiersParId;
        public static ObservableCollection<Document> Documents { get; } = new();
        public static ObservableCollection<Reglement> Reglements { get; } = new();
        public static ObservableCollection<Commande> Commandes { get; } = new();
        public static ObservableCollection<MouvementBancaire> Mouvements { get; } = new();
        public static ObservableCollection<Salarie> Salaries { get; } = new();
        public static ObservableCollection<BulletinSalaire> Bulletins { get; } = new();
        public static List<SoldeBancaire> Soldes { get; private set; } = new();

        static Donnees()
        {
            // Any change to the payments clears the index, so the next read of ReglementsPar
            // rebuilds it from the current list.
            Reglements.CollectionChanged += (_, _) => indexReglements = null;
            // The supplier-by-id cache is cleared in the same way whenever the supplier list
            // changes.
            TousLesTiers.CollectionChanged += (_, _) => tiersParId = null;
        }

        /// <summary>
        /// Note le solde d'un relevé s'il n'est pas déjà connu, pour que le fil de
        /// trésorerie parte d'un solde réel (Norma)
        /// </summary>
        public static void NoterSolde(Norma43.Releve r)
        {
            // A statement with no end date is recorded as of today.
            var nouveau = new SoldeBancaire(r.Compte, r.Fin ?? DateTime.Today, r.SoldeFinal);
            // Contains compares by value; a statement seen again with the same account, date and
            // balance is not stored twice.
            if (Soldes.Contains(nouveau)) return;
            Stockage.NoterSolde(SocieteId, nouveau);
            Soldes.Add(nouveau);
        }

        /// <summary>
        /// Note le solde déclaré par l'utilisateur (Tresorerie.Saisie). Remplace le
        /// précédent : le dernier solde saisi fait foi
        /// </summary>
        public static void NoterSoldeSaisi(decimal montant, DateTime date)
        {
            var nouveau = new SoldeBancaire("Solde saisi", date.Date, montant);
            Stockage.NoterSolde(SocieteId, nouveau);
            // Only one entered balance is kept: any earlier one under the same account label is
            // removed before the new one is added.
            Soldes.RemoveAll(x => x.Compte == nouveau.Compte);
            Soldes.Add(nouveau);
        }
        public static ObservableCollection<Categorie> Categories { get; } = new();
        public static ObservableCollection<Chantier> Chantiers { get; } = new();
        public static ObservableCollection<Affaire> Affaires { get; } = new();
        public static ObservableCollection<NoteSuivi> Notes { get; } = new();
        public static ObservableCollection<Responsable> Responsables { get; } = new();
        public static ObservableCollection<OrigineContact> Origines { get; } = new();
        public static ObservableCollection<Scenario> Scenarios { get; } = new();
        public static ObservableCollection<Unite> Unites { get; } = new();
        public static ObservableCollection<CorpsMetier> CorpsMetiers { get; } = new();
        public static ObservableCollection<DemandePrix> DemandesPrix { get; } = new();
        public static ObservableCollection<LigneCompteCourant> ComptesCourants { get; } = new();
        public static ObservableCollection<Impot> Impots { get; } = new();
        public static ObservableCollection<HeuresChantier> Heures { get; } = new();
        public static ObservableCollection<Absence> Absences { get; } = new();
        public static ObservableCollection<Planning> Plannings { get; } = new();
        public static ObservableCollection<PosteBudget> Budgets { get; } = new();
        public static Societe Societe { get; private set; } = new();

        public static int SocieteId => Societe.Id;

        public static void Charger(int societeId) =>
            Charger(Stockage.Charger(societeId));

        public static void Charger(DonneesSociete d)
        {
            Societe = d.Societe;
            Remplacer(TousLesTiers, d.Tiers);
            Remplacer(Documents, d.Documents);
            Remplacer(Reglements, d.Reglements);
            Remplacer(Commandes, d.Commandes);
            Remplacer(Mouvements, d.Mouvements);
            Remplacer(Salaries, d.Salaries);
            Remplacer(Bulletins, d.Bulletins);
            Remplacer(Categories, d.Categories);
            Remplacer(Chantiers, d.Chantiers);
            Remplacer(Affaires, d.Affaires);
            Remplacer(Notes, d.Notes);
            Remplacer(Responsables, d.Responsables);
            Remplacer(Origines, d.Origines);
            // A missing collection in the loaded data, as with these optional collections, becomes
            // an empty list rather than failing.
            Remplacer(Scenarios, d.Scenarios ?? new());
            Remplacer(Unites, d.Unites ?? new());
            Remplacer(CorpsMetiers, d.CorpsMetiers ?? new());
            Remplacer(DemandesPrix, d.DemandesPrix ?? new());
            Remplacer(ComptesCourants, d.ComptesCourants ?? new());
            Remplacer(Impots, d.Impots ?? new());
            Remplacer(Heures, d.Heures);
            Remplacer(Absences, d.Absences ?? new());
            Remplacer(Plannings, d.Plannings ?? new());
            Remplacer(Budgets, d.Budgets ?? new());
            Soldes = d.Soldes ?? new();
            // Signaling comes once at the end, after all collections are replaced.
            Signaler();
        }

        private static void Remplacer<T>(ObservableCollection<T> liste, IEnumerable<T> elements)
        {
            // The collections are cleared and refilled in place rather than replaced, so bindings
            // that hold these instances keep working.
            liste.Clear();
            foreach (var e in elements) liste.Add(e);
        }

        /// <summary>
        /// La fiche source d'un détail, d'après le nom de sa table
        /// </summary>
        private static object? Parent(string table, int id) => table switch
        {
            "tiers" => Tiers(id),
            "document" => Document(id),
            "commande" => Commande(id),
            "reglement" => Reglement(id),
            "salarie" => Salarie(id),
            "bulletin" => Bulletin(id),
            "mouvement_bancaire" => Mouvements.FirstOrDefault(m => m.Id == id),
            "categorie" => Categorie(id),
            "chantier" => Chantier(id),
            "affaire" => Affaire(id),
            "note_suivi" => Notes.FirstOrDefault(n => n.Id == id),
            "responsable" => Responsable(id),
            "origine_contact" => Origine(id),
            "scenario" => Scenario(id),
            "unite" => Unite(id),
            "corps_metier" => CorpsMetier(id),
            "demande_prix" => DemandesPrix.FirstOrDefault(x => x.Id == id),
            "compte_courant" => ComptesCourants.FirstOrDefault(x => x.Id == id),
            "impot" => Impots.FirstOrDefault(x => x.Id == id),
            "heures_chantier" => Heure(id),
            "absence" => Absence(id),
            "planning" => Barre(id),
            "budget_chantier" => Budgets.FirstOrDefault(x => x.Id == id),
            _ => null,
        };

        /// <summary>
        /// Enregistre un lot de fiches en une seule opération.
        /// true si la base l'a accepté
        /// </summary>
        public static bool Enregistrer(params object[] fiches)
        {
            // The wrappers run innermost first: supplier follow-up, replaced versions, quote
            // planning, social invoices, bulletin transfers, deposits, then confirmed suppliers
            // last, so each step sees the records added by the ones before it.
            var lot = AvecFournisseursConfirmes(AvecAcomptes(AvecVirementsDesBulletins(AvecFacturesSociales(AvecPlanningDesDevis(AvecVersionsRemplacees(AvecFournisseurSuivi(fiches)))))), out var confirmes);
            if (Essayer(lot) is not { } erreur) return true;
            // On failure the suppliers unmarked before saving get their flag back here, since the
            // rollback in Remettre only covers the added records.
            foreach (var t in confirmes) t.Potentiel = true;
            // Only the records added by the wrappers are rolled back; the caller's own records
            // stay as edited so the user can correct and retry.
            Remettre(lot.Except(fiches));
            Prevenir(erreur);
            return false;
        }

        /// <summary>
        /// Une facture ou une commande sur un autre fournisseur que celui de sa fiche
        /// suit son fournisseur : que le compte ne reste pas coincé sur l'ancien
        /// (Comptabilité)
        /// </summary>
        private static object[] AvecFournisseurSuivi(object[] fiches)
        {
            var suivants = new List<object>();
            foreach (var f in fiches)
            {
                var (tiersId, règlements) = f switch
                {
                    Document { Sens: Sens.Fournisseur } d when d.Type == TypeDocument.Facture =>
                        (d.TiersId, ReglementsPar.Facture[d.Id]),
                    Commande c => (c.TiersId, ReglementsPar.Commande[c.Id].Where(r => r.FactureId == null)),
                    _ => (0, Array.Empty<Reglement>()),
                };
                // Zero means the record is neither a purchase invoice nor an order, so there is
                // nothing to realign.
                if (tiersId == 0) continue;
                // Payments open in an editing window are left alone, so a save never overwrites
                // what the user is still typing.
                foreach (var r in règlements.Where(r => r.TiersId != tiersId).Where(r => !Fenetres.EnModification(r)))
                {
                    r.TiersId = tiersId;
                    suivants.Add(r);
                }
                // Un document ne renvoie pas vers des commandes d'un autre fournisseur
                if (f is Document d2)
                    d2.CommandeIds.RemoveAll(id => Commande(id) is { } c && c.TiersId != tiersId);
                else if (f is Commande cmd)
                    foreach (var d in Documents.Where(d => d.CommandeIds.Contains(cmd.Id)
                                                        && d.TiersId != tiersId
                                                        && !Fenetres.EnModification(d)))
                    {
                        d.CommandeIds.Remove(cmd.Id);
                        suivants.Add(d);
                    }
            }
            var lot = new List<object>();
            lot.AddRange(fiches);
            // Records the caller already passed are not added a second time.
            lot.AddRange(suivants.Except(fiches));
            return lot.ToArray();
        }

        /// <summary>
        /// Un fournisseur confirmé l'est pour tous ses documents, que
        /// l'utilisateur ait enregistré la facture ou arrivée depuis la commande.
        /// On retire le marquage avant de calculer : si l'enregistrement échoue,
        /// le retour arrière ne repasse pas par ici (Créanciers)
        /// </summary>
        private static object[] AvecFournisseursConfirmes(object[] fiches, out List<Tiers> confirmes)
        {
            // Potentiel is cleared before the save is attempted, so the confirmed suppliers go
            // into the same batch with their new state.
            confirmes = fiches.Select(f => f switch
                {
                    Commande c => Tiers(c.TiersId),
                    Document { Sens: Sens.Fournisseur } d => Tiers(d.TiersId),
                    _ => null,
                })
                .OfType<Tiers>().Where(t => t.Potentiel).Distinct().ToList();
            foreach (var t in confirmes) t.Potentiel = false;
            var lot = new List<object>();
            lot.AddRange(fiches);
            // A supplier the caller already passed is not added twice; the caller's records always
            // stay first in the batch.
            lot.AddRange(confirmes.Except(fiches));
            return lot.ToArray();
        }

        /// <summary>
        /// La facture sociale d'un mois se lance dès son premier bulletin :
        /// la déclaration unique, pas une fiche par salarié
        /// (Comptabilité/Charges sociales)
        /// </summary>
        private static object[] AvecFacturesSociales(object[] fiches)
        {
            // Every bulletin of the batch counts, new or saved and edited.
            var bulletins = fiches.OfType<BulletinSalaire>().ToList();
            if (bulletins.Count == 0) return fiches;
            // Un bulletin qui déménage arrive seul : il faut recalculer les deux mois
            try
            {
                // A saved bulletin also brings the month it is stored under, which it may leave.
                var mois = bulletins.Where(b => Stockage.Version(b) > 0)
                    .Select(b => (Stockage.Relire("bulletin", b.Id) as BulletinSalaire)?.Periode).OfType<DateTime>();
                var touchés = bulletins.Select(b => b.Periode).OfType<DateTime>().Concat(mois);
                // The saved list minus the bulletins in this batch, plus their new values, gives
                // the payroll as it will be after the save, and that is what the amounts are
                // computed from.
                var nouveaux = Donnees.Bulletins.Except(bulletins).Concat(bulletins).ToList();
                var lot = new List<object>();
                lot.AddRange(fiches);
                lot.AddRange(ImpotsSociauxAJour(touchés, nouveaux).Except(fiches));
                return lot.ToArray();
            }
            catch (Exception e) when (e is NpgsqlException or TimeoutException)
            {
                // Network and timeout errors while reading the tax records leave the batch as it
                // was; any other exception propagates.
                return fiches; // pas de base : l'enregistrement des bulletins suffit
            }
        }

        /// <summary>
        /// Recalcule les cotisations et l'impôt des mois concernés
        /// </summary>
        private static List<object> ImpotsSociauxAJour(IEnumerable<DateTime> mois,
            List<BulletinSalaire> bulletins, bool rattrapage = false)
        {
            var touchés = new List<object>();
            // Each month touched yields one monthly social filing and one quarterly income-tax
            // filing; Distinct keeps three bulletins from the same quarter to a single quarterly
            // entry.
            foreach (var (x, ss) in mois.SelectMany(x => new[] { (FacturesSociales.Mois(x), true), (FacturesSociales.Trimestre(x), false) }).Distinct().ToList())
            {
                var (organisme, modele, periode) = ss
                    ? ("TGSS", "SS", FacturesSociales.PeriodeImpotSs(x))
                    : ("AEAT", "111", FacturesSociales.PeriodeImpotIrpf(x));
                var echeance = ss ? FacturesSociales.EcheanceSs(x) : FacturesSociales.EcheanceIrpf(x);
                // A filing is found by organisation, model and period, so recalculating updates
                // the existing record rather than creating a duplicate.
                var impot = Impots.FirstOrDefault(i => i.Organisme == organisme && i.Modele == modele && i.Periode == periode);
                // Une échéance déjà passée ne crée pas une fiche à payer a posteriori
                if (impot == null && !rattrapage && echeance < DateTime.Today) continue;
                // Only a filing returned by Ajuster goes into the batch; the factory runs only
                // when a new record is needed.
                if (FacturesSociales.Ajuster(impot, ss ? FacturesSociales.MontantSs(bulletins, x)
                                                       : FacturesSociales.MontantIrpf(bulletins, x),
                    () =>
                    {
                        var e = NouvelImpot();
                        e.Organisme = organisme;
                        e.Modele = modele;
                        e.Periode = periode;
                        e.Date = echeance;
                        e.Libelle = Langues.F(ss ? T.Tre_ObjetSs : T.Tre_ObjetIrpf, periode);
                        return e;
                    }) is { } cotisation)
                    touchés.Add(cotisation);
            }
            return touchés;
        }
    }
