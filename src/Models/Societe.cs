using System.Collections.ObjectModel;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.Models;

/// <summary>La fiche de l'entreprise : ses coordonnées, son logo, sa numérotation et son SMTP.</summary>
public class Societe
{
    public int Id { get; set; }
    public int Version { get; set; }
    public byte[]? Logo { get; set; }
    public string Nom { get; set; } = "";
    /// <summary>Les autres raisons sociales de l'entreprise.</summary>
    public string AutresNoms { get; set; } = "";
    public string NumeroFiscal { get; set; } = "";
    public string Adresse { get; set; } = "";
    public string CodePostal { get; set; } = "";
    public string Ville { get; set; } = "";
    public string Pays { get; set; } = "ES";
    public string Telephone { get; set; } = "";
    public string Email { get; set; } = "";
    public string Iban { get; set; } = "";
    public string AssocieCompteCourant { get; set; } = "";
    public string IbanAssocieCompteCourant { get; set; } = "";
    /// <summary>Les jours fériés de l'entreprise.</summary>
    public string JoursFeries { get; set; } = "";
    /// <summary>Les mentions des documents imprimés.</summary>
    public string Mentions { get; set; } = "";

    /// <summary>Le tiers qui porte la fiche TGSS de l'entreprise.</summary>
    public int? TiersTgssId { get; set; }
    /// <summary>
    /// The next invoice number to give; starts at 1.
    /// </summary>
    public int CompteurFacture { get; set; } = 1;
    public int NumeroGestorClient { get; set; } = 1;
    public int NumeroGestorFournisseur { get; set; } = 1;
    /// <summary>
    /// Example: "FAAAA-NNNN", year 2024, number 7 gives "F2024-0007".
    /// </summary>
    public string MasqueFacture { get; set; } = "FAAAA-NNNN";   // AAAA année, N+ du numéro
    public string MasqueGestorClient { get; set; } = "FC-AAAA-NNNN";
    public string MasqueGestorFournisseur { get; set; } = "FF-AAAA-NNNN";

    /// <summary>Le numéro mis dans le masque : AAAA devient l'année, la suite de N le numéro
    /// complété de zéros.</summary>
    public static string Numeroter(string masque, int annee, int numero) =>
        Regex.Replace(masque.Replace("AAAA", annee.ToString("0000")), "N+", m => numero.ToString(new string('0', m.Length)));

    /// <summary>Un masque n'a qu'une place pour le numéro.</summary>
    public static bool MasqueValable(string masque) => Regex.Matches(masque, "N+").Count == 1;

    /// <summary>
    /// All three masks must pass for the settings to hold together.
    /// </summary>
    [JsonIgnore] public bool MasquesValables => MasqueValable(MasqueFacture) && MasqueValable(MasqueGestorClient) && MasqueValable(MasqueGestorFournisseur);

    /// <summary>Le tiers qui porte la fiche HACIENDA de l'entreprise, comme
    /// <see cref="TiersTgssId"/>.</summary>
    public int? TiersHaciendaId { get; set; }

    public string SmtpServeur { get; set; } = "";
    /// <summary>
    /// 587 is the usual SMTP submission port.
    /// </summary>
    public int SmtpPort { get; set; } = 587;
    public string SmtpIdentifiant { get; set; } = "";
    public string SmtpExpediteur { get; set; } = "";
    public int JoursAvertissementDefaut { get; set; } = 3;

    public string LangueRecapitulatif { get; set; } = "fr"; // langue du récapitulatif d'échéances par courrier

    public string ConditionsFr { get; set; } = "";
    public string ConditionsEs { get; set; } = "";
    public string ConditionsEn { get; set; } = "";

    /// <summary>Les conditions écrites dans la langue demandée, le français par défaut.</summary>
    public string ConditionsDans(string langue) => langue switch
    {
        "es" => ConditionsEs,
        "en" => ConditionsEn,
        _ => ConditionsFr,
    };

    /// <summary>Les conditions de la langue demandée, ou à défaut les premières remplies.</summary>
    public string ConditionsPour(string langue) =>
        new[] { ConditionsDans(langue), ConditionsFr, ConditionsEs, ConditionsEn }.FirstOrDefault(c => c.Trim() != "")?.Trim() ?? "";

    /// <summary>
    /// Default schedule; steps are copied with Copie so editing an affair's schedule leaves this
    /// one as it is.
    /// </summary>
    public ObservableCollection<EtapePaiement> EcheancierDefaut { get; set; } = new();
}

/// <summary>Une étape de l'échéancier type d'une affaire : un pourcentage du montant et ce qui le déclenche.</summary>
public partial class EtapePaiement : ObservableObject
{
    [ObservableProperty] decimal pourcentage;
    [ObservableProperty] EvenementPaiement evenement;
    [ObservableProperty] int delaiJours;
    [ObservableProperty] DateTime? datePrevue;

    /// <summary>
    /// A field-by-field copy, so the copy and the original can change separately.
    /// </summary>
    public EtapePaiement Copie() => new() { Pourcentage = Pourcentage, Evenement = Evenement, DelaiJours = DelaiJours, DatePrevue = DatePrevue };
}
