using CommunityToolkit.Mvvm.ComponentModel;
using DalsaLix.Models;
using DalsaLix.Services;
using static DalsaLix.Services.RapprochementManuel;

namespace DalsaLix.ViewModels;

/// <summary>
/// Le rapprochement à la main : en haut les fiches d'une sorte qui restent à rapprocher (factures
/// et commandes des fournisseurs, factures des clients, bulletins, lignes du compte courant,
/// impôts), en bas les lignes du relevé encore libres. On coche des deux côtés ; Rapprocher
/// répartit les lignes cochées sur les fiches cochées (<see cref="RapprochementManuel"/>).
/// </summary>
public partial class RapprochementViewModel : ViewModelBase
{
    /// <summary>Les fiches cochées, par fiche : la coche survit à la reconstruction des listes.</summary>
    private readonly Dictionary<object, LigneFiche> fichesCochees = [];
    private readonly HashSet<MouvementBancaire> relevesCoches = [];
    /// <summary>Vrai pendant la reconstruction : les filtres qu'elle remet ne la relancent pas.</summary>
    private bool enReconstruction;

    public override string Titre => T.RMV_Titre;

    /// <summary>Les listes sont à reconstruire ; la vue les relit en gardant l'état de ses grilles.</summary>
    public event Action? ListesAReconstruire;

    /// <summary>Les sortes de fiches, en libellés codés.</summary>
    public string[] Proprietaires { get; } =
        ["Factures et commandes", "Factures clients", "Bulletins", "Compte courant", "Impôts et taxes"];

    [ObservableProperty] public partial string Proprietaire { get; set; } = "Factures et commandes";
    [ObservableProperty] public partial List<ChoixProprietaire> ChoixProprietaires { get; set; } = [];
    /// <summary>Le tiers, le salarié ou l'organisme choisi ; le premier choix les prend tous.</summary>
    [ObservableProperty] public partial ChoixProprietaire? FiltreFournisseur { get; set; }
    [ObservableProperty] public partial string Filtre { get; set; } = "";
    /// <summary>Toutes les lignes libres du relevé, pas seulement celles proposées pour les fiches.</summary>
    [ObservableProperty] public partial bool TousReleves { get; set; }

    [ObservableProperty] public partial List<LigneFiche> Fiches { get; set; } = [];
    [ObservableProperty] public partial List<LigneReleve> Releves { get; set; } = [];
    [ObservableProperty] public partial string TitreFiches { get; set; } = "";
    [ObservableProperty] public partial string TitreReleves { get; set; } = "";
    [ObservableProperty] public partial string InfoReleves { get; set; } = "";

    public bool ModeSalaries => Proprietaire == "Bulletins";

    /// <summary>Rien à rapprocher dans la sorte choisie.</summary>
    public string AvisFiches => Fiches.Count == 0 ? T.RMV_RienARapprocher : "";

    /// <summary>L'en-tête de la colonne du tiers des fiches.</summary>
    public string ColonneTiers => Proprietaire switch
    {
        "Factures clients" => T.Commun_Client,
        "Bulletins" => T.Rapp_Salarie,
        "Compte courant" => T.CC_Contrepartie,
        "Impôts et taxes" => T.Ipt_Organisme,
        _ => T.Commun_Fournisseur,
    };

    /// <summary>L'en-tête de la colonne du tiers deviné des lignes du relevé.</summary>
    public string ColonneDevine => Proprietaire switch
    {
        "Factures clients" => T.RMV_ClientDevine,
        "Bulletins" => T.RMV_SalarieDevine,
        _ => T.RMV_FournisseurDevine,
    };

    private string NomTous => Proprietaire switch
    {
        "Factures clients" => T.RMV_TousClients,
        "Bulletins" => T.RMV_TousSalaries,
        "Compte courant" => T.RMV_ToutesLignesCompteCourant,
        "Impôts et taxes" => T.RMV_TousImpots,
        _ => T.RMV_TousFournisseurs,
    };

    private Sens SensListe => Proprietaire == "Factures clients" ? Sens.Client : Sens.Fournisseur;

    partial void OnProprietaireChanged(string value)
    {
        // Ticks of another kind of record mean nothing here.
        fichesCochees.Clear();
        relevesCoches.Clear();
        enReconstruction = true;
        FiltreFournisseur = null;
        enReconstruction = false;
        OnPropertyChanged(nameof(ModeSalaries));
        OnPropertyChanged(nameof(ColonneTiers));
        OnPropertyChanged(nameof(ColonneDevine));
        Reconstruire();
    }

