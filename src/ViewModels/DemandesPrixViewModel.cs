/*
 * Lists price requests filtered by a chosen trade and a search text, newest first. The trade
 * choices are an "all" entry with Id 0 followed by the trades from Donnees, sorted by name.
 * Changing either the search or the chosen trade calls Rafraichir. Rafraichir first rebuilds the
 * choices if the trades changed, then refilters Demandes, and then runs the base refresh. The
 * printed HTML renders the rows currently in Demandes under the grid title.
 */
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>Ecran des demandes de prix, avec le choix du corps de metier (depuis sa base).</summary>
public partial class DemandesPrixViewModel : ViewModelBase
{
    /// <summary>Choix "Tous" figurant en tete de la liste des corps de metier.</summary>
    private static CorpsMetier Tous => new() { Id = 0, Nom = T.Dp_TousCorps };

    [ObservableProperty] private List<DemandePrix> _demandes = [];
    [ObservableProperty] private DemandePrix? _selection;
    [ObservableProperty] private string _recherche = "";
    [ObservableProperty] private List<CorpsMetier> _choixCorps = [];

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TitreGrille))]
    private CorpsMetier? _corpsChoisi;

    public DemandesPrixViewModel()
    {
        ChoixCorps = [Tous, .. Donnees.CorpsMetiers.OrderBy(c => c.Nom)];
        // Setting the choice fires OnCorpsChoisiChanged, so Rafraichir fills the grid without a
        // separate call.
        CorpsChoisi = ChoixCorps[0];
    }

    public override string Titre => T.Dp_Pluriel;

    public override string TitreGrille => CorpsChoisi is { Id: not 0 } c
        ? Langues.F(T.Dp_TitreFiltre, c.Nom)
        : T.Grille_DemandesPrixToutes;

    public override void Rafraichir()
    {
        List<CorpsMetier> corps = [.. Donnees.CorpsMetiers.OrderBy(c => c.Nom)];
        // The choices are rebuilt only when the sorted trades differ from those after the leading
        // "all" entry, so an unchanged list keeps the current selection object.
        if (!corps.SequenceEqual(ChoixCorps.Skip(1)))
        {
            int id = CorpsChoisi?.Id ?? 0;
            // This reuses the existing "all" entry instead of reading Tous, which builds a new
            // object on every read.
            ChoixCorps = [ChoixCorps[0], .. corps];
            // The previous choice is restored by Id; if that trade no longer exists, the "all"
            // entry is chosen.
            CorpsChoisi = ChoixCorps.FirstOrDefault(c => c.Id == id) ?? ChoixCorps[0];
        }

        int filtre = CorpsChoisi?.Id ?? 0;
        // An Id of 0 disables the trade filter; undated requests sort last via DateTime.MinValue,
        // and ties are broken by the higher Id first.
        Demandes = [.. Donnees.DemandesPrix
            .Where(d => (filtre == 0 || d.CorpsMetierId == filtre)
                        && ListesViewModel.Correspond(Recherche, d.NomCorpsMetier, d.NomFournisseur, d.TelephoneFournisseur,
                               d.Descriptif, d.NomAffaire, d.Numero, d.MotsCles, d.TextePdf))
            .OrderByDescending(d => d.Date ?? System.DateTime.MinValue).ThenByDescending(d => d.Id)];
        base.Rafraichir();
    }

    protected override string HtmlImpression() =>
        $"<h1>{Impression.E(TitreGrille)}</h1><p class=discret>{Impression.Date(System.DateTime.Today)}</p>" +
        Impression.Tableau([T.Cm_Singulier, T.Commun_Fournisseur, T.Commun_Telephone, T.Dp_Descriptif, T.Commun_Date, T.Commun_MontantHT, T.Aff_Singulier],
            Demandes.Select(d => new[] { Impression.E(d.NomCorpsMetier), Impression.E(d.NomFournisseur), Impression.E(d.TelephoneFournisseur),
                Impression.E(d.Resume), Impression.Date(d.Date), d.MontantHT is { } m ? Impression.Euro(m) : "", Impression.E(d.NomAffaire) }));

    partial void OnRechercheChanged(string value) => Rafraichir();

    partial void OnCorpsChoisiChanged(CorpsMetier? value) => Rafraichir();

    protected override object? ASupprimer => Selection;

    [RelayCommand]
    private void Nouveau() => Fenetres.Ouvrir(Donnees.NouvelleDemandePrix());
}
