using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>Un mot du libellé de la ligne, et s'il a servi à la reconnaître.</summary>
public record MotReleve(string Texte, bool Reconnu);

/// <summary>Un libellé de banque appris pour le tiers, et s'il a joué dans la reconnaissance de cette ligne.</summary>
public record NomBanque(string Texte, bool EnCause);

/// <summary>
/// Les raisons pour lesquelles une ligne de relevé est reconnue pour un fournisseur : les mots
/// du libellé qui ont servi, les libellés de banque appris et ce qui a compté par ailleurs.
/// </summary>
public partial class PourquoiReleveViewModel : ObservableObject
{
    private readonly MouvementBancaire releve;
    private readonly Tiers? tiers;
    private readonly bool montantJuste;

    public PourquoiReleveViewModel(MouvementBancaire releve, Tiers? tiers, bool montantJuste)
    {
        this.releve = releve;
        this.tiers = tiers;
        this.montantJuste = montantJuste;
        Calculer();
    }

    /// <summary>Si l'on a, depuis cet écran, retiré un libellé ou la note — à prévenir à la fermeture.</summary>
    public bool Change { get; private set; }

    public string Titre => tiers != null ? Langues.F(T.RMV_PqTitre, tiers) : T.RMV_PqTitreAucun;
    public string Libelle => releve.Libelle;
    public string NomFournisseur => tiers?.ToString() ?? "";
    public bool AvecFournisseur => tiers != null;

    /// <summary>Le libellé, mot par mot, avec ceux qui ont servi à le reconnaître.</summary>
    [ObservableProperty]
    public partial List<MotReleve> Mots { get; set; } = new();

    /// <summary>Les raisons qui tiennent la ligne au nom du fournisseur.</summary>
    [ObservableProperty]
    public partial List<string> Raisons { get; set; } = new();

    /// <summary>Les libellés de banque appris pour le fournisseur.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SansNomBanque))]
    public partial List<NomBanque> NomsBanque { get; set; } = new();

    /// <summary>Le fournisseur n'a aucun libellé de banque appris.</summary>
    public bool SansNomBanque => AvecFournisseur && NomsBanque.Count == 0;

    /// <summary>Le relevé est noté au nom de ce tiers ; retirer la note l'en détache.</summary>
    [ObservableProperty]
    public partial bool NotePourLui { get; set; }

    private void Calculer()
    {
        var appris = RapprochementBancaire.Appris(Donnees.Mouvements, Donnees.Reglements);
        var libelles = tiers != null
            ? RapprochementBancaire.LibellesAppris(Donnees.Mouvements, Donnees.Reglements).GetValueOrDefault(tiers.Id) ?? new List<string>()
            : new List<string>();
        // With no supplier, an empty name is passed, so only learned words and towns can explain
        // the line.
        var e = RapprochementBancaire.Expliquer(releve, tiers == null ? ""
            : tiers.Societe + " " + tiers.Nom, tiers?.Id, appris, libelles);
        var reconnus = e.MotsNom.Concat(e.MotsAppris).Concat(e.Villes).ToList();
        // A word counts as recognised when it equals a recognised word, or when it has at least 4
        // letters and starts one: "BOUL" marks "BOULANGERIE", but "SA" does not mark "SAS".
        Mots = e.MotsLibelle.Select(m => new MotReleve(m, reconnus.Any(r => r == m
            || (r.StartsWith(m) && m.Length >= 4)))).ToList();
        // The note is true only when the statement line is recorded under this very supplier; with
        // no supplier it is always false.
        NotePourLui = tiers != null && releve.TiersId == tiers.Id;

        var raisons = new List<string>();
        if (e.MotsNom.Count > 0)
            raisons.Add(Langues.F(T.RMV_PqNom, string.Join(", ", e.MotsNom)));
        if (e.MotsAppris.Count > 0)
            raisons.Add(Langues.F(T.RMV_PqAppris, string.Join(", ", e.MotsAppris)));
        if (e.Villes.Count > 0)
            raisons.Add(Langues.F(T.RMV_PqVille, string.Join(", ", e.Villes)));
        if (NotePourLui)
            raisons.Add(T.RMV_PqNote);
        if (montantJuste)
            raisons.Add(T.RMV_PqMontant);
        // There is always at least one reason, so the list is never empty on screen.
        if (raisons.Count == 0)
            raisons.Add(tiers == null ? T.RMV_PqRienAucun : T.RMV_PqRien);
        Raisons = raisons;
        // A learned label is flagged when Expliquer reports it among those that played in the
        // match.
        NomsBanque = libelles.Select(l => new NomBanque(l, e.EnCause.Contains(l))).ToList();
    }

    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private void EffacerNomBanque(string libelle)
    {
        if (tiers == null) return;
        var avant = tiers.LibellesBanqueOublies;
        // The forgotten labels are kept one per line; empty entries are dropped and duplicates
        // removed, so forgetting twice stores the label once.
        tiers.LibellesBanqueOublies = string.Join("\n",
            avant.Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Append(libelle).Distinct());
        // If saving fails, the previous value is restored so the in-memory supplier matches what
        // is stored.
        if (!Donnees.EnregistrerOuAnnuler(tiers))
        {
            tiers.LibellesBanqueOublies = avant;
            return;
        }
        // Set only after a successful save, so the caller is warned only of changes that are
        // actually stored.
        Change = true;
        Calculer();
    }

    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private void RetirerNote()
    {
        var tiersIdAvant = releve.TiersId;
        var classement = releve.Classement;
        releve.TiersId = null;
        // Only the "Facture à réclamer" classification is cleared with the note; any other
        // classification is kept.
        if (releve.Classement == MouvementBancaire.AReclamer)
            releve.Classement = "";
        // If saving fails, both the supplier and the classification are restored together.
        if (!Donnees.EnregistrerOuAnnuler(releve))
        {
            releve.TiersId = tiersIdAvant;
            releve.Classement = classement;
            return;
        }
        Change = true;
        Calculer();
    }

    [RelayCommand]
    private void OuvrirFournisseur()
    {
        if (tiers != null)
            Fenetres.Ouvrir(tiers, null);
    }

    private static bool PeutEcrire => ViewModelBase.PeutEcrire;
}
