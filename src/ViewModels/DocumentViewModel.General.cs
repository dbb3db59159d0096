using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>L'onglet Général de la fiche document : tiers, affaire, chantier, dates, catégorie,
/// récurrence, statut, objet et total écrit sur le document.</summary>
public partial class DocumentViewModel
{
    /// <summary>Une fréquence de récurrence proposée : tous les <c>Valeur</c> mois, ou aucune.</summary>
    public record ChoixFrequence(int? Valeur, string Texte);

    public static IReadOnlyList<ChoixFrequence> FrequencesRecurrence { get; } =
        [new(null, T.Rec_Aucune), .. new[] { 1, 2, 3, 6, 12 }.Select(m => new ChoixFrequence(m, $"{m} {T.Ctl_Mois.ToLowerInvariant()}"))];

    // ── Tiers ────────────────────────────────────────────────────────────────

    [ObservableProperty] private List<Tiers> listeTiers;

    public string LibelleTiers => Document.NomSens;

    public Tiers? Tiers
    {
        get => Donnees.Tiers(Document.TiersId);
        set
        {
            var avant = Document.TiersId;
            Document.TiersId = value?.Id ?? 0;
            if (Document.TiersId != avant)
            {
                // Comme à la création : une facture client prend la catégorie de son client, et
                // reprend la récurrence de ses factures précédentes.
                if (EstFacture && EstClient && value?.CategorieId is int cat) Categorie = Donnees.Categorie(cat);
                Donnees.ReprendreRecurrence(Document);
            }
            foreach (var p in new[] { nameof(Tiers), nameof(NomTiers), nameof(Titre), nameof(ClientAyantMail),
                                      nameof(ClientAyantMobile), nameof(TraductionVisible), nameof(LibelleObjetTraduit),
                                      nameof(FrequenceId), nameof(RecurrenceActiveSiFrequence) })
                OnPropertyChanged(p);
            Donnees.Signaler();
        }
    }

    public string NomTiers => Tiers?.ToString() ?? "";

    /// <summary>Le tiers d'un document rattaché à une affaire vient de l'affaire.</summary>
    public bool TiersModifiable => PeutEcrire && Document.AffaireId is null;
    public bool AjoutTiersPossible => PeutEcrire;

    /// <summary>Un tiers créé ici (fenêtre de modification) rejoint la liste et devient celui du document.</summary>
    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private void AjouterTiers() => Fenetres.Creer(Donnees.NouveauTiers(!EstClient), (Tiers t) =>
    {
        ListeTiers = Donnees.TiersDuSens(Document.Sens);
        Tiers = t;
    });

    /// <summary>Le tiers que la lecture d'un PDF vient de créer, à vérifier avant d'enregistrer.</summary>
    [ObservableProperty] private Tiers? tiersPropose;

    // ── Affaire, devis d'origine ─────────────────────────────────────────────

    public Affaire? Affaire => Document.Affaire;
    public bool AvecAffaire => Document.AffaireId is not null;
    public Document? DevisOrigine => Document.DevisOrigine;
    public bool DevisVisible => DevisOrigine is not null;

    // ── Dates, avoir ─────────────────────────────────────────────────────────

    public string LibelleEcheance => EstFacture ? T.DocVM_Echeance : T.DocVM_ValableJusquau;

    /// <summary>Un avoir est une facture de total négatif : cocher ou décocher inverse le signe des
    /// quantités (et du TTC écrit).</summary>
    public bool EstAvoir
    {
        get => Document.EstAvoir;
        set
        {
            if (value == Document.EstAvoir) return;
            Document.InverserSigne();
            TotauxChanges();
        }
    }

    // ── Total écrit sur le document ──────────────────────────────────────────

    /// <summary>Une facture se saisit librement : catégorie, récurrence et TTC du document.</summary>
    public bool SaisieLibre => EstFacture;

    /// <summary>Le TTC du document tel qu'il s'affiche : l'écrit s'il y en a un, sinon le calculé.</summary>
    public string TtcDocument => Document.TotalTTC.ToString("N2", CultureInfo.CurrentCulture);

