namespace DalsaLix.Services;

/// <summary>
/// Les quatre montants que la DAF attend d&apos;un chantier ou d&apos;un client.
/// </summary>
/// <param name="Signe">Le montant signé.</param>
/// <param name="FactureHT">Ce qui a été facturé, hors taxes.</param>
/// <param name="Encaisse">Ce qui est encaissé.</param>
/// <param name="ResteAFacturer">Ce qu&apos;il reste à facturer.</param>
public record Consolide(decimal Signe, decimal FactureHT, decimal Encaisse, decimal ResteAFacturer);
