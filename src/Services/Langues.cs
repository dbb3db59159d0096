using System.Globalization;

namespace DalsaLix.Services;

/// <summary>
/// Les langues de l'application, la culture de l'interface et la traduction des
/// libellés codés.
/// </summary>
public static class Langues
{
    /// <summary>Les langues chargées ; la première sert de repli.</summary>
    public static readonly string[] Codes = { "fr", "es", "en" };

    /// <summary>Le français coupe à l'espace fine ; ni l'anglais ni l'espagnol ne s'en servent.</summary>
    private static readonly CultureInfo Francais = Langues.SansEspaceFine(CultureInfo.GetCultureInfo("fr-FR"));

    /// <summary>Libellé codé → nom de ressource.</summary>
    private static readonly Dictionary<string, string> Affichages = new()
    {
        ["Brouillon"] = "Code_Brouillon",
        ["Émise"] = "Code_Emise",
        ["Annulée"] = "Code_Annulee",
        ["Reçue"] = "Code_Recue",
        ["À vérifier"] = "Code_AVerifier",
        ["Contestée"] = "Code_Contestee",
        ["À traduire"] = "Code_ATraduire",
        ["Envoyé"] = "Code_Envoye",
        ["Accepté"] = "Code_Accepte",
        ["Refusé"] = "Code_Refuse",
        ["Sans facture"] = "Code_SansFacture",
        ["Facture partielle"] = "Code_FacturePartielle",
        ["Validée"] = "Code_Validee",
        ["Sans règlement"] = "Code_SansReglement",
        ["À rapprocher"] = "Code_ARapprocher",
        ["Rapprochée en partie"] = "Code_RapprocheeEnPartie",
        ["Rapprochée"] = "Code_Rapprochee",
        ["Rapproché"] = "Code_Rapproche",
        ["Partiellement rapproché"] = "Code_PartiellementRapproche",
        ["Facture à réclamer"] = "Code_FactureAReclamer",
        ["Paiement de la carte"] = "Code_PaiementCarte",
        ["Virement"] = "Code_Virement",
        ["Chèque"] = "Code_Cheque",
        ["Espèces"] = "Code_Especes",
        ["Carte bancaire"] = "Code_CarteBancaire",
        ["Prélèvement"] = "Code_Prelevement",
        ["Payé perso"] = "Code_PayePerso",
        ["En cours"] = "Code_EnCours",
        ["Clôturé"] = "Code_Cloture",
        ["Toutes"] = "Code_Toutes",
        ["Non rapprochées"] = "Code_NonRapprochees",
        ["Débits"] = "Code_Debits",
        ["Crédits"] = "Code_Credits",
        ["Erreurs de lecture"] = "Code_ErreursLecture",
        ["Écarts d'arrondi"] = "Code_EcartsArrondi",
        ["Sans catégorie"] = "Code_SansCategorie",
        ["Factures et commandes"] = "Code_FacturesEtCommandes",
        ["Factures clients"] = "Code_FacturesClients",
        ["Bulletins"] = "Code_Bulletins",
        ["Compte courant"] = "Code_CompteCourant",
        ["Impôts et taxes"] = "Code_ImpotsEtTaxes",
        ["Impayée"] = "Code_DocImpayee",
        ["Partiellement réglée"] = "Code_DocPartielle",
        ["Réglée"] = "Code_DocReglee",
        ["Réglée non rapprochée"] = "Code_DocRegleeNonRapprochee",
        ["Impayé"] = "Code_BulImpaye",
        ["Partiellement payé"] = "Code_BulPartiel",
        ["Payé"] = "Code_BulPaye",
        ["Erreur"] = "Code_Erreur",
        ["À traiter"] = "Code_ATraiter",
        ["Rapprochés"] = "Code_Rapproches",
        ["Tous"] = "Code_Tous",
        ["Paiement sans facture"] = "Code_PaiementSansFacture",
        ["Banque"] = "Rimp_Banque",
        ["Carte"] = "Rimp_Carte",
    };

    /// <summary>
    /// Une culture sans espace fine comme séparateur de groupes : partout où le texte
    /// est assemblé par le code plutôt que voulu par un moteur d'images — le PDF,
    /// Word, la grille. Une culture qui ne s'en sert pas revient telle quelle.
    /// </summary>
    public static CultureInfo SansEspaceFine(CultureInfo c)
    {
        // The culture is cloned only when it uses U+202F for numbers or currency. Otherwise the
        // same instance comes back unchanged.
        if (c.NumberFormat.NumberGroupSeparator != "\u202F"
         && c.NumberFormat.CurrencyGroupSeparator != "\u202F")
            return c;
        // Shared cultures from GetCultureInfo are read-only, so changes need a writable clone.
        var hors = (CultureInfo)c.Clone();
        // The percent separator changes too, so percentages keep the same spacing as amounts.
        hors.NumberFormat.CurrencyGroupSeparator
            = hors.NumberFormat.PercentGroupSeparator
            = hors.NumberFormat.NumberGroupSeparator = "\u00A0";
        return hors;
    }

    /// <summary>
    /// La langue de l'interface ; un code de langue que l'application ne charge pas
    /// retombe sur le français.
    /// </summary>
    public static string Courante
        => Array.IndexOf(Codes, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) >= 0
            ? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName
            : Codes[0];

    /// <summary>
    /// La culture d'un code de langue ; l'anglais se lit en <c>en-GB</c>.
    /// </summary>
    public static CultureInfo Culture(string code) => CultureInfo.GetCultureInfo(code == "en" ? "en-GB" : code);

    /// <summary>
    /// Setting only the current thread would leave new threads on the old culture. Setting only the
    /// default would miss the thread already running. Both are set, cleared of the thin space.
    /// </summary>
    public static void Appliquer(string code)
    {
        // "en" becomes en-GB. A code outside Codes is passed to GetCultureInfo as is.
        CultureInfo c = SansEspaceFine(Culture(code));
        CultureInfo.DefaultThreadCurrentUICulture = c;
        CultureInfo.CurrentUICulture = c;
    }

    /// <summary>
    /// Un format composé avec la culture française, sans espace fine.
    /// </summary>
    public static string F(string modele, params object[] valeurs)
        => string.Format(Francais, modele, valeurs);

    /// <summary>Deux-points à la française, précédés d'une espace ; sans elle ailleurs.</summary>
    public static string Deux(string libelle, string? langue = null)
        => libelle + ((langue ?? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) == "fr"
            ? " : "
            : ": ");

    /// <summary>
    /// Un texte des ressources dans une langue donnée, sans rapport avec celle de
    /// l'interface ; le nom lui-même à défaut.
    /// </summary>
    public static string Texte(string nom, string langue)
        => T.ResourceManager
               .GetString(nom, CultureInfo.GetCultureInfo(langue)) ?? nom;

    /// <summary>
    /// Un libellé codé se lit dans la langue demandée, celle de l'interface à défaut ;
    /// tout autre est une donnée de l'utilisateur, rendue telle quelle.
    /// </summary>
    public static string Affichage(string? code, string? langue = null)
        => code is null
               ? ""
               : Affichages.TryGetValue(code, out var nom)
                   ? Texte(nom, langue ?? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                   : code;
}
