/*
 * Builds the two lists behind a screen of invoices to chase and prints them. The first list holds
 * bank movements that have a third party, are classed as to-claim and have Affecte equal to zero.
 * The second list holds the orders returned by Donnees.ControleCommandes. Rafraichir fills both
 * lists before it builds Resume from them, and the HTML print reads the same properties, so it
 * shows the data from the last refresh.
 */
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>
/// Factures à réclamer : d'une part les paiements aux fournisseurs sans facture enregistrée, d'autre part les commandes
/// sans facture complète.
/// </summary>
public partial class FacturesAReclamerViewModel : ViewModelBase
{
    [ObservableProperty] private List<MouvementBancaire> paiements = new();
    [ObservableProperty] private List<CommandeAVoir> commandes = new();
    [ObservableProperty] private string resume = "";

    public override string Titre => T.Tit_FacturesAReclamer;

    public override void Rafraichir()
    {
        // The TiersId check is needed, because the tier count below reads TiersId!.Value on every
        // kept movement.
        Paiements = Donnees.Mouvements
            .Where(m => m.TiersId != null && m.Classement == MouvementBancaire.AReclamer && m.Affecte == 0)
            .OrderBy(m => m.NomTiers).ThenBy(m => m.Date).ToList();
        Commandes = Donnees.ControleCommandes(Donnees.Commandes, Donnees.Documents)
            .OrderBy(x => x.Commande.NomTiers).ThenBy(x => x.Commande.Date).ToList();

        // A supplier with two unpaid payments and one open order still counts as one tier.
        int tiers = Paiements.Select(m => m.TiersId!.Value).Concat(Commandes.Select(x => x.Commande.TiersId)).Distinct().Count();
        // The sum is negated before formatting, so payments of -100 and -50 show as 150.
        Resume = Langues.F(T.Res_Reclamer, Paiements.Count, Impression.Euro(-Paiements.Sum(m => m.Montant)), Commandes.Count, tiers);
        // Called last, after all three properties hold their new values.
        base.Rafraichir();
    }

    /// <summary>Ouvre la commande d'une ligne à facturer (double-clic dans la grille des commandes).</summary>
    public void OuvrirCommande(CommandeAVoir ligne) => Fenetres.Ouvrir(ligne.Commande);

    /// <summary>
    /// Resume and all text cells go through Impression.E, while payment amounts are negated as in
    /// the summary.
    /// </summary>
    protected override string HtmlImpression() =>
        $"<h1>{T.Tit_FacturesAReclamer}</h1><p class=discret>{Impression.Date(System.DateTime.Today)} — {Impression.E(Resume)}</p>" +
        $"<h2>{T.Imp_PaiementsSansFacture}</h2>" +
        Impression.Tableau(new[] { T.Commun_Fournisseur, T.Tiers_DatePaiement, T.Commun_Montant, T.Tiers_LibelleBancaire },
            Paiements.Select(m => new[] { Impression.E(m.NomTiers), Impression.Date(m.Date), Impression.Euro(-m.Montant), Impression.E(m.Libelle) })) +
        $"<h2>{T.Imp_CommandesNonFacturees}</h2>" +
        Impression.Tableau(new[] { T.Commun_Fournisseur, T.Commun_Commande, T.Commun_Date, T.Commun_Designation, T.Tiers_CommandeHT, T.Commun_FactureHT, T.Tiers_Ecart, T.Commun_Etat },
            Commandes.Select(x => new[] { Impression.E(x.Commande.NomTiers), Impression.E(x.Commande.Numero), Impression.Date(x.Commande.Date), Impression.E(x.Commande.Designation),
                Impression.Euro(x.Commande.MontantHT), Impression.Euro(x.Facture), Impression.Euro(x.Ecart), Impression.E(x.Etat) }));
}
