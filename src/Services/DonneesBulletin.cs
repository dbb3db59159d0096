using Npgsql;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;

namespace DalsaLix.Services;

/// <summary>
/// Données lues dans un bulletin de salaire : période, montants du mois, texte brut et
/// identité du salarié (nom, NIF, NSS). CoutEmployeur = coût employeur du mois ;
/// PagaExtra = bulletin de paie extraordinaire.
/// </summary>
public record DonneesBulletin(
    DateTime? Periode, decimal Brut, decimal TotalRetenues, decimal Irpf, decimal Net,
    decimal Patronales, string Texte, string Salarie = "", string Nif = "", string Nss = "",
    DateTime? Anciennete = null, decimal CoutEmployeur = 0m, bool PagaExtra = false,
    bool CoutDeduit = false);
