using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.Models;

public class Responsable : ObservableObject
{
    public int Id { get; set; }
    public int Version { get; set; }
    public string Nom { get; set; } = "";
    public string Email { get; set; } = "";
    public string Langue { get; set; } = "fr";   // langue des mails : "fr" ou "en"
    public string Telephone { get; set; } = "";
    public string AutresEmails { get; set; } = ""; // adresses séparées par des virgules
    /// <summary>
    /// Recomputed on every read from Nom and Telephone; a phone made only of spaces counts as
    /// empty.
    /// </summary>
    [JsonIgnore]    // calculée, pas une donnée à enregistrer
    public string Signature => Telephone.Trim() == "" ? Nom : $"{Nom}, {Telephone.Trim()}";
    [JsonIgnore]
    // Signature pour les mails sur deux lignes : le nom, puis le
    // téléphone sur la ligne suivante — sans virgule. Tant que le téléphone n'a
    // pas été rempli, on se rabat sur le nom seul.
    public string SignatureEmail => Telephone.Trim() == "" ? Nom : $"{Nom}\n{Telephone.Trim()}";

    // Les actions que ce responsable doit mener : celles auxquelles il est rattaché,
    // pas encore clôturées. Positives, on part de la plus ancienne.
    [JsonIgnore]
    public List<NoteSuivi> ActionsDepliees => Services.Donnees.Notes
        .Where(n => !n.Cloturee && n.Version > 0 && n.ResponsableIds.Contains(Id))
        .OrderBy(n => n.DateAction ?? DateTime.MaxValue)
        .ToList();

    public override string ToString() => Nom;
}

public class OrigineContact : ObservableObject
{
    public int Id { get; set; }
    public int Version { get; set; }
    public string Nom { get; set; } = "";

    // ToString sert aux combos de choix : utilisé partout sans créer de binding
    public override string ToString() => Nom;
}

// Unité de travail (heures, forfait, m3…) : ne concerne que les PV de régie,
// les devis et factures ont chacun leur propre unité.
public class Unite : ObservableObject
{
    public int Id { get; set; }
    public int Version { get; set; }
    public string Nom { get; set; } = "";
    public override string ToString() => Nom;
}

// Corps de métier : référentiel, comme les origines de contact et les unités
public class CorpsMetier : ObservableObject
{
    public int Id { get; set; }
    public int Version { get; set; }
    public string Nom { get; set; } = "";
    public override string ToString() => Nom;
}