    partial void OnFiltreFournisseurChanged(ChoixProprietaire? value) { if (!enReconstruction) Reconstruire(); }
    partial void OnFiltreChanged(string value) => Reconstruire();
    partial void OnTousRelevesChanged(bool value) => Reconstruire();

    private void Reconstruire()
    {
        if (ListesAReconstruire is { } e) e();
        else Rafraichir();
    }

    /// <summary>Les fiches de la sorte choisie.</summary>
    private IEnumerable<object> FichesDuGenre() => Proprietaire switch
    {
        "Factures clients" => Donnees.Documents.Where(d => d.Type == TypeDocument.Facture && d.Sens == Sens.Client && !d.Provisoire),
        "Bulletins" => Donnees.Bulletins,
        "Compte courant" => Donnees.ComptesCourants.Where(l => !l.Report),
        "Impôts et taxes" => Donnees.Impots,
        _ => Donnees.Documents.Where(d => d.Type == TypeDocument.Facture && d.Sens == Sens.Fournisseur && !d.Provisoire)
            .Cast<object>().Concat(Donnees.Commandes),
    };

    private static bool Contient(string texte, string cherche) => texte.Contains(cherche, StringComparison.CurrentCultureIgnoreCase);

    public override void Rafraichir()
    {
        enReconstruction = true;
        try
        {
            var lignes = FichesDuGenre().Select(Decrire).Where(a => Math.Abs(LigneFiche.AFaire(a)) > 0.005m)
                .Select(a => new LigneFiche(a, fichesCochees.ContainsKey(a.Fiche), Cocher))
                .OrderBy(l => l.Date).ThenBy(l => l.Tiers, StringComparer.CurrentCultureIgnoreCase).ToList();
            // A record or a bank line reconciled in the meantime loses its tick; one the filters
            // only hide keeps it.
            foreach (var fiche in fichesCochees.Keys.Except(lignes.Select(l => l.Fiche)).ToList()) fichesCochees.Remove(fiche);
            relevesCoches.RemoveWhere(m => m.ResteAAffecter <= 0.005m);
            var tous = new ChoixProprietaire(NomTous, null, null, SensListe);
            ChoixProprietaires = [tous, .. lignes
                .Select(l => new ChoixProprietaire(l.Tiers, l.Proprietaire.TiersId, l.Proprietaire.SalarieId, SensListe))
                .Distinct().OrderBy(c => c.Nom, StringComparer.CurrentCultureIgnoreCase)];
            if (FiltreFournisseur is not { } choisi || !ChoixProprietaires.Contains(choisi)) FiltreFournisseur = tous;
            var proprietaire = FiltreFournisseur == tous ? null : FiltreFournisseur;
            Fiches = lignes.Where(l => proprietaire is null || Appartient(l, proprietaire))
                .Where(l => Filtre == "" || Contient(l.Tiers, Filtre) || Contient(l.Numero, Filtre)
                            || Contient(l.Type, Filtre) || Contient(l.NumeroGestor, Filtre))
                .ToList();
            // The owner of a bank line is guessed among the owners of the records of this kind.
            Releves = LignesDuReleve(proprietaire,
                [.. lignes.Select(l => l.Proprietaire.TiersId).OfType<int>().Distinct().Select(Donnees.Tiers).OfType<Tiers>()],
                [.. lignes.Select(l => l.Proprietaire.SalarieId).OfType<int>().Distinct().Select(Donnees.Salarie).OfType<Salarie>()]);
        }
        finally { enReconstruction = false; }
        TitreFiches = T.Grille_ARapprocher;
        TitreReleves = TousReleves ? T.Grille_TousMouvements : T.Grille_MouvementsProposes;
        var dates = Donnees.Mouvements.Select(m => m.Date).OfType<DateTime>().ToList();
        InfoReleves = dates.Count == 0 ? ""
            : $"{Langues.Deux(T.Rapp_DatesReleves)}{Impression.Date(dates.Min())} – {Impression.Date(dates.Max())}";
        OnPropertyChanged(nameof(AvisFiches));
        OnPropertyChanged(nameof(Instruction));
        base.Rafraichir();
    }

    /// <summary>La fiche est au tiers, au salarié ou, sans eux, au nom choisi.</summary>
    private static bool Appartient(LigneFiche l, ChoixProprietaire p) =>
        p.TiersId is int t ? l.Proprietaire.TiersId == t
        : p.SalarieId is int s ? l.Proprietaire.SalarieId == s
        : l.Tiers == p.Nom;

