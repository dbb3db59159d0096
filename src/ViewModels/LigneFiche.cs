/*
 * Wraps one record to reconcile as a checkable row and exposes its underlying record (document,
 * order, payslip, current-account line or tax) through uniform display properties, each chosen by
 * pattern matching on the record's type. Checking or unchecking the row is forwarded to a callback
 * supplied by the owner. Attached payments are found by filtering Donnees.Reglements with Paie,
 * and the remaining amount comes from AFaire. Two rows are equal when they wrap the same record
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalsaLix.Models;
using DalsaLix.Services;
using static DalsaLix.Services.RapprochementManuel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.ViewModels
{
    public partial class LigneFiche : ObservableObject
    {
        private readonly Action<LigneFiche, bool> cocher;

        [ObservableProperty]
        private bool coche;

        public LigneFiche(FicheARapprocher a, bool coche, Action<LigneFiche, bool> cocher)
        {
            this.cocher = cocher;
            A = a;
            // Sets the backing field rather than the generated property, so the owner's callback
            // is not fired while the row is being built.
            this.coche = coche;
        }

        /// <summary>
        /// Called by the generated Coche setter only when the value actually changes, so the owner
        /// learns of each user toggle exactly once.
        /// </summary>
        partial void OnCocheChanged(bool value) => cocher(this, value);

        public FicheARapprocher A { get; }
        public object Fiche => A.Fiche;

        /// <summary>
        /// Compares the two records with == on object, which is reference equality; the hash below
        /// stays consistent because the same instance always yields the same hash.
        /// </summary>
        public override bool Equals(object? obj) => obj is LigneFiche l && l.Fiche == Fiche;
        public override int GetHashCode() => Fiche.GetHashCode();

        /// <summary>Uniquement les documents (factures et avoirs) sont lus.</summary>
        public string ErreursLecture => Fiche is Document d ? d.ErreursLecture : "";

        public string Type => Fiche switch
        {
            Commande => T.RMV_Commande,
            BulletinSalaire => T.RMV_Salaire,
            LigneCompteCourant => T.RMV_CompteCourant,
            Impot => T.RMV_Impot,
            Document d when d.EstAvoir => T.RMV_Avoir,
            _ => T.RMV_Facture,
        };

        public string Tiers => Fiche switch
        {
            Document d => d.NomTiers,
            Commande c => c.NomTiers,
            BulletinSalaire b => b.NomSalarie,
            LigneCompteCourant l => l.Contrepartie,
            Impot i => i.Organisme,
            _ => "",
        };

        public string Numero => Fiche switch
        {
            Document d => d.Numero,
            Commande c => c.Numero,
            BulletinSalaire b => b.LibellePeriode,
            LigneCompteCourant l => l.Libelle,
            Impot i => i.Nom != "" ? i.Nom : i.Libelle,
            _ => "",
        };

        public string NumeroGestor => Fiche switch
        {
            Document d => d.NumerosGestorTexte,
            LigneCompteCourant l => l.NumeroGestor ?? "",
            Impot i => i.NumeroGestor ?? "",
            _ => "",
        };

        public DateTime? Date => A.Date;

        /// <summary>
        /// Earliest date among the payments still pending for this record.
        /// </summary>
        public DateTime? DateReglement => A.EnAttente.Min(r => r.Date);

        /// <summary>
        /// Current-account and tax amounts are shown unsigned, so a Montant of -120 displays as
        /// 120.
        /// </summary>
        public decimal Total => Fiche switch
        {
            Document d => d.TotalTTC,
            Commande c => c.TotalTTC,
            BulletinSalaire b => b.NetAPayer,
            LigneCompteCourant l => Math.Abs(l.Montant),
            Impot i => Math.Abs(i.Montant),
            _ => 0m,
        };

        public decimal Regle => Fiche switch
        {
            Document d => d.Regle,
            Commande c => c.Regle,
            BulletinSalaire b => b.Regle,
            LigneCompteCourant l => l.Regle,
            Impot i => i.Regle,
            _ => 0m,
        };

        public decimal Rapproche => Fiche switch
        {
            Document d => d.Rapproche,
            Commande c => c.Rapproche,
            BulletinSalaire b => b.Rapproche,
            LigneCompteCourant l => l.Rapproche,
            Impot i => i.Rapproche,
            _ => 0m,
        };

        /// <summary>Reste à rapprocher (unité monétaire signée comme les montants).</summary>
        public decimal Reste => AFaire(A);

        /// <summary>
        /// The query is rebuilt on every access, and TotalReglements runs it again, so callers
        /// reading both properties filter twice.
        /// </summary>
        public List<Reglement> Reglements =>
            Donnees.Reglements.Where(r => Paie(r, Fiche)).OrderBy(r => r.Date).ToList();

        public decimal TotalReglements => Reglements.Sum(r => r.Montant);

        /// <summary>
        /// A payment belongs to the first link it carries, in the order invoice, order, payslip,
        /// current account, tax. A payment with both FactureId and CommandeId set therefore counts
        /// only for the document and never for the order.
        /// </summary>
        public static bool Paie(Reglement r, object fiche) => fiche switch
        {
            Document d => r.FactureId == d.Id,
            Commande c => r.FactureId == null && r.CommandeId == c.Id,
            BulletinSalaire b => r.FactureId == null && r.CommandeId == null && r.BulletinId == b.Id,
            LigneCompteCourant l => r.FactureId == null && r.CommandeId == null && r.BulletinId == null && r.CompteCourantId == l.Id,
            Impot i => r.FactureId == null && r.CommandeId == null && r.BulletinId == null && r.CompteCourantId == null && r.ImpotId == i.Id,
            _ => false,
        };

        public static decimal AFaire(FicheARapprocher a)
        {
            // For a credit note, only a negative remainder is kept: Reste -50 gives -50, while
            // Reste 10 gives 0.
            if (a.Fiche is Document d && d.EstAvoir) return Math.Min(d.Reste, 0);
            return a.ARapprocher;
        }

        /// <summary>Avoir dont il reste un montant à rembourser.</summary>
        public bool AvoirARembourser
        {
            // The -0.01 threshold ignores a leftover of one cent or less, so Reste -0.01 is not
            // flagged but -0.02 is.
            get { return Fiche is Document d && d.EstAvoir && d.Reste < -0.01m; }
        }

        /// <summary>
        /// Orders, payslips and any other type fall back to the supplier direction.
        /// </summary>
        public Sens Sens => Fiche switch
        {
            Document d => d.Sens,
            LigneCompteCourant l => l.Sens,
            Impot i => i.Sens,
            _ => Sens.Fournisseur,
        };

        public (int? TiersId, int? SalarieId) Proprietaire => (Fenetres.TiersDe(Fiche), Fenetres.SalarieDe(Fiche));
    }
}
