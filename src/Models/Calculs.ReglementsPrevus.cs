namespace DalsaLix.Models;

public static partial class Calculs
{
/// <summary>
/// Les règlements encore attendus d'une facture : ceux qui sont datés après le départ, ni passés
/// hors banque ni pointés sur le relevé. Le reste de la facture, que rien ne règle encore, n'en
/// fait pas partie.
/// </summary>
public static IEnumerable<(DateTime Date, decimal Montant)> ReglementsPrevus(Document facture, DateTime depart, IEnumerable<Reglement> reglements)
    => facture.Type != TypeDocument.Facture ? []
        : reglements.Where(r => r.FactureId == facture.Id && !Services.Tresorerie.Sorti(r, depart))
            .Select(r => (r.Date!.Value, r.Montant));
}
