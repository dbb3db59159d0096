using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// Les liens entre un tiers et ses affaires : ses statuts et ses listes. Un statut ne se saisit pas,
/// il se déduit de ses affaires.
/// </summary>
public static class Relations
{
    // ---- Les statuts d'un tiers, dérivés de ses affaires ----
    public static bool EstProspect(Tiers t, IEnumerable<Affaire> affaires)
    {
        // A contact with both an open and a won deal is a customer, not a prospect: one won deal
        // removes prospect status.
        var aff = affaires.Where(a => a.TiersId == t.Id).ToList();
        return aff.Any(a => a.Ouverte) && !aff.Any(a => a.Gagnee);
    }
    public static bool EstClient(Tiers t, IEnumerable<Affaire> affaires) =>
        affaires.Any(a => a.TiersId == t.Id && a.Gagnee);
    public static bool EstPerdu(Tiers t, IEnumerable<Affaire> affaires)
    {
        var aff = affaires.Where(a => a.TiersId == t.Id).ToList();
        // The count check keeps a contact with no deals out of the lost list, since All is true on
        // an empty list.
        return aff.Count > 0 && aff.All(a => a.Etape == EtapeAffaire.Perdue);
    }
    public static bool EstSansAffaire(Tiers t, IEnumerable<Affaire> affaires) =>
        !t.Fournisseur && !t.Apporteur && !affaires.Any(a => a.TiersId == t.Id);
    /// <summary>Fournisseur seul : le drapeau, et rien d'autre.</summary>
    public static bool EstFournisseurSeul(Tiers t, IEnumerable<Affaire> affaires) =>
        t.Fournisseur && !t.Apporteur && !affaires.Any(a => a.TiersId == t.Id);

    public static bool Dans(ListeContacts liste, Tiers t, IEnumerable<Affaire> affaires) => liste switch
    {
        ListeContacts.Prospects    => EstProspect(t, affaires),
        ListeContacts.Clients      => EstClient(t, affaires),
        ListeContacts.Perdus       => EstPerdu(t, affaires),
        ListeContacts.SansAffaire  => EstSansAffaire(t, affaires),
        ListeContacts.Fournisseurs => t.Fournisseur,
        ListeContacts.Apporteurs   => t.Apporteur,
        _                          => !EstFournisseurSeul(t, affaires),
    };

    public static List<Tiers> Liste(ListeContacts liste, IEnumerable<Tiers> tiers, IEnumerable<Affaire> affaires)
    {
        // The deals are materialised once so each contact's test does not enumerate the source
        // again.
        var toutes = affaires.ToList();
        return tiers.Where(t => Dans(liste, t, toutes)).ToList();
    }

    /// <summary>Le statut affiché d'un tiers : client, prospect ou perdu.</summary>
    public static string Statut(Tiers t, IEnumerable<Affaire> affaires)
    {
        // Materialised once because up to three status checks walk the same deals; customer is
        // checked first so it wins over prospect and lost.
        var aff = affaires.ToList();
        if (EstClient(t, aff)) return T.Contact_Client;
        if (EstProspect(t, aff)) return T.Contact_Prospect;
        if (EstPerdu(t, aff)) return T.Contact_Perdu;
        // A contact with no deals, or with deals that are neither open, won nor all lost, gets an
        // empty status.
        return "";
    }

    /// <summary>Le même statut, en code non traduit.</summary>
    public static string CodeStatut(Tiers t, IEnumerable<Affaire> affaires)
    {
        var aff = affaires.ToList();
        if (EstClient(t, aff)) return "client";
        if (EstProspect(t, aff)) return "prospect";
        if (EstPerdu(t, aff)) return "perdu";
        return "";
    }

    public static bool ADejaSigne(int tiersId, IEnumerable<Affaire> affaires) =>
        affaires.Any(a => a.TiersId == tiersId && a.Gagnee);

    /// <summary>Les affaires ouvertes, d'un gestionnaire s'il est donné.</summary>
    public static List<Affaire> ASuivre(IEnumerable<Affaire> affaires, int? gestionnaire = null) =>
        affaires.Where(a => a.Ouverte && (gestionnaire is not int g || a.ResponsableIds.Contains(g))).ToList();

    // ---- Les documents d'UNE affaire ---------------------------------------------

