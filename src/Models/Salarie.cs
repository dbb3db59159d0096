using System.Collections.ObjectModel;
using System.Text.Json.Serialization;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.Models;

/// <summary>Un salarié : la fiche que reprennent ses bulletins de paie.</summary>
public class Salarie : ObservableObject
{
    public int Id { get; set; }
    public int Version { get; set; }
    public string Nom { get; set; } = "";
    public string NumeroFiscal { get; set; } = "";
    public string NumeroSecuriteSociale { get; set; } = "";
    public string Poste { get; set; } = "";
    public string Iban { get; set; } = "";
    public string Email { get; set; } = "";
    public string Telephone { get; set; } = "";
    /// <summary>La langue de la fiche de paie : espagnol par défaut.</summary>
    public string Langue { get; set; } = "es";
    public string Adresse { get; set; } = "";
    public string CodePostal { get; set; } = "";
    public string Ville { get; set; } = "";
    public string Notes { get; set; } = "";
    public DateTime? DateEntree { get; set; }
    public DateTime? DateSortie { get; set; }
    /// <summary>
    /// With no leaving date the employee is present, and staff who leave today still count as
    /// present until tomorrow.
    /// </summary>
    [JsonIgnore] public bool EstPresent => !(DateSortie?.Date < DateTime.Today);
    [JsonIgnore] public string Statut => EstPresent ? T.Sal_Present : T.Sal_Sorti;
    /// <summary>
    /// These codes match the ones worksites use for open and closed.
    /// </summary>
    [JsonIgnore] public string StatutCode => EstPresent ? "ouverte" : "cloturee";
    public decimal TauxHoraire { get; set; }
    /// <summary>
    /// The margin is applied to the hourly rate through HeuresChantier.AvecMarge.
    /// </summary>
    public decimal Marge { get; set; }

    /// <summary>Le taux horaire appliqué aux heures de ses chantiers : celui du
    /// salarié, augmenté de sa marge.</summary>
    [JsonIgnore] public decimal TauxFacturable => HeuresChantier.AvecMarge(TauxHoraire, Marge);

    /// <summary>Les jours de vacances par an, le solde reporté et l'année de ce report.</summary>
    public decimal JoursVacancesAn { get; set; } = 30.0m;
    /// <summary>
    /// The carried-over balance starts at zero with no year; ReportAnnee records which year it
    /// belongs to.
    /// </summary>
    public decimal ReportJours { get; set; } = 0.0m;
    public int? ReportAnnee { get; set; }
    /// <summary>
    /// Newest period first; within the same period, payslips with PagaExtra set come before the
    /// regular one.
    /// </summary>
    [JsonIgnore] public List<BulletinSalaire> BulletinsRecents => [.. Donnees.Bulletins
        .Where(b => b.SalarieId == Id).OrderByDescending(b => b.Periode).ThenByDescending(b => b.PagaExtra)];

    /// <summary>Le nom, tel qu'il s'affiche dans les listes et les sélecteurs ;
    /// à défaut, un libellé numéroté.</summary>
    public override string ToString() => !string.IsNullOrWhiteSpace(Nom) ? Nom : Langues.F(T.Mod_SalarieNum, Id);

    /// <summary>Les fichiers PDF joints à la fiche.</summary>
    public ObservableCollection<PdfJoint> PiecesJointes { get; set; } = [];
}
