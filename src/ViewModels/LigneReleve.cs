using DalsaLix.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace DalsaLix.ViewModels
{
    public partial class LigneReleve : ObservableObject
    {
        private readonly MouvementBancaire mouvementSource;
        public LigneReleve(MouvementBancaire mouvement, string fournisseurDevine, bool coche, Action<LigneReleve, bool> cocher)
        {

            mouvementSource = mouvement;
            this.cocher = cocher;
            Mouvement = mouvement;
            // Copied once here, so later allocations on the movement do not change this value
            // while ResteSigne is read live.
            ResteAAffecter = mouvementSource.ResteAAffecter;
            FournisseurDevine = fournisseurDevine;
            // The field is set directly so that building the line does not fire the tick callback.
            this.coche = coche;
        }

        private readonly Action<LigneReleve, bool> cocher;

        [ObservableProperty]
        private bool coche;

        partial void OnCocheChanged(bool value) => cocher(this, value);

        public MouvementBancaire Mouvement { get; }
        /// <summary>
        /// Equality is by movement instance, not by value, so two movements with identical data
        /// stay distinct lines.
        /// </summary>
        public override bool Equals(object? obj) => obj is LigneReleve l && ReferenceEquals(l.Mouvement, Mouvement);
        public override int GetHashCode() => Mouvement.GetHashCode();

        /// <summary>Reste à affecter du mouvement, figé à la création de la ligne.</summary>
        public decimal ResteAAffecter { get; }

        /// <summary>Positif à l'encaissement, négatif au décaissement : sens conservé pour ne pas additionner deux flux opposés.</summary>
        public decimal ResteSigne => mouvementSource.ResteSigne;

        /// <summary>Hypothèse de départ, jamais imposée : choisissable à la main juste après.</summary>
        public string FournisseurDevine { get; }
    }

    /// <summary>Affiché par son <b>Nom</b>.</summary>
    public record ChoixProprietaire(string Nom, int? TiersId, int? SalarieId, Sens Sens)
    {
        /// <summary>
        /// The choice list displays this text, hence the override.
        /// </summary>
        public override string ToString() => Nom;
    }
}
