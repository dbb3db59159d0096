using System;

namespace DalsaLix.Models;

/// <summary>
/// Un montant encore dû (commande non soldée ou facture non réglée), résumé :
/// fournisseur + montant + date.
/// </summary>
public record LigneAReclamer(string Fournisseur, string Type, string Reference, DateTime? Date,
    decimal Montant, decimal DejaPaye, decimal ResteDu, object Element, decimal? TtcFacture = null);