    /// <summary>Le TTC saisi : vide ou égal au calcul, le document n'en porte pas et le calcul
    /// prime ; un texte illisible est ignoré.</summary>
    public string TtcSaisi
    {
        get => TtcDocument;
        set
        {
            if (string.IsNullOrWhiteSpace(value)) Document.TotalTtcDocument = null;
            else if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.CurrentCulture, out var ttc))
                Document.TotalTtcDocument = ttc == Document.TotalTtcCalcule ? null : ttc;
            TotauxChanges();
        }
    }

    /// <summary>Le TTC écrit qui ne retrouve pas celui des lignes : on montre le calculé.</summary>
    public string AvertissementTtc => Document.TotalTtcDocument is { } ttc && ttc != Document.TotalTtcCalcule
        ? Langues.F(T.DocVM_TotalDifferent, Impression.Euro(Document.TotalTtcCalcule))
        : "";

    // ── Chantier ─────────────────────────────────────────────────────────────

    /// <summary>Les chantiers qu'on peut viser : ouverts, et celui du document.</summary>
    [ObservableProperty] private List<Chantier> listeChantiers;

    public Chantier? Chantier
    {
        get => Donnees.Chantier(Document.ChantierId);
        set
        {
            Document.ChantierId = value?.Id;
            OnPropertyChanged();
            OnPropertyChanged(nameof(HorsActivite));
        }
    }

    /// <summary>Le chantier d'un document client ; celui d'une facture issue d'un devis se lit sur le devis.</summary>
    public bool ChantierVisible => EstClient && !ChantierDevisVisible;
    public bool ChantierModifiable => PeutEcrire;
    public bool ChantierDevisVisible => EstFacture && EstClient && DevisOrigine is not null;
    public Chantier? ChantierDevis => DevisOrigine is { } d ? Donnees.Chantier(d.ChantierId ?? d.Affaire?.ChantierId) : null;
    /// <summary>Une facture d'achat s'affecte à un chantier : ses dépenses.</summary>
    public bool AffectationChantierVisible => !EstClient;
    public bool HorsActivite => Document.HorsActivite;

    /// <summary>Un chantier créé ici (fenêtre de modification) rejoint la liste et le choix.</summary>
    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private void AjouterChantier() => Fenetres.Creer(Donnees.NouveauChantier(TypeChantier.Client), (Chantier c) =>
    {
        RechargerListes();
        Chantier = ListeChantiers.Contains(c) ? c : null;
    });

    // ── Catégorie ────────────────────────────────────────────────────────────

    [ObservableProperty] private List<Categorie> categories;

    /// <summary>La catégorie du document passe à ses lignes qui n'en ont pas ou avaient l'ancienne.</summary>
    public Categorie? Categorie
    {
        get => Donnees.Categorie(Document.CategorieId);
        set
        {
            var ancienne = Document.CategorieId;
            Document.CategorieId = value?.Id is > 0 ? value.Id : null;
            Donnees.RecopierCategorie(Document, ancienne, Document.CategorieId);
            OnPropertyChanged();
        }
    }

    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private void AjouterCategorie() => Fenetres.Creer(Donnees.NouvelleCategorie(), (Categorie c) =>
    {
        RechargerListes();
        Categorie = c;
    });

    // ── Récurrence ───────────────────────────────────────────────────────────

    public int? FrequenceId
    {
        get => Document.RecurrenceMois;
        set
        {
            Document.RecurrenceMois = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(RecurrenceActiveSiFrequence));
        }
    }

    public bool RecurrenceActiveSiFrequence => Document.RecurrenceMois is > 0;

    // ── Conditions ───────────────────────────────────────────────────────────

    /// <summary>Les conditions de la société, dans la langue de l'utilisateur, remplacent celles du
    /// document, prêtes à adapter ; vides, ce sont de toute façon elles qui s'impriment.</summary>
    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private void ReprendreConditions() => Document.Conditions = Donnees.Societe.ConditionsPour(Langues.Courante);

    // ── Objet, traduction ────────────────────────────────────────────────────

    public bool ObjetVerrouille => !PeutEcrire;

    /// <summary>La langue du client : celle dans laquelle ses documents partent.</summary>
    public string LangueClient => EstClient ? Tiers?.Langue ?? Langues.Courante : Langues.Courante;
    public bool TraductionVisible => EstClient && LangueClient != Langues.Courante;
    public string LibelleObjetTraduit => Langues.F(T.Doc_ObjetTraduit, LangueClient.ToUpperInvariant());

    /// <summary>Remplace les listes de choix qui ont changé, en gardant les choix du document : un
    /// ComboBox vide sa valeur quand sa liste change.</summary>
    private void RechargerListes()
    {
        var (tiers, categorie, chantier) = (Document.TiersId, Document.CategorieId, Document.ChantierId);
        if (Donnees.TiersDuSens(Document.Sens) is var t && !t.SequenceEqual(ListeTiers)) ListeTiers = t;
        if (Donnees.Categories.OrderBy(c => c.Nom).ToList() is var c && !c.SequenceEqual(Categories)) Categories = c;
        if (Depenses.ChantiersPourCommande(Donnees.Chantiers, chantier) is var ch && !ch.SequenceEqual(ListeChantiers)) ListeChantiers = ch;
        (Document.TiersId, Document.CategorieId, Document.ChantierId) = (tiers, categorie, chantier);
    }
}
