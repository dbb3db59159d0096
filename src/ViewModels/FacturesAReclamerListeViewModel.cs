using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

                /// <summary>The invoices to claim, with what was already paid and what is still owed on them.</summary>
                public partial class FacturesAReclamerListeViewModel : ViewModelBase
                {
                    [ObservableProperty] private List<LigneAReclamer> lignes = new();
[ObservableProperty] private string recherche = "";
    /// <summary>The sum of what was already paid on the lines shown.</summary>
[ObservableProperty] private decimal totalPaye;
    /// <summary>The sum of what is still owed on the lines shown.</summary>
[ObservableProperty] private decimal totalResteDu;

    public override string Titre => T.Menu_FacturesAReclamerPaye;

    /// <summary>
    /// Every change to the search text reloads the list and its totals.
    /// </summary>
    partial void OnRechercheChanged(string value) => Rafraichir();

    public override void Rafraichir()
    {
        // A line is kept when the search matches its supplier, its type as stored or as displayed,
        // or its reference.
        Lignes = Donnees.FacturesAReclamer().Where(l => ListesViewModel.Correspond(Recherche,
            l.Fournisseur, l.Type, Langues.Affichage(l.Type), l.Reference)).ToList();
        // Both totals cover only the lines left after the search, so they change with it.
        TotalPaye = Lignes.Sum(l => l.DejaPaye);
        TotalResteDu = Lignes.Sum(l => l.ResteDu);
        base.Rafraichir();
    }

    /// <summary>Once confirmed, with the order's total and the invoiced total shown, align the order on its invoices and save it.</summary>
public async Task MettreAJour(Commande c)
    {
        // The invoiced total is worked out before asking, so the question can show it next to the
        // order's total.
        var montantFacture = Donnees.MontantFacture(c, Donnees.Commandes, Donnees.Documents, d => d.TotalTTC);
        if (!await Fenetres.Confirmer(Langues.F(T.Rec_MettreAJourConfirmer, c.Numero, Impression.Euro(c.TotalTTC), Impression.Euro(montantFacture)), T.Rec_MettreAJour)) return;
        // Saving runs only when the alignment returns true, and the list reloads only when both
        // the alignment and the save return true.
        if (Donnees.AlignerSurFactures(c) && Donnees.EnregistrerOuAnnuler(c)) Rafraichir();
    }

    protected override string HtmlImpression() =>
        $"<h1>{Impression.E(Titre)}</h1><p class=discret>{Impression.Date(DateTime.Today)} — {Langues.F(T.Res_PayeResteDu, Impression.Euro(TotalPaye), Impression.Euro(TotalResteDu))}</p>" +
        Impression.Tableau([T.Commun_Fournisseur, T.Commun_Type, T.Commun_Reference, T.Commun_Date, T.Rec_TtcCommande, T.Rec_TtcFacture, T.Doc_DejaPayeColonne, T.Commun_ResteDu],
            Lignes.Select(l => new[] { Impression.E(l.Fournisseur), Impression.E(Langues.Affichage(l.Type)), Impression.E(l.Reference), Impression.Date(l.Date), Impression.Euro(l.Montant), l.TtcFacture is { } ttc ? Impression.Euro(ttc) : "", Impression.Euro(l.DejaPaye), Impression.Euro(l.ResteDu) }));
}
