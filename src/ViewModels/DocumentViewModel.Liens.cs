using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>Ce qui se rattache au document : les commandes qu'il facture (le lien vit sur le
/// document, <see cref="Document.CommandeIds"/>) et les règlements d'une facture.</summary>
public partial class DocumentViewModel
{
    // ── Règlements ───────────────────────────────────────────────────────────

    [ObservableProperty] private List<Reglement> reglements;

    /// <summary>Ce qui est réglé sur la facture, compté dans son sens.</summary>
    public decimal MontantRegle => Document.Regle;

    /// <summary>Un règlement qui solde la facture enregistrée : le reste, à l'échéance.</summary>
    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private async Task NouveauReglement()
    {
        if (!EstFacture || !await EnregistreeAvantAction(Refus(T.DocVM_EnregistrezFacture))) return;
        Fenetres.Ouvrir(Donnees.NouveauReglement(Document.Sens, Document.TiersId, Document), Portee, singleton: false);
    }

    // ── Commandes ────────────────────────────────────────────────────────────

    [ObservableProperty] private List<Commande> commandesFacture;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(DetacherCommandeCommand))]
    private Commande? commandeFactureSelectionnee;

    /// <summary>Les commandes du même fournisseur que le document ne facture pas encore.</summary>
    [ObservableProperty] private List<Commande> commandesALier;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(LierCommandeCommand))]
    private Commande? commandeALier;

    private bool PeutLier => PeutEcrire && CommandeALier is not null;
    private bool PeutDetacher => PeutEcrire && CommandeFactureSelectionnee is not null;

    [RelayCommand(CanExecute = nameof(PeutLier))]
    private void LierCommande()
    {
        if (CommandeALier is not { } c) return;
        Document.CommandeIds.Add(c.Id);
        CommandeALier = null;
        CommandesChangees();
    }

    /// <summary>La commande reste ; seul le lien part.</summary>
    [RelayCommand(CanExecute = nameof(PeutDetacher))]
    private void DetacherCommande()
    {
        if (CommandeFactureSelectionnee is not { } c) return;
        Document.CommandeIds.Remove(c.Id);
        CommandesChangees();
    }

    /// <summary>Une commande neuve du fournisseur, sur le chantier du document, facturée par lui ;
    /// elle s'ouvre dans sa fiche.</summary>
    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private void NouvelleCommande()
    {
        var c = Donnees.NouvelleCommande(Document.TiersId);
        c.ChantierId = Document.ChantierId;
        Document.CommandeIds.Add(c.Id);
        CommandesChangees();
        Fenetres.Ouvrir(c, Portee, singleton: false);
    }

    private void CommandesChangees()
    {
        ListerCommandes();
        VerifierModifie();
    }

    private void ListerCommandes()
    {
        CommandesFacture = [.. Document.CommandeIds.Select(Donnees.Commande).OfType<Commande>()];
        CommandesALier = [.. Donnees.Commandes
            .Where(c => c.TiersId == Document.TiersId && !Document.CommandeIds.Contains(c.Id))
            .OrderByDescending(c => c.Date)];
    }
}
