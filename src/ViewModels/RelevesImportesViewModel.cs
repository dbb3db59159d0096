/*
 * Builds a read-only list of imported PDF statements by grouping bank movements on their PDF
 * statement id, filtering by type and a global search, and printing the result as an HTML table.
 * Changing Type or Recherche reruns Rafraichir, which rebuilds the list and restores the previous
 * selection by Id. The distribution view model listens to each line's PropertyChanged, so any
 * edited amount recomputes Total and Erreur; PeutValider is true only while Erreur is empty.
 */
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.ViewModels;

/// <summary>
/// Un relevé PDF importé : les pointages réalisés par son import, regroupés par document.
/// </summary>
public sealed record ReleveImporte(int Id, string Fichier, string Compte, bool Carte,
    DateTime? Debut, DateTime? Fin, List<MouvementBancaire> Mouvements, List<MouvementBancaire> Trouvees)
{
    public string Type => Carte ? T.Rimp_Carte : T.Rimp_Banque;
    public int NombreLignes => Mouvements.Count;

    /// <summary>Montant total porté par les lignes du document.</summary>
    public decimal Total => Mouvements.Sum(m => m.Montant);
}

/// <summary>Vue consultative des relevés de banque et de carte importés en PDF.</summary>
public partial class RelevesImportesViewModel : ViewModelBase
{
    private const string Tous = "Tous";

    public string[] Types { get; } = { Tous, "Banque", "Carte" };

    [ObservableProperty] private string _type = Tous;
    [ObservableProperty] private string _recherche = "";
    [ObservableProperty] private List<ReleveImporte> _releves = new();
    [ObservableProperty] private ReleveImporte? _selection;
    [ObservableProperty] private string _resume = "";

    public override string Titre => T.Rimp_Titre;
    public override string CleOnglet => "banque.relevesimportes";
    public override IEnumerable<string> Filtres => new[] { nameof(Type) };

    partial void OnTypeChanged(string value) => Rafraichir();
    partial void OnRechercheChanged(string value) => Rafraichir();

    public override void Rafraichir()
    {
        // The list is rebuilt with new records, so the selection is restored by Id afterwards; it
        // becomes null if that statement is filtered out.
        var choisi = Selection?.Id;
        var noms = Stockage.RelevesPdf(Donnees.SocieteId);
        // Only movements with a RelevePdfId are kept, so every group has at least one line and
        // lignes[0] always exists.
        Releves = Donnees.Mouvements.Where(m => m.RelevePdfId != null)
            .GroupBy(m => m.RelevePdfId!.Value)
            .Select(g =>
            {
                // Compte and EstCarte come from the first line in this date-then-Id order.
                var lignes = g.OrderBy(m => m.Date).ThenBy(m => m.Id).ToList();
                // The file name falls back to "releve-{id}.pdf" when storage has no name for the
                // id. Trouvees holds only the lines matching the search, and a statement is
                // dropped when it has none. "Carte" keeps card statements and "Banque" keeps the
                // others. Statements with the latest Fin come first; a null Fin sorts last.
                return new ReleveImporte(
                    g.Key,
                    noms.GetValueOrDefault(g.Key, $"releve-{g.Key}.pdf"),
                    lignes[0].Compte,
                    lignes[0].EstCarte,
                    g.Min(m => m.Date),
                    g.Max(m => m.Date),
                    lignes,
                    lignes.Where(m => RechercheGlobale.Correspond(Recherche, m.Date, [m.Montant],
                        m.Libelle, m.Reference, m.ReferenceGestor)).ToList());
            })
            .Where(r => (Type == Tous || r.Carte == (Type == "Carte")) && r.Trouvees.Count > 0)
            .OrderByDescending(r => r.Fin ?? DateTime.MinValue).ThenBy(r => r.Compte).ToList();
        Selection = Releves.FirstOrDefault(r => r.Id == choisi);
        Resume = Langues.F(T.Rimp_Resume, Releves.Count);
        // The base refresh runs only after Releves, Selection and Resume are set.
        base.Rafraichir();
    }

