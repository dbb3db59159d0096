/*
 * Works out which fiche keys, as a Proprietaire type and an id, the photos of a fiche hang on.
 * Propre gives the fiche's own key and throws ArgumentException for any type other than Affaire,
 * Tiers, Document or Chantier. Liees starts from that key and adds the keys of linked fiches found
 * in the Donnees collections, so a fiche's photo stack also shows those of its related records.
 */
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>Où s'accrochent les photos d'une fiche.</summary>
public static class PhotosFiches
{
    /// <summary>Le type et l'identifiant de la fiche à laquelle s'accrochent ses photos.</summary>
    public static (Proprietaire fiche, int ficheId) Propre(object fiche) => fiche switch
    {
        Affaire a => (Proprietaire.Affaire, a.Id),
        Models.Tiers t => (Proprietaire.Contact, t.Id),
        Document d => (Proprietaire.Document, d.Id),
        Chantier c => (Proprietaire.Chantier, c.Id),
        _ => throw new ArgumentException("Pas de photos pour " + fiche.GetType().Name),
    };

    /// <summary>
    /// Only client-side documents are gathered when walking out from an affaire, a contact or a
    /// chantier.
    /// </summary>
    static bool EstClient(Document d) => d.Sens == Sens.Client;
    static (Proprietaire fiche, int ficheId) De(Document d) => (Proprietaire.Document, d.Id);

    /// <summary>Les fiches à interroger pour cette fiche : la sienne d'abord, puis les contacts, affaires,
    /// documents client et chantiers qui lui sont liés, sans doublon.</summary>
    public static List<(Proprietaire fiche, int ficheId)> Liees(object fiche)
    {
        // The fiche's own key goes first so its photos lead the stack; an unsupported type throws
        // here, before any lookup.
        List<(Proprietaire fiche, int ficheId)> liees = [Propre(fiche)];
        // Built once and shared by the Affaire, Tiers and Chantier cases; the Document case does
        // not use it.
        List<Document> clients = Donnees.Documents.Where(EstClient).ToList();
        switch (fiche)
        {
            case Affaire a:
                liees.Add((Proprietaire.Contact, a.TiersId));
                liees.AddRange(clients.Where(d => d.AffaireId == a.Id)
                    .OrderBy(d => d.Type).Select(De));
                if (a.ChantierId is { } aid) liees.Add((Proprietaire.Chantier, aid));
                break;
            case Models.Tiers t:
                // Materialised because it is walked twice: once for the affaires and once for
                // their chantiers.
                List<Affaire> sonAffaires = Donnees.Affaires.Where(a => a.TiersId == t.Id).ToList();
                liees.AddRange(sonAffaires.Select(a => (Proprietaire.Affaire, a.Id)));
                liees.AddRange(clients.Where(d => d.TiersId == t.Id)
                    .OrderBy(d => d.Type).Select(De));
                liees.AddRange(sonAffaires.Where(a => a.ChantierId != null)
                    .Select(a => (Proprietaire.Chantier, a.ChantierId!.Value)));
                break;
            case Document d:
                if (d.DevisOrigineId is { } od) liees.Add((Proprietaire.Document, od));
                // A TiersId of zero or less is taken as no contact and adds nothing.
                if (d.TiersId > 0) liees.Add((Proprietaire.Contact, d.TiersId));
                if (d.AffaireId is { } daf) liees.Add((Proprietaire.Affaire, daf));
                if (d.ChantierId is { } dch) liees.Add((Proprietaire.Chantier, dch));
                break;
            case Chantier c:
                liees.AddRange(Donnees.Affaires.Where(a => a.ChantierId == c.Id)
                    .Select(a => (Proprietaire.Affaire, a.Id)));
                if (c.Client is { } cc) liees.Add((Proprietaire.Contact, cc.Id));
                liees.AddRange(clients.Where(d => d.ChantierId == c.Id)
                    .OrderBy(d => d.Type).Select(De));
                break;
        }
        // Removes repeated keys, e.g. a contact with two affaires on chantier 7 would otherwise
        // list (Chantier, 7) twice.
        return liees.Distinct().ToList();
    }

    /// <summary>D'où vient une photo de la pile d'une fiche — pour la distinguer.</summary>
    public static string Provenance((Proprietaire fiche, int ficheId) fiche) => fiche.fiche switch
    {
        Proprietaire.Affaire => Langues.F(T.Photo_ProvAffaire,
            Donnees.Affaires.FirstOrDefault(a => a.Id == fiche.ficheId)?.Numero ?? ""),
        Proprietaire.Contact => T.Photo_ProvContact,
        Proprietaire.Document => Donnees.Documents.FirstOrDefault(d => d.Id == fiche.ficheId) is { } d
            ? Langues.F(d.Type == TypeDocument.Facture ? T.Photo_ProvFacture : T.Photo_ProvDevis, d.Numero) : "",
        _ => Langues.F(T.Photo_ProvChantier, Donnees.Chantiers.FirstOrDefault(c => c.Id == fiche.ficheId)?.Nom ?? ""),
    };
}