// Demande de prix envoyée à un fournisseur (même attachée à une affaire), avec ses PDF joints
public partial class DemandePrix : ObservableObject
{
    public int Id { get; set; }
    public int Version { get; set; }
    public int? AffaireId { get; set; }     // peut être null (saisie libre)
    // Changer le fournisseur rafraîchit son nom et son téléphone.
    [ObservableProperty]  [NotifyPropertyChangedFor(nameof(NomFournisseur), nameof(TelephoneFournisseur))]
    private int tiersId;
    [ObservableProperty]  [NotifyPropertyChangedFor(nameof(NomCorpsMetier))]
    private int? corpsMetierId;
    [ObservableProperty] private string descriptif = "";
    [ObservableProperty] private string motsCles = "";
    [ObservableProperty] private string numero = "";
    [ObservableProperty] private DateTime? date;
    [ObservableProperty] private decimal? montantHT;
    public ObservableCollection<PdfJoint> PiecesJointes { get; set; } = new();
    [JsonIgnore]
    public string NomAffaire => Services.Donnees.Affaire(AffaireId)?.Libelle ?? "";
    [JsonIgnore]
    public string NomFournisseur => Services.Donnees.Tiers(TiersId)?.ToString() ?? "";
    [JsonIgnore]
    public string TelephoneFournisseur => Services.Donnees.Tiers(TiersId)?.Telephone ?? "";
    [JsonIgnore]
    public string NomCorpsMetier => Services.Donnees.CorpsMetier(CorpsMetierId)?.Nom ?? "";
    [JsonIgnore]
    public PdfJoint? PremierPdf => PiecesJointes.FirstOrDefault();
    [JsonIgnore]
    public string TextePdf => string.Join(" ", PiecesJointes.Select(p => p.Texte));
    [JsonIgnore]
    // Première ligne du descriptif
    public string Resume => Descriptif.Split('\n')[0].Trim();
}
// Note de suivi : répond aux cas "appeler X le 25 février" et "envoyée aujourd'hui, à relancer". Tiers est nullable car une note peut aussi concerner une affaire directement, sans tiers. DateAction est nullable, mais normalement toujours renseignée dès qu'une note existe.
// HeureRdv et DureeRdv sont nullables : la majorité des notes sont des suivis sans horaire. DureeRdv court en heures décimales (0,5 · 1 · 1,5 · 2 · 3 · 4).
// AvertiLe et RappelEnvoyeLe sont des timbres de passage : à quel moment on a regardé si une note arrivait, pour ne pas adresser le message deux fois.
public partial class NoteSuivi : ObservableObject
{
    public int Id { get; set; }
    public int Version { get; set; }
    [ObservableProperty] private DateTime? dateAction;       // date du RDV ou du suivi
    public int? AffaireId { get; set; }
    public int? TiersId { get; set; }
    public int? ChantierId { get; set; }
    [ObservableProperty] private bool cloturee;              // manuel : passe à vrai en fin de RDV
    public DateTime? DateCloture { get; set; }
    public int? ResponsableId { get; set; }                  // responsable de suivi
    // Responsables concernés par cette action, à qui le message est adressé.
    public ObservableCollection<int> ResponsableIds { get; set; } = new();
    // Collaborateurs concernés : même principe que ResponsableIds mais pour désigner
    // les salariés (manager corps d'état, chef de chantier, monteurs…). Ne portent pas
    // de mail — ne servent que de contexte à l'action.
    public ObservableCollection<int> SalarieIds { get; set; } = new();
    [ObservableProperty] private DateTime? avertiLe;         // on lui a déjà montré l'alerte
    /// <summary>
    /// Defaults to the day the object is created, not to DateAction.
    /// </summary>
    public DateTime? Date { get; set; } = DateTime.Today;
    public string Texte { get; set; } = "";
    public int JoursAvertissement { get; set; } = 3;
    [ObservableProperty] private TimeSpan? heureRdv;         // null sauf si note liée à un RDV précis placé sur le calendrier
    [ObservableProperty] private decimal? dureeRdv;          // heures : 0,5 · 1 · 1,5 · 2 · 3 · 4
    public DateTime? RappelEnvoyeLe { get; set; }
    public DateTime? ConfirmeLe { get; set; }
    /// <summary>Un rendez-vous : la note a un horaire placé sur le calendrier.</summary>
    [JsonIgnore] public bool EstRendezVous => HeureRdv != null;
    /// <summary>Une action datée, pas encore clôturée.</summary>
    [JsonIgnore] public bool EnAttente => !Cloturee && DateAction != null;
    /// <summary>
    /// A meeting closed on or after its own day still counts; closed on an earlier day it is
    /// treated as cancelled. Without both dates it counts whenever EstRendezVous holds.
    /// </summary>
    [JsonIgnore]
    // Un rendez-vous compte, sauf s'il a été clôturé avant sa date.
    public bool RdvCompte => EstRendezVous
        && (!(Cloturee && DateCloture is { } c && DateAction is { } a) || c.Date >= a.Date);
    [JsonIgnore]
    // L'horaire d'un rendez-vous : « ◷ 14 h 30 · 1 h 30 ». Vide quand il n'est
    // pas fixé.
    public string RdvTexte => HeureRdv is { } h
        ? $"◷ {h:hh\\:mm} · {Services.RendezVous.Duree(DureeRdv ?? 0)}"
        : "";
    [JsonIgnore]
    // Jour et heure ensemble, pour le tri des rendez-vous.
    public DateTime? DebutRdv => DateAction is { } d && HeureRdv is { } h
        ? d.Date + h : null;
    [JsonIgnore]
    public string NomRattachement =>
        (AffaireId is { } affaire ? Services.Donnees.Affaire(affaire)?.Libelle
        : TiersId is { } tiers ? Services.Donnees.Tiers(tiers)?.ToString()
        : ChantierId is { } chantier ? Services.Donnees.Chantier(chantier)?.Nom
        : ResponsableId is { } responsable ? Services.Donnees.Responsable(responsable)?.Nom
        : null)
        ?? "";

    // L'affaire de la note, pour la colonne des suivis d'un contact ; vide sans affaire.
    [JsonIgnore]
    public string NomAffaire => Services.Donnees.Affaire(AffaireId)?.Libelle ?? "";