    /// <summary>
    /// Text values are escaped with Impression.E. Each row shows the line count and total of all of
    /// the statement's lines, not just the search matches.
    /// </summary>
    protected override string HtmlImpression() =>
        $"<h1>{Impression.E(Titre)}</h1><p class=discret>{Impression.Date(DateTime.Today)} — {Impression.E(Resume)}</p>" +
        Impression.Tableau(new[] { T.Commun_Type, T.Rimp_Compte, T.Iem_Fichier, T.Rimp_Debut, T.Rimp_Fin, T.Rimp_Lignes, T.Commun_Montant },
            Releves.Select(r => new[] { Impression.E(r.Type), Impression.E(r.Compte), Impression.E(r.Fichier),
                Impression.Date(r.Debut), Impression.Date(r.Fin), r.NombreLignes.ToString(), Impression.Euro(r.Total) }));
}

/// <summary>
/// Une ligne du tableau de répartition : une fiche de suivi avec le montant attendu.
/// L'utilisateur peut redistribuer : le montant est modifiable, le reste se recalcule, et il ne
/// peut pas valider si le total dépasse le disponible, si une part dépasse son attendu ou si une part est négative.
/// </summary>
public partial class LigneRepartition : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    public LigneRepartition(object fiche, string texte, decimal attendu, decimal propose)
    {
        // Assigning the field directly sets the proposed amount without raising a change
        // notification.
        Fiche = fiche; Texte = texte; Attendu = attendu; _montant = propose;
    }

    public object Fiche { get; }
    public string Texte { get; }
    public decimal Attendu { get; }
    /// <summary>
    /// Each change raises PropertyChanged, which RepartitionViewModel uses to recompute.
    /// </summary>
    [ObservableProperty] private decimal _montant;
}

public partial class RepartitionViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    public IReadOnlyList<LigneRepartition> Lignes { get; }
    public decimal Disponible { get; }
    [ObservableProperty] private decimal _total;
    /// <summary>
    /// Erreur is the only input to PeutValider, so it notifies that property as well.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(PeutValider))] private string _erreur = "";

    public decimal ResteSurReleves => Disponible - Total;
    public bool PeutValider => Erreur == "";

    public string Bilan => Langues.F(T.Div_Reparti, Impression.Euro(Total), Impression.Euro(Disponible), Impression.Euro(ResteSurReleves));

    /// <summary>
    /// ToDictionary throws on a duplicate key, so every line's Fiche must be distinct.
    /// </summary>
    public IReadOnlyDictionary<object, decimal> Montants =>
        Lignes.ToDictionary(l => l.Fiche, l => l.Montant);

    public RepartitionViewModel(IEnumerable<LigneRepartition> lignes, decimal disponible)
    {
        // The lines are copied once, and only these lines are subscribed to.
        Lignes = [.. lignes];
        Disponible = disponible;
        foreach (var l in Lignes) l.PropertyChanged += Recalculer;
        // This first call sets Total and Erreur from the proposed amounts; both arguments are
        // ignored.
        Recalculer(null, null!);
    }

    private void Recalculer(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        Total = Lignes.Sum(l => l.Montant);
        var negative = Lignes.FirstOrDefault(l => l.Montant < 0);
        var surplus = Lignes.FirstOrDefault(l => l.Montant > l.Attendu);
        // Only the first failing rule is reported: a negative amount first, then an amount above
        // its expected value, then an excess total. With Disponible 100 and amounts 60 and 50,
        // each expecting 60, the total of 110 gives the total-exceeded message.
        Erreur = negative is not null ? Langues.F(T.Div_Negatif, negative.Texte)
            : surplus is not null ? Langues.F(T.Div_Depasse, surplus.Texte, Impression.Euro(surplus.Montant), Impression.Euro(surplus.Attendu))
            : Total > Disponible ? Langues.F(T.Div_TotalDepasse, Impression.Euro(Total), Impression.Euro(Disponible))
            : "";
        // ResteSurReleves and Bilan are computed from Total, so their change is announced by hand.
        OnPropertyChanged(nameof(ResteSurReleves));
        OnPropertyChanged(nameof(Bilan));
    }
}
