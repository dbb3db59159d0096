namespace DalsaLix.Models;

/// <summary>
/// Une commande à regarder de près : soit reçue mais pas encore refacturée au client, soit refacturée
/// pour un montant différent — par défaut de ce qui a été commandé (facture moindre), soit par excès.
/// </summary>
public record CommandeAVoir(Commande Commande, string Etat, decimal Facture, decimal Ecart)
{
    /// <summary>Argent encore à refacturer au client (0 si la commande a été refacturée à l'identique).</summary>
    public decimal ResteAFacturer => -Ecart;
}