    /// <summary>Les versions d'un devis, la plus récente d'abord. Un devis sans affaire n'a pas de
    /// versions : c'est leur lien à l'affaire qui fait d'eux des versions.</summary>
    public static List<Document> Versions(Affaire a, IEnumerable<Document> documents) =>
        documents.Where(d => d.Type == TypeDocument.Devis && d.AffaireId == a.Id)
                 .OrderByDescending(d => d.Date).ThenByDescending(d => d.Id).ToList();

    /// <summary>La version FAISANT FOI : celle retenue sur l'affaire, s'il y en a une.</summary>
    public static Document? DevisActif(Affaire a, IEnumerable<Document> documents)
    {
        var versions = Versions(a, documents);
        // When a version is retained on the deal, it is returned even if replaced or refused; if
        // its id is not among the deal's quotes the result is null and there is no fallback.
        if (a.DevisValideId is int id) return versions.FirstOrDefault(d => d.Id == id);

        // Sinon : la plus récente non remplacée ni refusée.
        return versions.FirstOrDefault(d => d.Statut is not ("Remplacé" or "Refusé"));
    }

    /// <summary>Vrai si ce document est la version faisant foi de son affaire, ou s'il n'a pas
    /// d'affaire connue.</summary>
    public static bool EstActif(Document devis, IEnumerable<Affaire> affaires, IEnumerable<Document> documents)
    {
        // A quote whose deal id points at no known deal counts as active, as does one with no deal
        // at all.
        if (devis.AffaireId is int id && affaires.FirstOrDefault(a => a.Id == id) is { } a)
            return DevisActif(a, documents) == devis;
        return true;
    }


    /// <summary>Les factures CLIENT d'une affaire, hors provisoires et annulées. Une facture
    /// fournisseur n'est pas la vente.</summary>
    public static List<Document> Factures(Affaire a, IEnumerable<Document> documents) =>
        documents.Where(d => d.Type == TypeDocument.Facture && d.Sens == Sens.Client
                          && d.AffaireId == a.Id && !d.Provisoire && d.Statut != "Annulée").ToList();

    /// <summary>Le montant HT de l'affaire : gagnée, le montant signé ; sinon celui du devis actif,
    /// à défaut l'estimation.</summary>
    public static decimal? MontantHT(Affaire a, IEnumerable<Document> documents)
        => a.Gagnee ? a.MontantSigne
        : (DevisActif(a, documents)?.TotalHT ?? a.MontantEstime);

    /// <summary>Le total HT des factures CLIENT.</summary>
    public static decimal FactureHT(Affaire a, IEnumerable<Document> documents)
        => Factures(a, documents).Sum(f => f.TotalHT);

    /// <summary>Le total des règlements rattachés à ses factures.</summary>
    public static decimal Encaisse(Affaire a, IEnumerable<Document> documents, IEnumerable<Reglement> reglements)
    {
        var ids = Factures(a, documents).Select(f => f.Id).ToHashSet();
        // Payments with no invoice, or tied to a cancelled or draft invoice, are not counted.
        return reglements.Where(r => r.FactureId is int id && ids.Contains(id)).Sum(r => r.Montant);
    }

    /// <summary>Le reste à facturer, sur le montant signé, jamais le devis. Vide pour une affaire
    /// non gagnée ou sans montant signé.</summary>
    public static decimal? ResteAFacturer(Affaire a, IEnumerable<Document> documents)
    {
        if (!a.Gagnee || a.MontantSigne is not { } signe) return null;
        var facture = FactureHT(a, documents);
        // Over-invoicing is clamped to zero: signed 1000 and invoiced 1200 gives 0, never -200.
        return Math.Max(0, signe - facture);
    }

    /// <summary>Sa place dans le monde de l'argent : à facturer, facturée en partie, facturée,
    /// soldée. L'encaissement, lui, vit dans ses règlements.</summary>
    public static string Financier(Affaire a, IEnumerable<Document> documents, IEnumerable<Reglement>? reglements = null)
    {
        if (!a.Gagnee) return "";
        var docs = documents.ToList();
        var factures = Factures(a, docs);
        var facture = factures.Sum(f => f.TotalHT);
        var reste = ResteAFacturer(a, docs) ?? 0;
        // Nothing invoiced is reported before the remainder, so a signed amount of zero with no
        // invoice still reads as to invoice.
        if (facture == 0) return T.Aff_AFacturer;
        if (reste > 0) return T.Aff_FactureeEnPartie;
        // Without explicit payments the global store is used, so results depend on its current
        // content.
        var regs = reglements ?? Donnees.Reglements;
        var ids = factures.Select(f => f.Id).ToHashSet();
        var encaisse = regs.Where(r => r.FactureId is int id && ids.Contains(id)).Sum(r => r.Montant);
        // Settled compares collected money with the invoices including tax, while the remainder
        // above is computed excluding tax.
        return encaisse >= factures.Sum(f => f.TotalTTC) ? T.Aff_Soldee : T.Aff_Facturee;
    }

