/*
 * Drives the bank-statement screen: it filters and sorts the statement lines into the chosen view,
 * keeps the selection and the chosen supplier in step, and sends the chosen lines to the matching
 * services to be reconciled, classified, turned into a payment or detached. Every classifying or
 * creating action works on the lines that Choisis returns. Those actions first compute the row to
 * move to with Suivante, then write and save through Donnees, and finally move the selection and
 * either refresh the list or call Donnees.Signaler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using DalsaLix.Models;
using DalsaLix.Services;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels;

public partial class BanqueViewModel : ViewModelBase
{
    /// <summary>
    /// Holds only the lines that pass Affiche for the current view, newest date first. Rafraichir
    /// rebuilds this list rather than editing it in place.
    /// </summary>
    [ObservableProperty]
    public partial List<MouvementBancaire> Mouvements { get; set; } = [];

    /// <summary>
    /// Changing the selection also raises MouvementChoisi and PeutReclamer, and OnSelectionChanged
    /// picks a new supplier.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(MouvementChoisi), nameof(PeutReclamer))]
    public partial MouvementBancaire? Selection { get; set; }

    [ObservableProperty]
    public partial List<Tiers> Fournisseurs { get; set; } = Donnees.TiersDuSens(Sens.Fournisseur);

    [RelayCommand]
    private void NouveauFournisseur() => Fenetres.Creer(Donnees.NouveauTiers(true), (Tiers t) => { Fournisseurs = Donnees.TiersDuSens(Sens.Fournisseur); FournisseurChoisi = t; });

    [ObservableProperty]
    public partial Tiers? FournisseurChoisi { get; set; }

    /// <summary>
    /// True only for a debit with nothing yet assigned. For example, Montant -120 and Affecte 0
    /// gives true, while Montant -120 and Affecte 50 gives false.
    /// </summary>
    public bool PeutReclamer => Selection is { Montant: < 0 } m && m.Affecte == 0;

    public string[] Vues { get; } = ["À traiter", "Rapprochés", "Tous"];

    [ObservableProperty]
    public partial string Vue { get; set; } = "À traiter";

    /// <summary>
    /// The 0.01 tolerance means a line with 0.005 still to assign counts as settled. Such a line
    /// leaves "À traiter" and, if anything was assigned, shows in "Rapprochés". A line with a
    /// classement leaves "À traiter" even when money is still unassigned.
    /// </summary>
    private bool Affiche(MouvementBancaire m) => Vue switch
    {
        "À traiter" => m.ResteAAffecter > 0.01m && m.Classement == "",
        "Rapprochés" => m.Affecte > 0 && m.ResteAAffecter <= 0.01m,
        _ => true,
    };

    [ObservableProperty]
    public partial string Resume { get; set; } = "";

    public bool MouvementChoisi => Selection != null;

    protected override object? ASupprimer => Selection;
    public override string Titre => T.BVM_Titre;
    public override string TitreGrille => Langues.F(T.Grille_Mouvements, Langues.Affichage(Vue).ToLowerInvariant());

    /// <summary>
    /// The previous selection is kept only if it is still in the new filtered list. The summary
    /// counts run over all lines, not just the visible ones.
    /// </summary>
    public override void Rafraichir()
    {
        MouvementBancaire? garde = Selection;
        Mouvements = Donnees.Mouvements.Where(Affiche).OrderByDescending(m => m.Date).ThenBy(m => m.Id).ToList();
        int Nb(string etat) => Donnees.Mouvements.Count(m => m.Etat == etat);
        Selection = garde != null && Mouvements.Contains(garde) ? garde : null;
        Resume = Langues.F(T.BVM_Resume, Donnees.Mouvements.Count,
                                               Nb("À rapprocher"), Nb("Partiellement rapproché"), Nb(MouvementBancaire.AReclamer),
                                               Nb("Sans facture"), Nb("Paiement de la carte"), Nb("Rapproché"));
        OnPropertyChanged(nameof(PeutReclamer)); // ligne déjà rapprochée : le fournisseur choisi ne permet pas de réclamer
        base.Rafraichir();
    }

    [RelayCommand]
    private Task RapprocherAutomatiquement() => Rapprocher(null);

    /// <summary>Lance le rapprochement automatique, sur tous les mouvements ou sur un seul.</summary>
    public Task Rapprocher(List<string>? compteRendu, MouvementBancaire? seul = null) => RapprochementBancaire.Automatique(compteRendu, seul);

    [RelayCommand]
    private void CreerReglement()
    {
        // Only a line with nothing assigned can become a new payment.
        if (Selection is { Affecte: 0 } m)
            CreerReglementDe(m);
    }

    private static void CreerReglementDe(MouvementBancaire m)
    {
        Reglement r = Donnees.NouveauReglement(m.Sens);
        // The payment always carries a positive amount, so a -80 debit gives a payment of 80. The
        // line's classement and tiers are cleared, so the payment replaces any earlier
        // classification.
        r.Montant = Math.Abs(m.Montant);
        r.Date = m.Date;
        r.Reference = m.Libelle;
        r.MouvementId = m.Id;
        r.Mode = m.ModeReglement;
        m.Classement = "";
        m.TiersId = null;
        // The payment window opens only when EnregistrerOuAnnuler returns true.
        if (Donnees.EnregistrerOuAnnuler(m, r))
            Fenetres.Ouvrir(r);
    }

    /// <summary>Les traitements possibles d'un mouvement ; « à réclamer » n'est proposé que pour une dépense dont le fournisseur est connu.</summary>
    public static List<(string Libelle, Action Faire)> Traitements(MouvementBancaire m, Tiers? fournisseur = null) =>
    [
        (T.Banque_CreerReglement, () => CreerReglementDe(m)),
        ..fournisseur is { } f && m.Montant < 0
            ? new[] { ((string Libelle, Action Faire))(Langues.F(T.Mod_AReclamerA, f), () => Classer([m], MouvementBancaire.AReclamer, f.Id)) }
            : Array.Empty<(string, Action)>(),
        (T.Banque_Frais, () => ImpotsBanque.DepuisReleve(m, "Banque")),
        (T.Banque_Impot, () => ImpotsBanque.DepuisReleve(m)),
        (T.Banque_CompteCourant, () => DalsaLix.Services.CompteCourant.DepuisReleve(m)),
        (T.Banque_SansFacture, () => Classer([m], "Sans facture", null)),
        (T.Banque_PaiementCarte, () => Classer([m], "Paiement de la carte", null)),
    ];

    [RelayCommand]
    private void CompteCourant() => Creer(DalsaLix.Services.CompteCourant.DepuisReleve);

    [RelayCommand]
    private void Impot() => Creer(m => ImpotsBanque.DepuisReleve(m));

    [RelayCommand]
    private void Frais() => Creer(m => ImpotsBanque.DepuisReleve(m, "Banque"));

    /// <summary>Les mouvements concernés : la sélection si elle porte sur plusieurs lignes, sinon la ligne en cours — dans les deux cas sans les rapprochés.</summary>
    private List<MouvementBancaire> Choisis()
    {
        // The multi-row selection is used only when it contains the current line. Otherwise only
        // the current line is used, and with no current line the result is empty.
        IEnumerable<MouvementBancaire> selection = Selections.Count > 1 && Selection != null && Selections.Contains(Selection)
            ? Selections.OfType<MouvementBancaire>()
            : Selection != null ? [Selection] : [];
        return selection.Where(m => m.Affecte == 0).ToList();
    }

    /// <summary>La ligne à mettre en surbrillance une fois les mouvements traités.</summary>
    private MouvementBancaire? Suivante(IReadOnlyCollection<MouvementBancaire> traites)
    {
        // The search starts just after the last handled row. For example, if rows 3 and 5 were
        // handled in a list of 8, the next row is 6. If 5 was the last row, the search falls back
        // to the nearest earlier unhandled row, here 4. If no handled row is in the list, dernier
        // is -1 and the first unhandled row is taken.
        int dernier = traites.Select(m => Mouvements.IndexOf(m)).DefaultIfEmpty(-1).Max();
        return Mouvements.Skip(dernier + 1).FirstOrDefault(m => !traites.Contains(m))
            ?? Mouvements.Take(Math.Max(dernier, 0)).LastOrDefault(m => !traites.Contains(m));
    }

    private void Creer(Func<MouvementBancaire, object?> creer)
    {
        List<MouvementBancaire> choisis = Choisis();
        if (choisis.Count == 0)
            return;
        // The next row is found before creating anything, because the created items can change
        // Mouvements.
        MouvementBancaire? suivante = Suivante(choisis);
        // When the factory returns null for every line, nothing was created, so the selection and
        // the list are left as they are.
        if (choisis.Select(creer).OfType<object>().ToList().Count == 0)
            return;
        Selection = suivante;
        Rafraichir();
    }

    [RelayCommand]
    private void SansFacture() => Classer("Sans facture");

    [RelayCommand]
    private void PaiementCarte() => Classer("Paiement de la carte");

    /// <summary>Classe des dépenses en attendant leur facture auprès du fournisseur choisi.</summary>
    [RelayCommand]
    private async Task AReclamer()
    {
        if (!PeutReclamer)
            return;
        if (FournisseurChoisi is not { } f)
        {
            await Fenetres.Informer(T.BVM_ChoisirFournisseur);
            return;
        }
        // The supplier's id is recorded on every chosen line, and the lines are classed as "à
        // réclamer" in one save.
        Classer(MouvementBancaire.AReclamer, f.Id);
    }

    /// <summary>Classe les mouvements choisis, avec le tiers donné (aucun par défaut), puis se place sur le suivant.</summary>
    private void Classer(string classement, int? tiersId = null)
    {
        List<MouvementBancaire> choisis = Choisis();
        if (choisis.Count == 0)
            return;
        MouvementBancaire? suivante = Suivante(choisis);
        if (!Classer(choisis, classement, tiersId))
            return;
        // EnregistrerOuAnnuler has already returned true by this point, so the classification was
        // kept.
        Selection = suivante;  // hors du classement, la ligne sort de la liste : la sélection doit suivre
        Donnees.Signaler();
    }

    /// <summary>Écrit le classement sur des mouvements ; retourne faux si on a annulé.</summary>
    private static bool Classer(IReadOnlyList<MouvementBancaire> lignes, string classement, int? tiersId)
    {
        // Every line is changed in memory before one combined EnregistrerOuAnnuler call over all
        // of them.
        foreach (MouvementBancaire m in lignes)
        {
            m.Classement = classement;
            m.TiersId = tiersId;
        }
        if (!Donnees.EnregistrerOuAnnuler(lignes.ToArray<object>()))
            return false;
        Donnees.Signaler();
        return true;
    }

    /// <summary>Casse le lien d'un rapprochement : les règlements sont détachés du mouvement, dont le classement et le tiers sont effacés.</summary>
    [RelayCommand]
    private void Detacher()
    {
        if (Selection is not { } m)
            return;
        // Each linked payment loses its MouvementId, and all are saved in one call together with
        // the cleared line. Signaler runs whatever that call returns.
        List<Reglement> reglements = m.Reglements;
        foreach (Reglement r in reglements)
            r.MouvementId = null;
        m.Classement = "";
        m.TiersId = null;
        Donnees.EnregistrerOuAnnuler([m, .. reglements]);
        Donnees.Signaler();
    }

    [RelayCommand]
    private void OuvrirReglement()
    {
        // Only the first linked payment is opened.
        if (Selection?.Reglements.FirstOrDefault() is { } r)
            Fenetres.Ouvrir(r);
    }

    /// <summary>La liste des mouvements, dans la vue choisie.</summary>
    protected override string HtmlImpression() => $"<h1>{Langues.F(T.BVM_ImprimeTitre, Impression.E(Langues.Affichage(Vue)))}"
                                                  + $"</h1><p class=discret>{Impression.Date(DateTime.Today)} — {Impression.E(Resume)}</p>"
                                                  + Impression.Tableau([T.Commun_Date, T.Commun_Compte, T.Banque_Libelle, T.Commun_Montant, T.Doc_Rapprochement],
                                                                       Mouvements.Select(m => new[] { Impression.Date(m.Date), Impression.E(m.Compte),
                                                                                                      Impression.E(m.Libelle), Impression.Euro(m.Montant),
                                                                                                      Impression.E(m.Rapprochement == "" ? Langues.Affichage(m.Etat) : m.Rapprochement) }));

    /// <summary>Le fournisseur de la ligne choisie : celui qui y est noté, à défaut celui que le rapprochement lui a trouvé.</summary>
    partial void OnSelectionChanged(MouvementBancaire? value) => FournisseurChoisi = value is { } m
        ? Donnees.Tiers(m.TiersId ?? 0) ?? RapprochementBancaire.Fournisseur(m, Fournisseurs)
        : null;

    /// <summary>
    /// Switching view rebuilds the list at once, which may drop the selection.
    /// </summary>
    partial void OnVueChanged(string value) => Rafraichir();
}
