namespace DalsaLix.Models;

/// <summary>Le solde d'un compte à une date : celui d'un relevé importé, ou le solde saisi.</summary>
public sealed record SoldeBancaire(string Compte, DateTime Date, decimal Solde);
