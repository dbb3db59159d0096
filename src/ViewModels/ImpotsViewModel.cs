/*
 * Lists either tax entries or bank-fee entries, depending on the Frais flag. An entry counts as a
 * fee exactly when its organism is "Banque". Rafraichir rebuilds the year choices from the data,
 * then filters the entries by organism, year and search text. It then restores the previous
 * selection if that entry is still listed and recomputes the summary. Each change to a filter
 * property triggers Rafraichir again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels;

public partial class ImpotsViewModel : ViewModelBase
{
    private const string Tous = "Tous";

    private const string Toutes = "Toutes";

    public bool Frais { get; }

    public bool AvecOrganismes => !Frais;

    /// <summary>
    /// "Tous" is placed first so that it can mean "no organism filter".
    /// </summary>
    public string[] OrganismesFiltre { get; } = [Tous, .. Organismes.Impots];

    [ObservableProperty]
    public partial string Organisme { get; set; } = Tous;

    [ObservableProperty]
    public partial string Annee { get; set; } = Toutes;

    [ObservableProperty]
    public partial List<string> Annees { get; set; } = [Toutes];

    [ObservableProperty]
    public partial string Recherche { get; set; } = "";

    [ObservableProperty]
    public partial List<Impot> Impots { get; set; } = [];

    [ObservableProperty]
    public partial Impot Selection { get; set; }

    [ObservableProperty]
    public partial string Resume { get; set; } = "";

    private bool calcul;

    public ImpotsViewModel(bool frais = false)
    {
        Frais = frais;
    }

    partial void OnOrganismeChanged(string value) => Rafraichir();

    /// <summary>
    /// While Rafraichir is resetting the year itself, calcul is set, which prevents a nested
    /// refresh.
    /// </summary>
    partial void OnAnneeChanged(string value)
    {
        if (!calcul) Rafraichir();
    }

    partial void OnRechercheChanged(string value) => Rafraichir();

    /// <summary>
    /// Appending "Frais" makes the filter key differ between the fees list and the taxes list.
    /// </summary>
    public override string CleFiltres => base.CleFiltres + (Frais ? "Frais" : "");

    public override IEnumerable<string> Filtres => ["Organisme", "Annee"];

    protected override object NouvelleFiche()
    {
        var impot = Donnees.NouvelImpot();
        if (Frais)
        {
            // New entries created from the fees list are tagged "Banque", so they appear in this
            // list rather than among the taxes.
            impot.Organisme = "Banque";
            impot.Libelle = T.Frais_Libelle;
        }
        return impot;
    }

    [RelayCommand]
    private void Nouveau()
    {
        OuvrirNouvelleFiche();
    }

    public override string Titre => Langues.F(Frais ? T.Tit_Frais : T.Tit_Impots, Donnees.Societe.Nom);

    protected override object? ASupprimer => Selection;

    public override Func<object, bool> Portee => o => o is Impot i && Impots.Contains(i);

    public override string CleOnglet => Frais ? "banque.frais" : "banque.impots";

    public override void Rafraichir()
    {
        var choisie = Selection;
        var annees = new List<string> { Toutes };
        // Only dated entries on the same side (fees or taxes) contribute years. The years are
        // listed newest first, after "Toutes".
        annees.AddRange(Donnees.Impots.Where(i => i.Date.HasValue && (i.Organisme == "Banque") == Frais)
                                      .Select(i => i.Date!.Value.Year.ToString()).Distinct().OrderDescending());
        // The list is replaced only when its contents differ, which avoids needless change
        // notifications.
        if (!annees.SequenceEqual(Annees))
        {
            var avant = Annee;
            calcul = true;
            Annees = annees;
            // A chosen year that no longer exists falls back to "Toutes". For example, 2021
            // disappears once its last entry is gone.
            Annee = annees.Contains(avant) ? avant : Toutes;
            calcul = false;
        }

        Impots = Donnees.Impots.Where(i => (i.Organisme == "Banque") == Frais
                                  && (Frais || Organisme == Tous || i.Organisme == Organisme)
                                  && (Annee == Toutes || i.Date?.Year.ToString() == Annee)
                                  && ListesViewModel.Correspond(Recherche, i.Organisme, i.Modele, i.Periode,
                                                           i.Libelle, i.NumeroGestor, Impression.Euro(i.Montant)))
                        .OrderByDescending(i => i.Date ?? DateTime.MinValue).ThenByDescending(i => i.Id).ToList();
        // Keeps the previous selection only if it survived the filters; otherwise the selection is
        // cleared.
        Selection = choisie is Impot i && Impots.Contains(i) ? i : null!;
        // Reports the count, the total to pay and the total refunded. For amounts -100, -50 and
        // 30, this gives 3 entries, 150 to pay and 30 refunded. Zero amounts are counted but add
        // to neither total.
        Resume = Langues.F(T.Ipt_Resume, Impots.Count,
                                        Impression.Euro(-Impots.Where(i => i.Montant < 0).Sum(i => i.Montant)),
                                        Impression.Euro(Impots.Where(i => i.Montant > 0).Sum(i => i.Montant)));
        base.Rafraichir();
    }

    protected override string HtmlImpression()
    {
        // Unlike the single-entry print, the table shows each amount with its sign. A tick marks
        // entries flagged as computed.
        return $"<h1>{Impression.E(Titre)}</h1><p class=discret>{Impression.Date(DateTime.Today)} — {Impression.E(Resume)}</p>" +
               Impression.Tableau([T.Commun_Date, T.Ipt_Organisme, T.Ipt_Modele, T.Ipt_Periode, T.Sim_Libelle, T.Commun_Montant,
                                   T.Ipt_Prevu, T.Rapp_Gestor, T.Doc_Rapprochement],
                                  Impots.Select(i => new[]
                                  {
                                      Impression.Date(i.Date), Impression.E(i.Organisme), Impression.E(i.Modele), Impression.E(i.Periode),
                                      Impression.E(i.Libelle), Impression.Euro(i.Montant), i.Calcule ? "✓" : "",
                                      Impression.E(i.NumeroGestor), Impression.E(i.EtatRapprochement)
                                  }));
    }
}
