using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>Le statut d'un contact ne se saisit pas : il se déduit de ses affaires, et range le contact dans les listes du CRM.</summary>
[Collection("Donnees")]
public class CrmTests
{
    [Fact]
    public void LesStatutsEtLesListesSeDeduisentDesAffaires()
    {
        Tiers Contact(int id, bool fournisseur = false) => new() { Id = id, Version = 1, Societe = $"T{id}", Fournisseur = fournisseur };
        Affaire Affaire(int tiers, EtapeAffaire etape) => new() { Id = 100 + tiers * 10 + (int)etape, Version = 1, TiersId = tiers, Etape = etape };
        Tiers signe = Contact(1), relance = Contact(2), perdu = Contact(3), sansAffaire = Contact(4), fournisseur = Contact(5, true);
        try
        {
            DonneesDeTest.Charger(tiers: [signe, relance, perdu, sansAffaire, fournisseur], affaires: [
                Affaire(1, EtapeAffaire.Signee), Affaire(1, EtapeAffaire.Nouvelle),          // une signée l'emporte sur une ouverte
                Affaire(2, EtapeAffaire.Perdue), Affaire(2, EtapeAffaire.DevisEnvoye),       // une ouverte : encore prospect
                Affaire(3, EtapeAffaire.Perdue), Affaire(3, EtapeAffaire.Perdue)]);
            Assert.Equal(["client", "prospect", "perdu", "", ""], Donnees.TousLesTiers.Select(t => t.StatutCode));

            int[] Ids(ListeContacts l) => [.. Relations.Liste(l, Donnees.TousLesTiers, Donnees.Affaires).Select(t => t.Id)];
            Assert.Equal([1, 2, 3, 4], Ids(ListeContacts.Tous));   // le fournisseur seul n'est pas un contact
            Assert.Equal([1], Ids(ListeContacts.Clients));
            Assert.Equal([2], Ids(ListeContacts.Prospects));
            Assert.Equal([3], Ids(ListeContacts.Perdus));
            Assert.Equal([4], Ids(ListeContacts.SansAffaire));
        }
        finally { DonneesDeTest.Charger(); }
    }
}
