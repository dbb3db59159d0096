using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.ViewModels;

/// <summary>
/// La décision de signer : la version du devis à retenir — dont
/// « aucune » (travaux hors devis) —, le montant accepté à saisir à l'écran,
/// et le chantier : existant, nouveau, ou aucun.
/// </summary>
public partial class SignatureViewModel : ObservableObject
{
    public Affaire Affaire { get; }
    public string Titre => Langues.F(T.Tit_Signer, Affaire.Libelle);

    /// <summary>
    /// Builds the choice lists and seeds the form from the deal, so the screen opens on a usable
    /// default without any user input.
    /// </summary>
    public SignatureViewModel(Affaire affaire, Document? devis = null)
    {
        Affaire = affaire;
        var versions = new List<VersionASigner>();
        versions.AddRange(affaire.Versions.Where(d => d.Statut != "Refusé")
            .Select(d => new VersionASigner(d,
                $"{d.Numero} · {d.StatutAffiche} · {Impression.Euro(d.TotalHT)} {T.Commun_HT}")));
        // The no-quote entry is always appended last, so the list is never empty and the fallback
        // to the first entry cannot fail.
        versions.Add(new VersionASigner(null, T.Sig_SansDevis));
        Versions = versions;
        // Preselection order: the quote passed in if it is still listed, else the first sent
        // version, else the first entry, which is the no-quote entry when every version was
        // refused.
        Version = Versions.FirstOrDefault(v => v.Devis == devis && devis != null)
               ?? Versions.FirstOrDefault(v => v.Devis?.Statut == "Envoyé")
               ?? Versions[0];

        Chantiers = Donnees.Chantiers.Where(c => c.Ouvert && !c.EstFraisGeneraux)
            .OrderBy(c => c.NomAvecClient).ToList();
        Chantier = Donnees.Chantier(affaire.ChantierId);
        // A deal already linked to a known site defaults to attaching to it; otherwise the default
        // is creating a new site from the deal's details.
        Choix = Chantier == null ? ChoixChantier.Creer : ChoixChantier.Rattacher;
        NomChantier = affaire.Intitule;
        Adresse = affaire.Adresse;
        CodePostal = affaire.CodePostal;
        Ville = affaire.Ville;
    }

    public List<VersionASigner> Versions { get; }

    /// <summary>
    /// La version du devis à retenir ; « aucune » signe l'acceptation à blanc.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(SansDevis))]
    private VersionASigner version = null!;

    public bool SansDevis => Version.Devis == null;

    /// <summary>
    /// Le montant accepté à la main, quand la signature tombe sur un devis sans
    /// global HT — il redevient obligatoire ; laissé vide, le Décompte reprend
    /// le devis et signe la somme de ses lignes.
    /// </summary>
    [ObservableProperty] private decimal? montantSaisi;

    public List<Chantier> Chantiers { get; }

    /// <summary>
    /// Le chantier des travaux — un devis n'en ayant pas : l'existant,
    /// un nouveau créé en même temps que l'affaire gagnée, ou aucun (un quart
    /// d'intervention devenu gros chantier s'y rattache plus tard).
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Creer), nameof(Rattacher), nameof(Aucun))]
    private ChoixChantier choix;

    /// <summary>
    /// The three flags back radio buttons: a setter only acts on true, so unchecking one button
    /// never clears the choice.
    /// </summary>
    public bool Creer { get => Choix == ChoixChantier.Creer; set { if (value) Choix = ChoixChantier.Creer; } }
    public bool Rattacher { get => Choix == ChoixChantier.Rattacher; set { if (value) Choix = ChoixChantier.Rattacher; } }
    public bool Aucun { get => Choix == ChoixChantier.Aucun; set { if (value) Choix = ChoixChantier.Aucun; } }

    [ObservableProperty] private Chantier? chantier;
    [ObservableProperty] private string nomChantier = "";
    [ObservableProperty] private string adresse = "";
    [ObservableProperty] private string codePostal = "";
    [ObservableProperty] private string ville = "";
    [ObservableProperty] private string? erreur;

    /// <summary>
    /// Recomputed from current values on every read; these are the reasons the same arguments would
    /// make signing refuse.
    /// </summary>
    public string Refus => SignatureAffaire.Refus(Affaire, Version.Devis, MontantSaisi,
        Choix, Chantier?.Id);

    public bool Signer() => SignatureAffaire.Signer(Affaire, Version.Devis, MontantSaisi,
        Choix, Chantier?.Id, NomChantier, Adresse, CodePostal, Ville);
}
