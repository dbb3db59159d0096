/*
 * Builds the filtered, newest-first statement of the current account from CompteCourant.Lignes(),
 * filtered by kind of entry, year and search text. Any change to Sorte, Annee or Recherche calls
 * Rafraichir. Rafraichir rebuilds the year list, filters the lines, restores the selection and
 * recomputes the summary. The calcul flag stops the year reset inside Rafraichir from starting a
 * second refresh. The HTML print uses the same filtered lines and summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Services;
using DalsaLix.Models;
using Ligne = DalsaLix.Services.CompteCourant.Ligne;

namespace DalsaLix.ViewModels;

/// <summary>
/// Le relevé du compte courant, filtrable.
/// </summary>
public partial class CompteCourantViewModel : ViewModelBase
{
    /// <summary>
    /// These labels are also the filter values compared in Rafraichir, where "Payé perso" is
    /// compared as a literal.
    /// </summary>
    const string Toutes = "Toutes", Debits = "Débits", Credits = "Crédits", NonRapprochees = "Non rapprochées";
    public string[] Sortes { get; } = { Toutes, Debits, Credits, "Payé perso", NonRapprochees };
    [ObservableProperty] string sorte = Toutes;

    [ObservableProperty]
    // générés par CommunityToolkit : l'année choisie et ses valeurs possibles
    string annee = Toutes;
    /// <summary>
    /// True only while Rafraichir replaces the year list and resets Annee, so OnAnneeChanged skips
    /// a nested refresh.
    /// </summary>
    bool calcul;

    [ObservableProperty] List<string> annees = new() { Toutes };
    [ObservableProperty] string recherche = "";

    [ObservableProperty] List<Ligne> lignes = new();
    [ObservableProperty] Ligne? selection;

    // Récapitulé pour le filet en bas de page
    [ObservableProperty] string resume = "";

    partial void OnSorteChanged(string value) => Rafraichir();
    partial void OnAnneeChanged(string value) { if (!calcul) Rafraichir(); }
    partial void OnRechercheChanged(string value) => Rafraichir();

    public override string Titre => Langues.F(T.Tit_CompteCourant, Donnees.Societe.Nom);
    public override IEnumerable<string> Filtres => new[] { nameof(Sorte), nameof(Annee) };

    protected override object NouvelleFiche() => Donnees.NouvelleLigneCompteCourant();
    [RelayCommand] void Nouveau() => OuvrirNouvelleFiche();

    protected override object? ASupprimer => Selection?.Element as LigneCompteCourant;

    // Ne reste sur la page que ce que l'on voyait déjà
    public override Func<object, bool>  Portee => o => o is LigneCompteCourant l && 
        Lignes.Any(x => ReferenceEquals(x.Element, l));

    public override void Rafraichir()
    {
        // The selection is remembered by its Element, so the matching new Ligne can be reselected
        // by reference after the rebuild.
        object? choisie = Selection?.Element;
        List<Ligne> toutes = CompteCourant.Lignes();

        // Valeurs du filtre, en tête de liste, pour ne jamais choisir une année disparue
        List<string> periodes = new() { Toutes };
        {
            periodes.AddRange(toutes
                .Where(l => l.Date != null)
                .Select(l => l.Date!.Value.Year.ToString())
                .Distinct()
                .OrderByDescending(a => a));
        }
        // The list is replaced only when the years differ. For example, if the chosen year 2023 no
        // longer has lines, Annee falls back to Toutes.
        if (!periodes.SequenceEqual(Annees))
        {
            string item = Annee;
            calcul = true;
            Annees = periodes;
            Annee = periodes.Contains(item) ? item : Toutes;
            calcul = false;
        }

        // A line is kept only if all three tests pass. Lines without a date pass the year test
        // only under Toutes, because their Year is null.
        Lignes = toutes.Where(l =>
                    (Annee == Toutes || l.Date?.Year.ToString() == Annee) &&
                    (Sorte == Debits ? l.Montant < 0 : Sorte == Credits ? l.Montant > 0 :
                     Sorte == "Payé perso" ? l.PayePerso == true :
                     Sorte == NonRapprochees ? l.Rapprochee == false : true) &&
                    ListesViewModel.Correspond(Recherche, new[] { l.Libelle, l.NumeroGestor, Impression.Euro(l.Montant), l.Beneficiaire }))
                             .Reverse().ToList();   // du plus récent au plus ancien
        Selection = Lignes.FirstOrDefault(l => ReferenceEquals(l.Element, choisie));

        // The debit and credit totals cover only the shown lines. The balance is the Solde of the
        // last unfiltered line, or 0 when there are none.
        Resume = Langues.F(T.CC_Resume, Lignes.Count, Impression.Euro(Lignes.Sum(l => l.Debit)),
                           Impression.Euro(Lignes.Sum(l => l.Credit)),
                           Impression.Euro(toutes.LastOrDefault()?.Solde ?? 0));
        base.Rafraichir();
    }

    /// <summary>
    /// Zero debits or credits print as empty cells, and every text value goes through Impression.E
    /// before it is inserted.
    /// </summary>
    protected override string HtmlImpression() =>
        $"<h1>{Impression.E(Titre)}</h1><p class=discret>{Impression.Date(DateTime.Today)} — {Impression.E(Resume)}</p>"
        + Impression.Tableau(new[] { T.Commun_Date, T.Sim_Libelle, T.CC_Beneficiaire, T.Rapp_Gestor, T.CC_Debit, T.CC_Credit, T.Con_Solde, T.Doc_Rapprochement },
            Lignes.Select(l => new[] { Impression.Date(l.Date), Impression.E(l.Libelle), Impression.E(l.Beneficiaire), Impression.E(l.NumeroGestor),
                l.Debit == 0 ? "" : Impression.Euro(l.Debit), l.Credit == 0 ? "" : Impression.Euro(l.Credit), Impression.Euro(l.Solde), Impression.E(l.EtatRapprochement) }));
}
