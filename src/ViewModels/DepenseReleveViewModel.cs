using System.Collections.Generic;
using System.Linq;
using DalsaLix;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>
/// Une ligne de la dépense à justifier correspondant à une ligne du relevé bancaire. Sa « fiche »
/// est la dépense elle-même : une facture (ou avoir) fournisseur, une commande fournisseur, un
/// bulletin de salaire, un compte courant, ou l’impôt — dans cet ordre de priorité.
/// </summary>
public partial class DepenseReleve : LigneFiche
{
    /// <summary>La dépense telle qu'elle se rapproche, et ce que la ligne du relevé lui a payé.</summary>
    public DepenseReleve(object fiche, MouvementBancaire m) : base(RapprochementManuel.Decrire(fiche), false, (_, _) => { })
    {
        // Signed like the movement's own share: a payment in the other direction gives back.
        PayeParLigne = m.Reglements.Where(r => Paie(r, fiche)).Sum(r => r.Sens == m.Sens ? r.Montant : -r.Montant);
    }

    public decimal PayeParLigne { get; }

    /// <summary>La fiche de la dépense d’un règlement : sa facture, sa commande, son bulletin, son
    /// compte courant ou son impôt, ou — à défaut — le règlement lui-même.</summary>
    public static object CibleDe(Reglement r) =>
        (r.FactureId is { } f ? (object?)Donnees.Document(f) : null)
        ?? (r.CommandeId is { } c ? (object?)Donnees.Commande(c) : null)
        ?? (r.BulletinId is { } b ? (object?)Donnees.Bulletin(b) : null)
        ?? (r.CompteCourantId is { } cc ? (object?)Donnees.ComptesCourants.FirstOrDefault(x => x.Id == cc) : null)
        ?? (r.ImpotId is { } tx ? (object?)Donnees.Impots.FirstOrDefault(x => x.Id == tx) : null)
        ?? r;

    /// <summary>Les dépenses d’un mouvement bancaire : les fiches distinctes de ses règlements
    /// (les règlements sans fiche exclus).</summary>
    public static List<DepenseReleve> De(MouvementBancaire m) =>
        m.Reglements.Select(CibleDe).Where(c => c is not Reglement).Distinct()
            .Select(f => new DepenseReleve(f, m)).ToList();
}