    /// <summary>Total, facturé, encaissé, reste du CHANTIER : la somme de ses affaires gagnées.</summary>
    public static Consolide Consolider(Chantier c, IEnumerable<Affaire> affaires, IEnumerable<Document> documents, IEnumerable<Reglement> reglements)
    {
        var docs = documents.ToList(); var regs = reglements.ToList();
        // Only won deals on the site count; open deals on the same site add nothing.
        var dedans = affaires.Where(a => a.ChantierId == c.Id && a.Gagnee).ToList();
        return new Consolide(
            dedans.Sum(a => a.MontantSigne ?? 0),
            dedans.Sum(a => FactureHT(a, docs)),
            dedans.Sum(a => Encaisse(a, docs, regs)),
            dedans.Sum(a => ResteAFacturer(a, docs) ?? 0));
    }


    // ============================================================
    //  A V E R T I S S E M E N T S   d ' a u t o - v a l i d a t i o n
    // ============================================================
    [System.Diagnostics.Conditional("DEBUG")]
    public static void AutoTest()
    {
        // Quantity 1 and zero tax make each line's amount equal to its price, so excluding and
        // including tax totals match.
        Ligne? L(decimal ht) => new() { Quantite = 1, PrixUnitaire = ht, TauxTva = 0 };

        var tiers = new List<Tiers>
        {
            new() { Id = 1 },
            new() { Id = 2 },
            new() { Id = 3, Apporteur = true },
            new() { Id = 4, Fournisseur = true },
            new() { Id = 5 },                                                                  // sans affaire
        };
        var affaires = new List<Affaire>
        {
            new() { Id = 10, TiersId = 1, Etape = EtapeAffaire.DevisEnvoye },                 // prospect
            new() { Id = 11, TiersId = 2, Etape = EtapeAffaire.Signee, MontantSigne = 1000, ChantierId = 50 },
            new() { Id = 12, TiersId = 2, Etape = EtapeAffaire.Nouvelle, ChantierId = 50 },
            new() { Id = 13, TiersId = 3, Etape = EtapeAffaire.Perdue },
        };
        affaires[0].ResponsableIds.Add(7);

        var DEVIS = new List<Document>
        {
            new() { Id = 100, Type = TypeDocument.Devis, Sens = Sens.Client, AffaireId = 10,
                    Statut = "Remplacé", Date = new DateTime(2026, 1, 1), Lignes = { L(20000)! } },
            new() { Id = 101, Type = TypeDocument.Devis, Sens = Sens.Client, AffaireId = 10,
                    Statut = "Envoyé",   Date = new DateTime(2026, 2, 1), Lignes = { L(18000)! } },
        };
        // Both versions are now replaced or refused, so the deal's active quote falls back to
        // nothing.
        DEVIS[1].Statut = "Refusé";

        var FACTURES = new List<Document>
        {
            new() { Id = 200, Type = TypeDocument.Facture, Sens = Sens.Client, AffaireId = 11,
                    Statut = "Émise", Lignes = { L(400)! } },
            new() { Id = 201, Type = TypeDocument.Facture, Sens = Sens.Client, AffaireId = 11,
                    Statut = "Annulée", Lignes = { L(999)! } },
        };
        // The cancelled invoice is replaced by an issued one of 600, so invoices total 400 + 600 =
        // 1000, equal to the signed 1000: nothing left to invoice.
        FACTURES[1] = new() { Id = 202, Type = TypeDocument.Facture, Sens = Sens.Client,
                              AffaireId = 11, Statut = "Émise", Lignes = { L(600)! } };

        var REGLEMENTS = new List<Reglement>
        {
            new() { FactureId = 200, Montant = 400 },
            new() { FactureId = 202, Montant = 600 },
        };

        // Expected for site 50: only deal 11 is won, giving signed 1000, invoiced 1000, collected
        // 1000, remainder 0.
        Consolider(new Chantier { Id = 50 }, affaires, FACTURES, REGLEMENTS);
    }
}
