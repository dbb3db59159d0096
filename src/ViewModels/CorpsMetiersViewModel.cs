namespace DalsaLix.ViewModels;

using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

   // ── Corps de métier / fonction ────────────────────────────────────────────────

  /// <summary>Liste des corps de métier — le registre.</summary>
public partial class CorpsMetiersViewModel : ViewModelBase
{
   /// <summary>La liste, déjà filtrée.</summary>
    [ObservableProperty]
    private List<CorpsMetier> corpsMetiers = new();

   /// <summary>La ligne choisie — c'est elle que [Supprimer] vise.</summary>
    [ObservableProperty]
    private CorpsMetier? selection;

   /// <summary>Le filtre, posé en liaison.</summary>
    [ObservableProperty]
    private string recherche = "";

    /// <summary>
    /// Delete targets the chosen row, so with no row selected there is nothing to delete.
    /// </summary>
    protected override object? ASupprimer
        => Selection;

    public override string Titre => T.Tit_CorpsMetiers;

   /// <summary>Le filtre a changé : la liste est refaite.</summary>
    partial void OnRechercheChanged(string value) => Rafraichir();

   /// <summary>
   ///  On refait la liste, filtrée par le mot du filtre.
   ///  <para>Triée sur le nom.</para>
   /// </summary>
   public override void Rafraichir()
   {
      // The filter only checks the name, and sorting happens after filtering, so the printed table
      // keeps the same order as the list.
      CorpsMetiers = Donnees.CorpsMetiers
         .Where(x => ListesViewModel.Correspond(Recherche, new[] { x.Nom }))
         .OrderBy(x => x.Nom)
         .ToList();
      // The base refresh runs only after the list has been rebuilt.
      base.Rafraichir();
   }

   /// <summary>On fabrique un corps de métier neuf et on l'ouvre.</summary>
   [RelayCommand]
   private void Nouveau()
      => Fenetres.Ouvrir(Donnees.NouveauCorpsMetier());

   /// <summary>
   /// Every name goes through Impression.E before it enters the HTML, and the printed table holds
   /// exactly the rows left by the filter.
   /// </summary>
   protected override string HtmlImpression()
      => $"<h1>{T.Tit_CorpsMetiers}</h1><p class=discret>{Impression.Date(DateTime.Today)}</p>"
         + Impression.Tableau(
            new[] { T.Commun_Nom },
            CorpsMetiers.Select(x => new[] { Impression.E(x.Nom) }));
}

   // ── Une fiche de corps de métier ──────────────────────────────────────────────

public class CorpsMetierViewModel : ViewModelBase
{
    public CorpsMetierViewModel(CorpsMetier corps) => Corps = corps;

    public CorpsMetier Corps { get; }

   public override object Element     => Corps;

   protected override object NouvelleFiche()
      => Donnees.NouveauCorpsMetier();

    protected override Task<bool> PeutEnregistrer()
    {
        // The name is trimmed before saving, and the change is raised on Corps so the bound fields
        // show the trimmed text.
        Corps.Nom = Corps.Nom.Trim();
        OnPropertyChanged(nameof(Corps));
        // This check never refuses a save.
        return Task.FromResult(true);
    }

   public override string Titre => Langues.F(T.Tit_CorpsMetier, Corps);

   protected override string HtmlImpression()
      => $"<h1>{Impression.E(Corps.ToString())}</h1><p class=discret>{Langues.F(T.Imp_FicheCorpsMetier, Impression.Date(DateTime.Today))}</p>";
}
