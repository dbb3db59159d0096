using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using DalsaLix.Models;
using DalsaLix.Services;
namespace DalsaLix.ViewModels;
/// <summary>Vue d'une catégorie : ses dépenses par année (commandes + factures),
/// ses fournisseurs et ses documents.</summary>
public partial class CategorieViewModel : ViewModelBase
{
    public CategorieViewModel(Categorie categorie) => Categorie = categorie;
    public Categorie Categorie { get; }
    public override object? Element => Categorie;
    protected override object NouvelleFiche() => Donnees.NouvelleCategorie();
    /// <summary>Années où il existe une dépense (commande ou facture).</summary>
    [ObservableProperty] private List<int> _annees = new();
    /// <summary>Année affichée pour le bilan des dépenses.</summary>
    [ObservableProperty] private int _annee = DateTime.Today.Year;
    /// <summary>Bilan : HT et TTC des commandes et des factures, pour l'année choisie.</summary>
    [ObservableProperty] private List<LigneDepenses> _depenses = new();
    /// <summary>Les fournisseurs de la catégorie.</summary>
    [ObservableProperty] private List<Tiers> _fournisseurs = new();
    /// <summary>Les commandes de la catégorie.</summary>
    [ObservableProperty] private List<Commande> _commandes = new();
    /// <summary>Les factures contribuant à la catégorie.</summary>
    [ObservableProperty] private List<Document> _factures = new();
    protected override Task<bool> PeutEnregistrer()
    {
        // Trimmed before saving so surrounding spaces never reach the stored name; the explicit
        // notification makes the view show the trimmed value.
        Categorie.Nom = Categorie.Nom.Trim();
        OnPropertyChanged(nameof(Categorie));
        return Task.FromResult(true);
    }
    public override string Titre => Langues.F(T.Tit_Categorie, Categorie);
    public string TitreDepenses => Langues.F(T.Grille_DepensesAnnee, Annee);
    public override void Rafraichir()
    {
        var annees = Services.Depenses.Annees(Donnees.Commandes, Donnees.Documents);
        // Replaced only when the set of years actually differs, so an unchanged list keeps its
        // identity and the year picker is not rebuilt on every refresh.
        if (!annees.SequenceEqual(Annees)) Annees = annees;
        // The two rows cover orders and invoices separately; their totals are shown side by side
        // and never summed here.
        var d = Services.Depenses.ParAnnee(Categorie.Id, Annee, Donnees.Commandes, Donnees.Documents);
        Depenses = [
            new LigneDepenses(T.Cat_Commande, d.CommandeHT, d.CommandeTTC),
            new LigneDepenses(T.Cat_Facture, d.FactureHT, d.FactureTTC)];
        // Suppliers are sorted by their display text so the list reads alphabetically as shown.
        Fournisseurs = [.. Donnees.TousLesTiers.Where(t => t.CategorieId == Categorie.Id).OrderBy(t => t.ToString())];
        Commandes = [.. Donnees.Commandes.Where(c => c.CategorieId == Categorie.Id).OrderByDescending(c => c.Numero)];
        // Une facture peut se rattacher à plusieurs catégories : on retient
        // celles dont une part revient à cette catégorie.
        Factures = [.. Donnees.Documents
            .Where(f => f.Type == TypeDocument.Facture && f.Sens == Sens.Fournisseur
                && Services.Depenses.PartsParCategorie(f, Services.Depenses.CategorieDeCommande(f, Donnees.Commandes))
                    .Any(p => p.Item1 == Categorie.Id))
            .OrderByDescending(f => f.Date)];
        // Called last so the base refresh sees the lists already rebuilt.
        base.Rafraichir();
    }
    /// <summary>Une ligne du bilan des dépenses : libellé et montants HT/TTC.</summary>
    public record LigneDepenses(string Libelle, decimal HT, decimal TTC);
    // Rafraîchir le bilan quand l'année affichée change.
    partial void OnAnneeChanged(int value) { OnPropertyChanged(nameof(TitreDepenses)); Rafraichir(); }
    /// <summary>
    /// Category name and labels go through Impression.E before entering the HTML; the table uses
    /// the rows already computed by Rafraichir, so it reflects the year on screen.
    /// </summary>
    protected override string HtmlImpression() => $"""
        <h1>{Impression.E(Categorie.ToString())}</h1><p class=discret>{Langues.F(T.Imp_FicheCategorie, Impression.Date(DateTime.Today))}</p>
        <h2>{Langues.F(T.Imp_DepensesAnnee, Annee)}</h2>{Impression.Tableau(["", T.Tab_HT, T.Tab_TTC],
            Depenses.Select(l => new[] { Impression.E(l.Libelle), Impression.Euro(l.HT), Impression.Euro(l.TTC) }))}
        """;
}
