using DalsaLix.Models;
using System.Globalization;

namespace DalsaLix.Services
{
    /// <summary>
    /// Le contenu d'un PDF (un document ou un état), tout en forme et déjà dans la langue voulue (FR ou EN).
    /// </summary>
    public record ContenuPdf(
        string Titre,                       // FACTURE
        string Numero,
        IReadOnlyList<string> Dates,
        string NomEmetteur,
        IReadOnlyList<string> Emetteur,
        string LibelleDestinataire,
        string NomDestinataire,
        IReadOnlyList<string> Destinataire,
        string Objet,
        IReadOnlyList<string> EnTetes,
        IReadOnlyList<LigneContenu> Lignes,
        IReadOnlyList<(string Libelle, string Montant, bool Fort)> Totaux,
        string TitreConditions,
        string Conditions,
        string Virement,
        string Mentions,
        byte[] Logo,
        string Langue,
        string ModelePage,                  // « Page 1 / 2 », déjà dans la langue
        IReadOnlyList<PhotoContenu> Photos = null)
    {
        /// <summary>Rend le contenu du document dans la langue voulue.</summary>
        public static ContenuPdf De(Document d, decimal regle)
        {
            // Anything that is not an invoice is worded as a quote.
            bool fac = d.Type == TypeDocument.Facture;
            bool versClient = d.Sens == Sens.Client;
            // le tiers du document : pour une facture au client, celui de l'affaire s'il y en a une
            var tiers = Donnees.Tiers(versClient && fac ? d.Affaire?.TiersId ?? d.TiersId : d.TiersId);
            // un document au client part dans sa langue ; les autres se lisent comme l'affichage
            string langue = versClient
                ? (tiers?.Langue ?? "fr")
                : System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            string Texte(string nom) => Langues.Texte(nom, langue);

            // Amounts use the language's culture without the fine space used as a group separator,
            // e.g. 1234.5 prints as "1 234,50 €" in French.
            var culture = Langues.SansEspaceFine(Langues.Culture(langue));
            string Montant(decimal m) => m.ToString("N2", culture) + " €";
            // Trailing zeros are dropped, so 20.00 prints as "20" and 5.50 as "5,5".
            string Nombre(decimal n) => n.ToString("0.##", culture);
            // libellé + deux-points, prêt à recevoir la donnée
            string Libelle(string nom) => Langues.Deux(Texte(nom), langue);

            // l'émetteur et le destinataire suivent le sens du document
            var s = Donnees.Societe;
            // With no third party the party side prints with an empty name and no address lines
            // instead of failing.
            var lignesTiers = tiers != null ? Impression.LignesCoordonnees(tiers, langue) : [];
            string nomTiers = tiers != null ? tiers.ToString() : "";
            var lignesSociete = Impression.LignesCoordonnees(s, langue);
            // For a supplier document the roles swap: the third party issues and the company
            // receives.
            var emetteur = versClient ? lignesSociete : lignesTiers;
            string nomEmetteur = versClient ? s.Nom : nomTiers;
            var destinataire = versClient ? lignesTiers : lignesSociete;
            string nomDestinataire = versClient ? nomTiers : s.Nom;

            string typeDoc = fac ? "Type_Facture" : "Type_Devis";
            // Upper-casing uses the document's language culture, not the current UI culture, so
            // the title follows the customer's language.
            string titreDoc = (versClient ? Texte(typeDoc) : Langues.F(Texte("Imp_DocFournisseur"), Texte(typeDoc))).ToUpper(CultureInfo.GetCultureInfo(langue));

            // la date du document (si elle existe) puis la date d'échéance
            var defaut = "";
            // A missing date gives an empty entry that is filtered out below, so only dates that
            // exist are printed.
            var dates = new[]
            {
                d.Date == null ? defaut : Libelle("Commun_Date") + Impression.Date(d.Date),
                d.Echeance == null ? defaut : Langues.Deux(Langues.Texte(fac ? "DocVM_Echeance" : "DocVM_ValableJusquau", langue), langue) + Impression.Date(d.Echeance),
            };

            // les totaux : HT, puis chaque taux de TVA, puis TTC, puis pour une facture la somme déjà réglée et le reste
            var totaux = new List<(string, string, bool)>
            {
                (Texte("Commun_TotalHT"), Montant(d.TotalHT), false),
            };
            // un TTC imposé au document ne donne qu'une ligne de TVA
            totaux.AddRange(d.TotalTtcDocument == null
                ? d.TvaParTaux.Select(t => ($"{Texte("Commun_TVA")} {Nombre(t.Taux)} %{(d.TvaParTaux.Count > 1 ? $" {Texte("Imp_Sur")} {Montant(t.Base)}" : "")}", Montant(t.Tva), false))
                : [(Texte("Commun_TVA"), Montant(d.TotalTva), false)]);
            // The TTC and remaining lines are flagged strong so they stand out; the order of
            // entries is the order printed.
            totaux.Add((Texte("Commun_TotalTTC"), Montant(d.TotalTTC), true));
            if (fac)
            {
                // Only invoices carry paid and remaining amounts; quotes stop at the TTC total.
                totaux.Add((Texte("Imp_DejaRegle"), Montant(regle), false));
                // A negative remainder is printed as is when more has been paid than the TTC
                // total; nothing here clamps it.
                totaux.Add((Texte("Chantier_ResteAPayer"), Montant(d.TotalTTC - regle), true));
            }

            var conditions = d.ConditionsImprimees(langue, s);
            // The bank transfer line is shown only on customer documents and only when an IBAN is
            // set.
            var virement = versClient && s.Iban != "" ? Langues.F(Texte("Imp_VirementIban"), s.Iban) : "";

            return new ContenuPdf(
                Titre: titreDoc,
                Numero: d.Numero,
                Dates: [.. dates.Where(x => x != "")],
                NomEmetteur: nomEmetteur, Emetteur: emetteur,
                LibelleDestinataire: Texte(versClient ? "Commun_Client" : "Imp_Destinataire"),
                NomDestinataire: nomDestinataire, Destinataire: destinataire,
                Objet: d.ObjetImprime(langue) is { Length: > 0 } o ? Libelle("Commun_Objet") + o : "",
                EnTetes: [Texte("Commun_Designation"), Texte("Imp_Qte"), Texte("Doc_PrixUnitaireHT"), Texte("Doc_TvaPourcent"), Texte("Commun_TotalHT")],
                // une quantité nulle ne montre que la désignation
                Lignes: [.. d.Lignes.Select(l => l.Quantite == 0
                    ? new LigneContenu(d.DesignationEn(l, langue), "", "", "", "", [.. l.Photos.ToArray()])
                    : new LigneContenu(d.DesignationEn(l, langue),
                        Nombre(l.Quantite) + (l.NomUnite == "" ? "" : " " + l.NomUnite), Montant(l.PrixApplique),
                        Nombre(l.TauxTva), Montant(l.TotalHT), [.. l.Photos.ToArray()]))],
                Totaux: totaux,
                TitreConditions: Texte("Imp_Conditions"), Conditions: conditions, Virement: virement,
                Mentions: versClient ? s.Mentions.Trim() : "",
                Logo: s.Logo, Langue: langue, ModelePage: Texte("Imp_Page"));
        }
    }
}
