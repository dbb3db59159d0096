/*
 * Tiers holds a contact's saved fields, plus computed properties marked JsonIgnore that query the
 * shared Services.Donnees collections again on every read, so they are never stored and always
 * reflect the current data. Interlocuteur holds the people listed on a contact, with observable
 * properties so that edits notify bound views.
 */
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.Models;

public class Tiers : ObservableObject
{
    public int Id { get; set; }
    public int Version { get; set; }
    public bool Fournisseur { get; set; }
    /// <summary>
    /// Mirrors Fournisseur and is left out of JSON, so only Fournisseur is saved.
    /// </summary>
    [JsonIgnore] public bool EstFournisseur => Fournisseur;
    public bool Apporteur { get; set; }
    public bool Particulier { get; set; }
    public int? CategorieId { get; set; }
    public bool Potentiel { get; set; }

    /// <summary>
    /// Builds a new list on each read, ordered by descending Id; changing this list does not change
    /// Services.Donnees.Affaires. NomsResponsables and Statut also go through the shared data on
    /// every read.
    /// </summary>
    [JsonIgnore] public List<Affaire> Affaires => Services.Donnees.Affaires.Where(a => a.TiersId == Id).OrderByDescending(a => a.Id).ToList();
    [JsonIgnore] public string NomsResponsables => Services.Donnees.NomsResponsables(Affaires.SelectMany(a => a.ResponsableIds).Distinct());
    [JsonIgnore] public string Statut => Services.Relations.Statut(this, Services.Donnees.Affaires);
    /// <summary>
    /// Runs ControleCommandes over every order and document, then keeps only this contact's rows,
    /// so each read pays for the full check.
    /// </summary>
    [JsonIgnore] public List<CommandeAVoir> CommandesEnCours => Services.Donnees.ControleCommandes(Services.Donnees.Commandes, Services.Donnees.Documents).Where(x => x.Commande.TiersId == Id).ToList();

    // les documents du contact, les plus récents d'abord
    [JsonIgnore] public List<Document> DevisNonPerdus => Services.Donnees.Documents.Where(d => d.TiersId == Id && d.Type == TypeDocument.Devis && d.Statut != "Refusé").OrderByDescending(d => d.Date).ToList();
    /// <summary>
    /// Unlike DevisNonPerdus, no status is filtered out: every invoice of the contact, newest date
    /// first.
    /// </summary>
    [JsonIgnore] public List<Document> FacturesDepliees => Services.Donnees.Documents.Where(d => d.TiersId == Id && d.Type == TypeDocument.Facture).OrderByDescending(d => d.Date).ToList();
    public string Nom { get; set; } = "";
    public string Societe { get; set; } = "";
    public string NumeroFiscal { get; set; } = "";
    public string Email { get; set; } = "";
    public string Langue { get; set; } = "fr";
    public string Telephone { get; set; } = "";
    public string Adresse { get; set; } = "";
    public string CodePostal { get; set; } = "";
    public string Ville { get; set; } = "";
    public string Pays { get; set; } = "ES";
    public string Iban { get; set; } = "";
    public string Notes { get; set; } = "";
    public string LibellesBanqueOublies { get; set; } = "";
    public ObservableCollection<Interlocuteur> Interlocuteurs { get; set; } = new();

    /// <summary>Le nom affiché du tiers.</summary>
    [JsonIgnore] public string Libelle => ToString();

    public override string ToString()
    {
        // With Societe "S" and Nom "N" this gives "S - N"; with only one of them, that one; with
        // neither, the numbered label built from Id.
        if (!string.IsNullOrWhiteSpace(Societe)) return string.IsNullOrWhiteSpace(Nom) ? Societe : Societe + " - " + Nom;
        if (!string.IsNullOrWhiteSpace(Nom)) return Nom;
        return Services.Langues.F(T.Mod_ContactNum, Id);
    }

    /// <summary>
    /// Unlike ToString, shows the company alone and moves Nom to SousTitre only when both are
    /// filled.
    /// </summary>
    [JsonIgnore] public string Titre => !string.IsNullOrWhiteSpace(Societe) ? Societe : !string.IsNullOrWhiteSpace(Nom) ? Nom : Services.Langues.F(T.Mod_ContactNum, Id);
    [JsonIgnore] public string SousTitre => !string.IsNullOrWhiteSpace(Societe) && !string.IsNullOrWhiteSpace(Nom) ? Nom : "";

    [JsonIgnore] public string Initiales
    {
        get
        {
            // Splits on spaces, hyphens and apostrophes and keeps words starting with a letter, so
            // "la-forge 2" gives "LF". With no such word the first character is kept as is, and
            // "?" is used only when Titre is empty.
            var mots = Titre.Split(new[] { ' ', '-', '\'' }, StringSplitOptions.RemoveEmptyEntries).Where(m => char.IsLetter(m[0])).ToList();
            if (mots.Count > 0) return string.Concat(mots.Take(2).Select(m => char.ToUpperInvariant(m[0])));
            return Titre.Length > 0 ? Titre[..1] : "?";
        }
    }
    [JsonIgnore] public string StatutCode => Services.Relations.CodeStatut(this, Services.Donnees.Affaires);
    /// <summary>
    /// Neither value is computed here or saved; they hold whatever was last assigned.
    /// </summary>
    [JsonIgnore] public string StatutFournisseur { get; set; } = "";
    [JsonIgnore] public string StatutFournisseurCode { get; set; } = "";
}

public partial class Interlocuteur : ObservableObject
{
    public int Id { get; set; }
    [ObservableProperty] string nom = "";
    [ObservableProperty] string fonction = "";
    [ObservableProperty] string telephone = "";
    [ObservableProperty] string email = "";
    /// <summary>
    /// Only Fonction is trimmed, so Fonction " achats " gives "Nom (achats)".
    /// </summary>
    public override string ToString() => string.IsNullOrWhiteSpace(Fonction) ? Nom : $"{Nom} ({Fonction.Trim()})";
}