    /// <summary>
    /// Les lignes libres du relevé (ni rapprochées en entier, ni classées autrement qu'à réclamer),
    /// avec leur tiers (ou salarié) deviné parmi ceux donnés. Sauf <see cref="TousReleves"/>,
    /// seules restent celles qui vont dans le sens d'une fiche affichée et, pour un propriétaire
    /// choisi, celles qui sont à son nom.
    /// </summary>
    private List<LigneReleve> LignesDuReleve(ChoixProprietaire? proprietaire, List<Tiers> tiers, List<Salarie> salaries)
    {
        // A record with something left pays in its own direction; a credit note is refunded the
        // other way.
        var sens = Fiches.Select(l => l.Reste >= 0 ? l.Sens : l.Sens == Sens.Client ? Sens.Fournisseur : Sens.Client).ToHashSet();
        var appris = RapprochementBancaire.Appris(Donnees.Mouvements, Donnees.Reglements);
        string Devine(MouvementBancaire m)
        {
            if (ModeSalaries)
            {
                var noms = salaries.Where(s => RapprochementBancaire.Expliquer(m, s.Nom, 0, new(), []).MotsNom.Count > 0).ToList();
                return noms.Count == 1 ? noms[0].ToString() : "";
            }
            if (Donnees.Tiers(m.TiersId ?? 0) is { } note) return note.ToString();
            return RapprochementBancaire.Fournisseur(m, tiers, appris)?.ToString() ?? "";
        }
        return Donnees.Mouvements
            .Where(m => m.Date != null && m.ResteAAffecter > 0.005m
                        && (m.Classement == "" || m.Classement == MouvementBancaire.AReclamer)
                        && (TousReleves || sens.Contains(m.Sens)))
            .Where(m => Filtre == "" || Contient(m.Libelle, Filtre) || Contient(m.Compte, Filtre) || Contient(m.ReferenceGestor, Filtre))
            .OrderByDescending(m => m.Date).ThenBy(m => m.Id)
            .Select(m => new LigneReleve(m, Devine(m), relevesCoches.Contains(m), Cocher))
            .Where(l => TousReleves || proprietaire is null || l.FournisseurDevine == proprietaire.Nom
                        || proprietaire.TiersId is int t && l.Mouvement.TiersId == t)
            .ToList();
    }

    private void Cocher(LigneFiche ligne, bool coche)
    {
        if (coche) fichesCochees[ligne.Fiche] = ligne;
        else fichesCochees.Remove(ligne.Fiche);
        OnPropertyChanged(nameof(Instruction));
    }

    private void Cocher(LigneReleve ligne, bool coche)
    {
        if (coche) relevesCoches.Add(ligne.Mouvement);
        else relevesCoches.Remove(ligne.Mouvement);
        OnPropertyChanged(nameof(Instruction));
    }

    /// <summary>
    /// Ce qu'il reste à faire : cocher, ou les totaux cochés des deux côtés et leur écart. Les
    /// montants se lisent comme l'argent qui sort (qui entre pour les factures des clients).
    /// </summary>
    public string Instruction
    {
        get
        {
            if (fichesCochees.Count == 0 && relevesCoches.Count == 0) return T.RMV_CocherUn;
            decimal signe = SensListe == Sens.Fournisseur ? 1 : -1;
            decimal fiches = signe * fichesCochees.Values.Sum(l => LigneFiche.AFaire(Decrire(l.Fiche)) * (l.Sens == Sens.Fournisseur ? 1 : -1));
            decimal releves = signe * relevesCoches.Sum(m => -m.ResteSigne);
            return $"{Langues.Deux(T.Rapp_FichesARapprocher)}{Impression.Euro(fiches)} · "
                   + $"{Langues.Deux(T.Rapp_ResteAAffecter)}{Impression.Euro(releves)} · "
                   + $"{Langues.Deux(T.RMV_Reste)}{Impression.Euro(fiches - releves)}";
        }
    }

    /// <summary>
    /// Rapproche les fiches cochées (les plus anciennes d'abord) avec les lignes cochées du relevé :
    /// leurs règlements en attente sont pointés, le reste devient des règlements neufs ; tout
    /// s'enregistre ensemble, puis les coches tombent.
    /// </summary>
    public async void Actualiser()
    {
        if (!PeutEcrire) return;
        if (fichesCochees.Count == 0 || relevesCoches.Count == 0)
        {
            await Fenetres.Informer(T.RMV_CocherUn);
            return;
        }
        var fiches = fichesCochees.Keys.Select(Decrire).OrderBy(a => a.Date).ToList();
        var parts = Repartir(fiches, relevesCoches.OrderBy(m => m.Date).Select(m => (m, m.ResteAAffecter)));
        if (parts.Count == 0)
        {
            await Fenetres.Informer(T.RMV_MemeSens);
            return;
        }
        if (!Donnees.EnregistrerOuAnnuler([.. parts.Select(p => p.Fiche.Fiche).Distinct(), .. Appliquer(parts)]))
            return;
        fichesCochees.Clear();
        relevesCoches.Clear();
        Donnees.Signaler();
    }

