using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Avalonia.Collections;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.ViewModels;

public partial class RechercheViewModel : ViewModelBase
{
    /// <summary>Au-dessous, on ne lance pas la recherche : une lettre
    /// couvrait tout, et chaque frappe repartait sur « PROPRIO », « BOULOGNE »…</summary>
    public const int Minimum = 2;

    [ObservableProperty]
    private string _recherche = "";

    [ObservableProperty, NotifyPropertyChangedFor(nameof(AvecResultats))]
    private IReadOnlyList<ResultatRecherche> _trouves = [];

    public bool AvecResultats => Trouves.Count > 0;

    [ObservableProperty]
    private DataGridCollectionView _resultats = new(System.Array.Empty<ResultatRecherche>());

    public string Resume => Recherche.Trim().Length < Minimum
        ? T.Rch_Taper
        : Trouves.Count == 0 ? T.Rch_Aucun : Langues.F(T.Rch_Resume, Trouves.Count);

    public override string Titre => T.Shell_Rechercher;
    public override string CleOnglet => "recherche";
    public override IEnumerable<string> Filtres => ["Recherche"];

    // Le résultat déjà reçu suffit : inutile de relancer la requête.
    public override System.Func<object, bool> Portee => fiche => Trouves.Any(r => r.Fiche == fiche);

    /// <summary>
    /// Every keystroke refreshes; below Minimum this only clears the results.
    /// </summary>
    partial void OnRechercheChanged(string value) => Rafraichir();

    public override void Rafraichir()
    {
        // Fewer than Minimum non-blank characters gives an empty list without querying; "a" or " b
        // " stays empty, "ab" searches with the untrimmed text.
        Trouves = Recherche.Trim().Length < Minimum
            ? []
            : RechercheGlobale.Chercher(Recherche);
        // The view is rebuilt from the new list on every refresh, grouped by Groupe, so the grid
        // never shows rows from an earlier query.
        Resultats = new DataGridCollectionView(Trouves) { GroupDescriptions = { new DataGridPathGroupDescription("Groupe") } };
        // Resume is computed from Recherche and Trouves, so it must be notified by hand once
        // Trouves is set.
        OnPropertyChanged(nameof(Resume));
        base.Rafraichir();
    }

    // Ce qu'on a cherché porte la page : un titre sans ce qui a été tapé ne dit rien.
    protected override string HtmlImpression() =>
        $"<h1>{Impression.E(Titre)} : « {Impression.E(Recherche)} »</h1>" +
        $"<p class=discret>{Impression.Date(System.DateTime.Today)} — {Impression.E(Resume)}</p>" +
        Impression.Tableau(
            [T.Commun_Type, T.Commun_Nom, T.Rch_Detail, T.Commun_Date, T.Commun_Montant],
            Trouves.Select(r => new[]
            {
                Impression.E(r.Groupe), Impression.E(r.Titre), Impression.E(r.Detail),
                Impression.Date(r.Date), r.Montant is decimal m ? Impression.Euro(m) : ""
            }));

    /// <summary>Un mouvement se présente sur la fiche qui le porte ; un document
    /// ouvre sa fenêtre, dont la portée suffit à l'y retrouver.</summary>
    public void Ouvrir(ResultatRecherche r)
    {
        // Anything other than a bank movement opens directly, with Portee selecting its records
        // among the results.
        if (r.Fiche is not MouvementBancaire m) { Fenetres.Ouvrir(r.Fiche, Portee); return; }
        var fiche = DepenseReleve.De(m).FirstOrDefault();
        // A movement tied to an expense opens that expense's record; only when none exists does it
        // fall back to the statement.
        if (fiche is not null) { Fenetres.Ouvrir(fiche.Fiche); return; }
        Fenetres.VoirSurReleve(m);
    }
}
