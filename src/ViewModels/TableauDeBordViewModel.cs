using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;
using static DalsaLix.Services.TableauDeBord;
using Ligne = DalsaLix.Services.TableauDeBord.Ligne;

namespace DalsaLix.ViewModels;

/// <summary>Le tableau de bord.</summary>
public partial class TableauDeBordViewModel : ViewModelBase {

    /// <summary>Une tuile du tableau de bord. On clique dessus.</summary>
    public record Tuile(string Titre, string Valeur, string Sous,
        List<Ligne> Lignes, bool Alerte, Action? Ouvrir = null) {
        public Module? De { get; init; }
    }

    /// <summary>
    /// Amounts always show two decimals in the current culture, followed by the euro sign.
    /// </summary>
    private static string Euro(decimal m) => m.ToString("N2", CultureInfo.CurrentCulture) + " €";

    [ObservableProperty] private List<Tuile> tuiles = new();
    [ObservableProperty] private List<MargeChantier> chantiers = new();

    /// <summary>
    /// La tuile déroulée, ou rien.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(VoitChantiers), nameof(VoitMarges),
        nameof(VoitRetour), nameof(TitreDetail))]
    private Tuile? choisie;

    /// <summary>Le retour aux marges des chantiers.</summary>
    [RelayCommand]
    private void VoirChantiers() { Choisie = null; }

    /// <summary>Une tuile qui ouvre un écran ne reste pas choisie : elle l'ouvre.</summary>
    partial void OnChoisieChanged(Tuile? value) {
        // Only a tile carrying an action opens a screen; setting Choisie back to null before
        // calling it means such a tile never stays selected, and re-entering this handler with
        // null returns at once.
        if (value is not { Ouvrir: { } ouvrir }) return;
        Choisie = null;
        ouvrir();
    }

    /// <summary>
    /// Les marges des chantiers se voient tant qu'aucune tuile n'est choisie ;
    /// sinon, le bouton de retour.
    /// </summary>
    public bool VoitChantiers => Choisie is null;
    /// <summary>
    /// Margins show only when no tile is chosen and the jobs module is open; the back button needs
    /// the same module open.
    /// </summary>
    public bool VoitMarges => VoitChantiers && MargesOuvertes;
    public bool VoitRetour => !VoitChantiers && MargesOuvertes;

    /// <summary>Les marges ne s'affichent que si le module des chantiers est ouvert.</summary>
    public bool MargesOuvertes => Modules.Ouvert(Module.Chantiers);

    /// <summary>Le titre du détail : la tuile choisie, ou les marges.</summary>
    public string TitreDetail => Choisie is { } c ? c.Titre + " — " + c.Valeur
        : MargesOuvertes ? T.TdB_MargesChantiers : "";

    public override string CleOnglet => "tableau-de-bord";

    /// <summary>
    /// Le libellé du menu, sans ses points de suspension.
    /// </summary>
    public override string Titre => T.Menu_TableauDeBord.TrimEnd('…');

    public override void Rafraichir() {
        var aujourdhui = System.DateTime.Today;
        var docs = Donnees.Documents.ToList();
        var reglements = Donnees.Reglements.ToList();

        var aEncaisser = TableauDeBord.AEncaisser(docs, reglements);
        var enRetard = TableauDeBord.EnRetard(aEncaisser, aujourdhui);
        var aPayer = TableauDeBord.APayer(docs, Donnees.Commandes, reglements, aujourdhui, 15);
        var nonRapproches = TableauDeBord.NonRapproches(Donnees.Mouvements);
        var factureDuMois = TableauDeBord.FactureDuMois(docs, aujourdhui);
        // Same month one year back, reduced to its amount so it fits in the subtitle of the
        // monthly sales tile.
        var caAnneeDerniere = TableauDeBord.FactureDuMois(docs, aujourdhui.AddYears(-1))
            .Sum(l => l.Montant);
        var treso = Tresorerie.Calculer(TresorerieViewModel.Sources(false), aujourdhui);

        // Sélection par titre. Les tuiles sont des records :
        // deux tuiles aux mêmes chiffres seraient égales, et
        // la sélection désignerait la première des deux.
        // Les titres sont uniques : ce sont des clés de langue.
        var titreChoisi = Choisie?.Titre;

        string Nb(List<Ligne> l, string modele) => Langues.F(modele, l.Count);

        // Toujours deux décimales : le montant d'un règlement les a,
        // celui d'une tuile doit les avoir aussi, sans quoi on compare
        // 350,9342 à 350,93.
        Tuile Nouvelle(string titre, List<Ligne> l, string sous, bool alerte)
            => new(titre, Euro(l.Sum(x => x.Montant)), sous, l, alerte);

        // Quotes older than 30 days are the ones counted for follow-up.
        var devisGlobal = DevisARelancer(docs, aujourdhui, 30);

        Tuiles = new List<Tuile> {
            Nouvelle(T.TdB_AEncaisser, aEncaisser, Nb(aEncaisser, T.TdB_Factures), false) with { De = Module.Clients },
            Nouvelle(T.TdB_EnRetard, enRetard, Nb(enRetard, T.TdB_Factures), enRetard.Count > 0) with { De = Module.Clients },
            Nouvelle(T.TdB_APayer, aPayer, Nb(aPayer, T.TdB_Factures),
                aPayer.Any(l => l.Date < aujourdhui)) with { De = Module.Fournisseurs },
            new(T.TdB_NonRapproches, Langues.F(T.TdB_Mouvements, nonRapproches.Count),
                Euro(nonRapproches.Sum(l => Math.Abs(l.Montant))),
                nonRapproches, nonRapproches.Count > 0) { De = Module.Banque },
            Nouvelle(T.TdB_CaMois, factureDuMois,
                Langues.F(T.TdB_AnneeDerniere, Euro(caAnneeDerniere)), false) with { De = Module.Clients },
            new(T.TdB_DevisARelancer, Langues.F(T.TdB_Devis, devisGlobal.Count),
                Euro(devisGlobal.Sum(l => l.Montant)) + " " + T.Commun_HT,
                devisGlobal, devisGlobal.Count > 0) { De = Module.Clients },
            new(T.Tre_Titre, Euro(treso.PointBas),
                Langues.F(T.Tre_TuileSous, treso.PeriodePointBas.Titre),
                new(), treso.PointBas < 0,
                () => Fenetres.Afficher(new TresorerieViewModel())) { De = Module.Banque },
        };

        // Tiles whose module is closed are dropped; a tile with no module would always stay.
        Tuiles = Tuiles.Where(t => t.De is not { } m || Modules.Ouvert(m)).ToList();

        // Reselects the previously chosen tile by title after the list is rebuilt; if that tile is
        // now hidden by a closed module, or there was none, the selection falls back to null and
        // the job margins show again.
        Choisie = Tuiles.FirstOrDefault(t => t.Titre == titreChoisi);

        // With the jobs module closed, the margin list stays empty, which also suppresses the
        // total row below.
        var marges = !MargesOuvertes ? new List<MargeChantier>() : TableauDeBord.Marges(
            Donnees.Chantiers, Donnees.Commandes, docs, reglements,
            Donnees.Categories, Donnees.Heures,
            ch => ch.Client?.ToString() ?? (ch.EstClient ? "" : ch.NomType),
            Donnees.Budgets);
        if (marges.Count == 0) {
            // Aucun chantier : pas de ligne de total — un
            // total à zéro sous les en-têtes ne dit rien que
            // les en-têtes ne disaient déjà.
            Chantiers = new List<MargeChantier>();
        } else {
            var ligneTotal = TableauDeBord.Total(marges, T.RMV_Total);
            // The total row is appended after the job rows, so it always comes last in both the
            // screen table and the printout.
            Chantiers = new(marges) { ligneTotal };
        }
        // The base refresh runs last, once tiles, selection and job rows are all in place.
        base.Rafraichir();
    }

    /// <summary>Le tableau de bord, imprimé : les tuiles, puis les marges.</summary>
    protected override string? HtmlImpression() {
        // The printed margin table repeats the screen rows, total included; a rate with no value
        // prints as an empty cell.
        var marges = Impression.Tableau(new[] {
            T.Commun_Chantier, T.Commun_Client, T.TdB_Prevu, T.TdB_FactureHT,
            T.TdB_Depense, T.TdB_Heures, T.TdB_MargePrevue, T.TdB_Marge, "%" },
            Chantiers.Select(m => new[] { Impression.E(m.Nom), Impression.E(m.Client),
                Euro(m.Prevu), Euro(m.FactureHT), Euro(m.Depense), Euro(m.Heures),
                Euro(m.MargePrevue), Euro(m.Marge),
                m.Taux?.ToString("N1") ?? "" }));
        // Tile titles, values and subtitles pass through the escaping helper before entering the
        // HTML.
        return $"<h1>{Titre}</h1><p class=discret>{Impression.Date(System.DateTime.Today)}</p>"
             + Impression.Tableau(new[] { T.TdB_Indicateur, T.Commun_Montant, "" },
                Tuiles.Select(t => new[] { Impression.E(t.Titre), Impression.E(t.Valeur), Impression.E(t.Sous) }))
             + $"<h2>{T.TdB_MargesChantiers}</h2>" + marges;
    }
}
