/*
 * Collects the fields of one budget line for a chantier and builds a PosteBudget from them. The
 * constructor puts a synthetic Id 0 entry before the shared categories, which are sorted by name
 * ignoring case, and Id 0 always becomes a null category id. Choisir preselects the category given
 * at construction. Creer does the same when no category is selected, then fills a line obtained
 * from Donnees.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

public partial class SaisieBudgetViewModel : ObservableObject
{
    private readonly int chantierId;
    private readonly int? categorieId;
    public SaisieBudgetViewModel(int chantierId, bool initial, int? categorieId)
    { this.chantierId = chantierId; this.categorieId = categorieId; Initial = initial; List<Categorie> categories = new List<Categorie>{new Categorie{Id=0,Nom="Sans catégorie"}}; categories.AddRange(Donnees.Categories.OrderBy(c => c.Nom, StringComparer.CurrentCultureIgnoreCase)); Categories = categories; date = DateTime.Today; raison = ""; }
    public bool Initial { get; }
    public List<Categorie> Categories { get; }
    [ObservableProperty] private Categorie categorie;
    [ObservableProperty] private decimal montant;
    [ObservableProperty] private DateTime? date;
    [ObservableProperty] private string raison;
    public string Aide => Initial ? T.Bud_AideInitial : T.Bud_AideCorrection;
    /// <summary>
    /// With no selection, it uses the constructor's category, or else the first entry; so an
    /// unknown categorieId yields null.
    /// </summary>
    public int? IdCategorie { get { int id = (Categorie ?? Categories.FirstOrDefault(c => c.Id == (categorieId ?? 0)) ?? Categories[0]).Id; return id == 0 ? null : id; } }
    public SaisieBudgetViewModel Choisir() { Categorie = Categories.FirstOrDefault(c => c.Id == (categorieId ?? 0)) ?? Categories[0]; return this; }
    public PosteBudget Creer()
    { if (Categorie is null) { Categorie = Categories.FirstOrDefault(c => c.Id == (categorieId ?? 0)) ?? Categories[0]; } PosteBudget poste = Donnees.NouvelleLigneBudget(chantierId, Initial); poste.CategorieId = Categorie.Id == 0 ? null : Categorie.Id; poste.Montant = Montant; poste.Date = Date ?? DateTime.Today; poste.Raison = Raison.Trim(); return poste; }
}
