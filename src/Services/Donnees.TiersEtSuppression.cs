/*
 * Holds the helpers that bring a supplier quote read from a PDF into a price request, match the
 * identity read from a document against known third parties, and prepare deletions. AppliquerPdf
 * hands the identity to TrouverOuCreerTiers, which relies on MemeTiers and, for a supplier with no
 * match, prepares a new third party. Blocage gives the message explaining why an element cannot be
 * deleted, or null, by looking for records that still reference it. MessageSuppression builds the
 * confirmation text, always ending with T.Sup_Definitive. MettreAJourFacturesSociales recomputes
 * one month's social taxes, dropping the unpaid ones that come out at zero and saving the rest.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DalsaLix.Models;
using DalsaLix.ViewModels;

namespace DalsaLix.Services;

public static partial class Donnees
{
    /// <summary>
    /// Donnees exclusivement entrantes d'une demande de prix, telles que lues dans
    /// le PDF d'une offre du fournisseur : aucune valeur metier n'est devinee ni
    /// calculee ici, ce qui etait ecrit est ecrit.
    /// </summary>
    public static List<string> AppliquerPdf(DemandePrix d, DonneesPdf p)
    {
        // Collects warnings for the caller; an empty list means the supplier and the amount were
        // both found.
        List<string> champs = [];
        // The snapshot is taken before the lookup, so any third party returned that was not
        // already known counts as newly prepared.
        var connus = TousLesTiers.ToHashSet();
        // Searching as a supplier restricts matching to suppliers and allows a new one to be
        // prepared when nothing matches.
        Tiers? tiers = TrouverOuCreerTiers(p.Tiers, Sens.Fournisseur);
        if (tiers != null)
        {
            // Only a supplier created from this PDF is flagged as potential; an existing one keeps
            // its flag.
            if (!connus.Contains(tiers))
                tiers.Potentiel = true;
            // A null result leaves the request's current TiersId untouched.
            d.TiersId = tiers.Id;
        }
        else
            champs.Add("fournisseur non reconnu");

        d.Numero = p.Numero.Trim();
        // An unreadable date yields null, so the request keeps the date it already had.
        d.Date = LecturePdf.Date(p.Date) ?? d.Date;
        // A total of zero is read as not found: 0 gives a null MontantHT and the warning below,
        // while 1250.5 is stored as is.
        d.MontantHT = p.TotalHT != 0 ? p.TotalHT : null;
        if (d.MontantHT is null)
            champs.Add("montant non trouvé");

        // The PDF subject fills the description only when it is blank or whitespace, so text
        // already entered is kept.
        if (d.Descriptif.Trim() == "")
            d.Descriptif = p.Objet;
        return champs;
    }

    /// <summary>
    /// Une demande de meme fournisseur et meme reference : c'est celle que
    /// remplace un re-import, jamais une duplication.
    /// </summary>
    public static DemandePrix? DemandeEnDouble(DemandePrix d) =>
        d.TiersId != 0 && d.Numero.Trim() != ""
            ? DemandesPrix.FirstOrDefault(x => !ReferenceEquals(x, d) && x.TiersId == d.TiersId && x.Numero.Trim() == d.Numero.Trim())
            : null;

    // Retrouve parmi les tiers connus (tous pour un client, les fournisseurs
    // sinon) celui qui correspond a ces donnees : meme numero fiscal, sinon meme
    // societe ou meme nom. Faute de correspondance, un client n'est jamais cree ;
    // un fournisseur est prepare d'apres l'identite extraite du document.
    public static Tiers? TrouverOuCreerTiers(TiersPdf p, Sens sens)
    {
        // With no name, company or tax number there is nothing to match, and AppliquerPdf then
        // reports an unrecognised supplier.
        if (p.Nom == "" && p.Societe == "" && p.NumeroFiscal == "")
            return null;
        // A client search looks at every third party, a supplier search only at those flagged
        // Fournisseur; the first match in collection order wins.
        var existant = TousLesTiers.FirstOrDefault(c => (sens == Sens.Client || c.Fournisseur) && MemeTiers(c, p));
        // A match is returned as is: its fields are not refreshed from the document.
        if (existant != null)
            return existant;
        // No client is ever created from a document.
        if (sens == Sens.Client)
            return null;
        // Un fournisseur designe uniquement par son NIF (pas de nom ni de
        // societe sur la facture) recoit un nom generique.
        if (p.Nom == "" && p.Societe == "")
            p = p with { Nom = "Fournisseur NIF " + p.NumeroFiscal };
        // The fields below are copied exactly as read, without cleaning.
        var t = NouveauTiers(true);
        t.Nom = p.Nom;
        t.Societe = p.Societe;
        t.NumeroFiscal = p.NumeroFiscal;
        t.Adresse = p.Adresse;
        t.CodePostal = p.CodePostal;
        t.Ville = p.Ville;
        t.Email = p.Email;
        t.Telephone = p.Telephone;
        // Country and language are set only when a country was read; otherwise the values from
        // NouveauTiers stay.
        if (p.Pays != "")
        {
            // Pays receives the code from ListePays, while the language is looked up from the same
            // text read from the document.
            t.Pays = ListePays.Code(p.Pays);
            t.Langue = ListePays.LangueDe(p.Pays);
        }
        return t;
    }

    // Le numero fiscal (SIREN/SIRET, NIF, CIF...) est l'identifiant le plus stable
    // d'une facture a l'autre ; la Societe d'abord, puis le Nom pour un particulier
    // sans societe. Les deux numeros doivent etre renseignes pour les comparer.
    public static bool MemeTiers(Tiers c, TiersPdf p)
    {
        // Keeps only letters and digits, in upper case: "b-12.345.678" becomes "B12345678".
        static string N(string s) => new(s.Where(char.IsLetterOrDigit).Select(char.ToUpperInvariant).ToArray());

        // Le prefixe "ES" d'un numero intracommunautaire espagnol (11 caracteres)
        // ne fait pas partie du numero national : une facture qui mentionne le
        // CIF sans prefixe ("B12345678") designe le meme fournisseur.
        static string Nif(string s)
        {
            string n = N(s);
            // "ES B12345678" normalises to "ESB12345678", 11 characters starting with ES, so
            // "B12345678" is compared; any other length keeps the full number.
            return n.Length == 11 && n.StartsWith("ES")
                ? n[2..]
                : N(s);
        }

        // When both sides have a tax number, it alone decides: different numbers mean different
        // parties even if the names are identical.
        if (Nif(p.NumeroFiscal) != "" && Nif(c.NumeroFiscal) != "")
            return Nif(p.NumeroFiscal) == Nif(c.NumeroFiscal);
        // The PDF's company, when present, is compared with the known company; otherwise the
        // personal names are compared.
        return p.Societe != ""
            ? Egal(c.Societe, p.Societe)
            : Egal(c.Nom, p.Nom);

        // An empty known value never matches; the comparison ignores case and accents, so
        // "Électricité" equals "ELECTRICITE".
        static bool Egal(string a, string b) => N(a) != "" && string.Compare(N(a), N(b), CultureInfo.InvariantCulture, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) == 0;
    }

    /// <summary>
    /// True when the name read from the bank line is not, after normalisation, contained in any of
    /// our own names or aliases, nor contains one of them; an empty or null name gives false.
    /// </summary>
    public static bool AutreSociete(string? ordenante)
    {
        // Same letters-and-digits upper-case normalisation as in MemeTiers, with null read as
        // empty.
        static string N(string? t) => new((t ?? "").Where(char.IsLetterOrDigit).Select(char.ToUpperInvariant).ToArray());
        string lu = N(ordenante);
        // Empty entries, from a trailing comma for example, are skipped because every string
        // contains the empty string and would match. With our name "ACME", "Acme S.L." reads
        // "ACMESL", which contains it, so it is not another company.
        return lu != "" && !Societe.AutresNoms.Split(',').Append(Societe.Nom)
            .Select(N).Any(nom => nom != "" && (lu.Contains(nom) || nom.Contains(lu)));
    }

    /// <summary>
    /// Builds the warning shown when the bank line names another company instead of ours.
    /// </summary>
    public static string ProblemeOrdenante(string ordenante) => $"{MarqueOrdenante} « {ordenante} » au lieu de {Societe.Nom}";

    // Message expliquant pourquoi l'element ne peut pas etre supprime, null sinon.
    public static string? Blocage(object? element) =>

        element switch
        {
            PosteBudget p when p.Initial && BudgetChantier.InitialFige(p.ChantierId, Budgets) =>
                T.Blo_BudgetInitialFige,
            LigneCompteCourant cc when ReglementsPar.CompteCourant[cc.Id].Any() =>
                T.Blo_CompteCourant,
            Impot i when ReglementsPar.Impot[i.Id].Any() =>
                T.Blo_Impot,
            Tiers c when
                Documents.Any(d => d.TiersId == c.Id) ||
                Reglements.Any(r => r.TiersId == c.Id) ||
                Commandes.Any(x => x.TiersId == c.Id) ||
                DemandesPrix.Any(x => x.TiersId == c.Id) ||
                Notes.Any(n => n.TiersId == c.Id) ||
                Affaires.Any(a => a.TiersId == c.Id)
                    => Langues.F(T.Blo_Contact, c),
            Affaire a when
                Documents.Any(d => d.AffaireId == a.Id) ||
                DemandesPrix.Any(x => x.AffaireId == a.Id)
                    => Langues.F(T.Blo_Affaire, a),
            Categorie cat when
                TousLesTiers.Any(c => c.CategorieId == cat.Id) ||
                Commandes.Any(x => x.CategorieId == cat.Id) ||
                Documents.Any(d => d.CategorieId == cat.Id) ||
                Documents.Any(d => d.Lignes.Any(x => x.CategorieId == cat.Id || x.Detail.Any(y => y.CategorieId == cat.Id))) ||
                Budgets.Any(b => b.CategorieId == cat.Id)
                    => Langues.F(T.Blo_Categorie, cat),
            Chantier ch when
                Commandes.Any(x => x.ChantierId == ch.Id) ||
                Documents.Any(d => d.ChantierId == ch.Id) ||
                Affaires.Any(a => a.ChantierId == ch.Id)
                    => Langues.F(T.Blo_Chantier, ch),
            Chantier ch when Heures.Any(h => h.ChantierId == ch.Id)
                => Langues.F(T.Blo_ChantierHeures, ch),
            Chantier ch when Plannings.Any(p => p.ChantierId == ch.Id)
                => Langues.F(T.Blo_ChantierPlanning, ch),
            Salarie sal when
                Bulletins.Any(b => b.SalarieId == sal.Id) ||
                Reglements.Any(r => r.SalarieId == sal.Id)
                    => Langues.F(T.Blo_Salarie, sal),
            Salarie sal when Heures.Any(h => h.SalarieId == sal.Id)
                => Langues.F(T.Blo_SalarieHeures, sal),
            Salarie sal when Absences.Any(a => a.SalarieId == sal.Id)
                => Langues.F(T.Blo_SalarieAbsences, sal),
            Salarie sal when Plannings.Any(p => p.SalarieId == sal.Id)
                => Langues.F(T.Blo_SalariePlanning, sal),
            Salarie sal when Documents.Any(d => d.Lignes.Any(l => l.MainOeuvre.Any(m => m.SalarieId == sal.Id)))
                => Langues.F(T.Blo_SalarieOuvrage, sal),
            Planning pl when Chantier(pl.ChantierId) is { Ouvert: false } chantierFerme
                => Langues.F(T.Inc_PlanningChantierFerme, chantierFerme),
            BulletinSalaire b when ReglementsPar.Bulletin[b.Id].Any()
                => Langues.F(T.Blo_Bulletin, b.LibellePeriode),
            Responsable rd when
                Affaires.Any(a => a.ResponsableIds.Contains(rd.Id)) ||
                Notes.Any(n => n.ResponsableId == rd.Id) ||
                Chantiers.Any(c => c.ResponsableIds.Contains(rd.Id))
                    => Langues.F(T.Blo_Responsable, rd),
            OrigineContact og when Affaires.Any(a => a.OrigineId == og.Id)
                => Langues.F(T.Blo_Origine, og),
            Unite u when Documents.Any(d => d.Lignes.Any(l => l.UniteId == u.Id))
                => Langues.F(T.Blo_Unite, u),
            CorpsMetier cm when DemandesPrix.Any(x => x.CorpsMetierId == cm.Id)
                => Langues.F(T.Blo_CorpsMetier, cm),
            // Une facture rapprochee d'un reglement ne se supprime pas.
            Document d when d is { Type: TypeDocument.Facture } && ReglementsPar.Facture[d.Id].Any()
                => Langues.F(T.Blo_Facture, d.Numero),
            _ => null
        };

    // Texte de confirmation de la suppression d'un element.
    public static string MessageSuppression(object? element) =>

            (element switch
            {
                Tiers c => Langues.F(T.Sup_Contact, c),
                Affaire a when
                    Notes.Count(n => n.AffaireId == a.Id) is var n and > 0
                    => Langues.F(T.Sup_AffaireEtActions, a, n),
                Affaire a
                    => Langues.F(T.Sup_Affaire, a),
                Document { Type: TypeDocument.Facture, Sens: Sens.Client } d
                    => Langues.F(T.Sup_FactureClient, d.Numero),
                Document { Type: TypeDocument.Facture } d
                    => Langues.F(T.Sup_FactureFournisseur, d.Numero),
                Document d
                    => Langues.F(T.Sup_Devis, d.Numero),
                Salarie sal =>
                    Langues.F(T.Sup_Salarie, sal),
                Categorie cat =>
                    Langues.F(T.Sup_Categorie, cat),
                Chantier chantier =>
                    Langues.F(T.Sup_Chantier, chantier) + (Budgets.Count(b => b.ChantierId == chantier.Id) is var n and > 0 ? "\n" + Langues.F(T.Sup_ChantierBudget, n) : ""),
                NoteSuivi =>
                    T.Sup_Note,
                Responsable rd =>
                    Langues.F(T.Sup_Responsable, rd),
                OrigineContact og =>
                    Langues.F(T.Sup_Origine, og),
                Scenario sc =>
                    Langues.F(T.Sup_Scenario, sc),
                Unite u =>
                    Langues.F(T.Sup_Unite, u),
                PosteBudget b =>
                    Langues.F(b.Initial ? T.Sup_BudgetInitial : T.Sup_BudgetCorrection, b.NomCategorie, Impression.Euro(b.Montant), b.Raison),
                CorpsMetier cm =>
                    Langues.F(T.Sup_CorpsMetier, cm),
                DemandePrix =>
                    T.Sup_DemandePrix,
                LigneCompteCourant cc =>
                    Langues.F(T.Sup_CompteCourant, Impression.Date(cc.Date), Impression.Euro(cc.Montant)),
                Impot i =>
                    Langues.F(T.Sup_Impot, i.Nom, Impression.Euro(i.Montant)),
                BulletinSalaire b =>
                    Langues.F(T.Sup_Bulletin, b.LibellePeriode, b.NomSalarie),
                Commande cmd when FacturesDeCommande(cmd.Id) is { Count: > 0 } sf =>
                    Langues.F(T.Sup_CommandeFactures, cmd.Numero, sf.Count, string.Join(", ", sf.Select(x => x.Numero))),
                Commande cmd =>
                    Langues.F(T.Sup_Commande, cmd.Numero),
                MouvementBancaire m =>
                    Langues.F(T.Sup_Mouvement, Impression.Date(m.Date), Impression.Euro(m.Montant)) +
                    (m.Affecte == 0 ? "" : T.Sup_MouvementReglements) + T.Sup_MouvementReimport,
                HeuresChantier h =>
                    Langues.F(T.Sup_Heures, Impression.Date(h.Date), h.NomSalarie, h.Heures),
                Planning p =>
                    Langues.F(T.Sup_Planning, p.NomSalarie, p.NomChantier, Impression.Date(p.Du), Impression.Date(p.Au)),
                Reglement r =>
                    Langues.F(T.Sup_Reglement, Impression.Euro(r.Montant), Impression.Date(r.Date)),
                _ =>
                    T.Sup_Element
            })
            + T.Sup_Definitive;



    /// <summary>
    /// Recomputes the social taxes of a single month from all pay slips, then persists the outcome.
    /// </summary>
    static void MettreAJourFacturesSociales(DateTime mois)
    {
        // Les impots sociaux calcules a zero et non regles sont retires ; les
        // autres sont enregistres.
        var impots = ImpotsSociauxAJour([mois], Bulletins.ToList(), false);
        // A tax is dropped only when it is computed, zero and has nothing paid; any payment keeps
        // it.
        var aRetirer = impots.OfType<Impot>()
            .Where(i => i.Calcule && i.Montant == 0 && i.Regle == 0).ToList();
        // Taxes not yet saved (EstNeuve) are simply left out rather than deleted, since there is
        // nothing stored to remove.
        foreach (var i in aRetirer.Where(d => !EstNeuve(d))) Supprimer(i);
        // Everything else from the recomputation is saved, including results that are not Impot
        // instances.
        var aCreer = impots.Except(aRetirer).ToArray();
        // Skips the save when nothing is left, for example when every tax of the month came out at
        // zero.
        if (aCreer.Length > 0) EnregistrerOuAnnuler(aCreer);
    }
}