    // Les interlocuteurs concernés, pour la colonne de la liste.
    [JsonIgnore]
    public string NomsResponsables =>
        Services.Donnees.NomsResponsables(ResponsableIds);

    /// <summary>
    /// Returns "Retard", "Bientot" or "" for the given day, comparing dates only. With
    /// JoursAvertissement = 3 and today the 10th, an action on the 9th is "Retard", the 10th to the
    /// 13th "Bientot", the 14th "".
    /// </summary>
    public string NiveauLe(DateTime aujourdhui)
    {
        if (!EnAttente) return "";
        // Relies on EnAttente being true only when DateAction has a value; otherwise this throws.
        var d = DateAction!.Value;
        if (d.Date < aujourdhui.Date) return "Retard";
        if (d.Date <= aujourdhui.Date.AddDays(JoursAvertissement)) return "Bientot";
        return "";
    }

    [JsonIgnore] public bool EnRetard => NiveauLe(DateTime.Today) == "Retard";
    [JsonIgnore] public bool Bientot => NiveauLe(DateTime.Today) == "Bientot";
    /// <summary>
    /// A note that is not waiting is neither late, nor due soon, nor on time, so the three flags
    /// can all be false at once.
    /// </summary>
    [JsonIgnore] public bool DansLesTemps => EnAttente && NiveauLe(DateTime.Today) == "";
    [JsonIgnore]
    // Première ligne du texte, seule affichée dans la liste des suivis.
    public string Resume => Texte.Split('\n')[0].Trim();

    /// <summary>
    /// A changed action date clears both stamps so the warning and the reminder can go out again
    /// for the new date, without being skipped as already sent.
    /// </summary>
    partial void OnDateActionChanged(DateTime? oldValue, DateTime? newValue)
    {
        // Si l'alerte se rapproche de nouveau, il y a quelque chose à lui
        // dire encore — un rendez-vous déplacé, une action reportée.
        if (oldValue is not null && oldValue != newValue)
        {
            AvertiLe = null;
            RappelEnvoyeLe = null;
        }
    }

    /// <summary>
    /// Only the reminder stamp is cleared: the warning depends on the date alone, while the
    /// reminder carries the time and duration.
    /// </summary>
    partial void OnHeureRdvChanged(TimeSpan? oldValue, TimeSpan? newValue)
    {
        if (oldValue is not null && oldValue != newValue) RappelEnvoyeLe = null;
    }

    partial void OnDureeRdvChanged(decimal? oldValue, decimal? newValue)
    {
        if (oldValue is not null && oldValue != newValue) RappelEnvoyeLe = null;
    }
}

public partial class PdfJoint : ObservableObject
{
    private readonly bool suivie;
    private bool remise;

    public string Nom { get; }
    [ObservableProperty] private string designation;

    public PdfJoint(string nom, string designation)
    {
        Nom = nom;
        Designation = designation;
        suivie = true;
    }

    partial void OnDesignationChanged(string oldValue, string newValue)
    {
        // The constructor assigns Designation before setting suivie, so the first assignment never
        // reaches the check; remise stops the rollback assignment from re-entering this handler.
        if (!suivie || remise) return;
        // When DesignationChangee returns false, the previous designation is put back, so a rename
        // only stands once that call accepts it.
        if (Services.Donnees.DesignationChangee(this)) return;   // enregistrée, déjà notée
        remise = true;
        Designation = oldValue;
        remise = false;
    }

    /// <summary>
    /// Reads the date from names shaped like an optional capital letter, digits, then
    /// yyyyMMdd-HHmmss between hyphens; any other name, or an impossible date, gives null.
    /// </summary>
    public DateTime? DateAjout
    {
        get
        {
            // Date d'ajout lue dans le nom du fichier.
            var m = System.Text.RegularExpressions.Regex.Match(
                Nom, @"^[A-Z]?\d+-(\d{8}-\d{6})-");
            return m.Success && DateTime.TryParseExact(m.Groups[1].Value,
                "yyyyMMdd-HHmmss", System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out var d) ? d : null;
        }
    }
    public string Texte { get; init; } = "";

    // Nom de fichier sans l'extension .pdf
    public static string DesignationParDefaut(string fichier) =>
        !Path.GetExtension(fichier).Equals(".pdf", StringComparison.OrdinalIgnoreCase)
            ? fichier
            : Path.GetFileNameWithoutExtension(fichier);

    public override string ToString() => Designation;
}