    /// <summary>Le rapprochement automatique, sur les lignes du relevé affichées.</summary>
    public async void ModifierEnAutoFiches()
    {
        if (!PeutEcrire) return;
        await RapprochementBancaire.Automatique(null, null, Releves.Select(l => l.Mouvement).ToList());
    }

    public void ToutDecocher()
    {
        fichesCochees.Clear();
        relevesCoches.Clear();
        foreach (var l in Fiches) l.Coche = false;
        foreach (var l in Releves) l.Coche = false;
        OnPropertyChanged(nameof(Instruction));
    }

    /// <summary>
    /// Le clic droit d'une fiche : rattacher une facture d'un fournisseur à une de ses commandes
    /// affichées (ses acomptes passent alors sur la facture), ou une commande à une de ses factures.
    /// </summary>
    public IEnumerable<(string Libelle, Action Action)> Rattachements(LigneFiche ligne) => ligne.Fiche switch
    {
        Document { Sens: Sens.Fournisseur, Type: TypeDocument.Facture } f when f.CommandeIds.Count == 0 =>
            Fiches.Select(l => l.Fiche).OfType<Commande>().Where(c => c.TiersId == f.TiersId)
                .Select(c => (Langues.Deux(T.Doc_CommandeALier) + c.Numero, (Action)(() => Rattacher(f, c)))),
        Commande c => Fiches.Select(l => l.Fiche).OfType<Document>()
            .Where(f => f is { Sens: Sens.Fournisseur, Type: TypeDocument.Facture } && f.CommandeIds.Count == 0 && f.TiersId == c.TiersId)
            .Select(f => (Langues.Deux(T.Doc_FactureARattacher) + f.Numero, (Action)(() => Rattacher(f, c)))),
        _ => [],
    };

    /// <summary>Le lien vit côté facture ; refusé à l'enregistrement, il est retiré.</summary>
    private static void Rattacher(Document facture, Commande commande)
    {
        facture.CommandeIds.Add(commande.Id);
        if (Donnees.EnregistrerOuAnnuler(facture)) Donnees.Signaler();
        else facture.CommandeIds.Remove(commande.Id);
    }

    /// <summary>Pourquoi la ligne du relevé est tenue pour ce tiers ; une note ou un libellé retirés
    /// depuis la feuille reconstruisent les listes.</summary>
    public async void Expliquer(LigneReleve ligne)
    {
        var m = ligne.Mouvement;
        var tiers = Donnees.Tiers(m.TiersId ?? 0) ?? RapprochementBancaire.Fournisseur(m, Donnees.TiersDuSens(m.Sens));
        bool montantJuste = tiers != null && Fiches.Any(l => l.Proprietaire.TiersId == tiers.Id
                                                             && Math.Abs(Math.Abs(l.Reste) - m.ResteAAffecter) < 0.005m);
        var pourquoi = new PourquoiReleveViewModel(m, tiers, montantJuste);
        await Fenetres.Expliquer(pourquoi);
        if (pourquoi.Change) Reconstruire();
    }

    protected override string HtmlImpression() =>
        $"<h1>{Impression.E($"{T.RMV_Imprime} — {Langues.Affichage(Proprietaire)}")}</h1>"
        + $"<h2>{Impression.E(TitreFiches)}</h2>"
        + Impression.Tableau([T.Commun_Type, ColonneTiers, T.Commun_Numero, T.Commun_Date, T.Rapp_ARapprocher],
            Fiches.Select(l => new[] { Impression.E(l.Type), Impression.E(l.Tiers), Impression.E(l.Numero),
                Impression.Date(l.Date), Impression.Euro(l.Reste) }))
        + $"<h2>{Impression.E(TitreReleves)}</h2>"
        + Impression.Tableau([T.Commun_Date, T.Banque_Libelle, T.Commun_Montant, T.Rapp_ResteAAffecter, ColonneDevine],
            Releves.Select(l => new[] { Impression.Date(l.Mouvement.Date), Impression.E(l.Mouvement.Libelle),
                Impression.Euro(l.Mouvement.Montant), Impression.Euro(l.ResteSigne), Impression.E(l.FournisseurDevine) }));
}
