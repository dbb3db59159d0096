using DalsaLix.Models;

namespace DalsaLix.Services;

public static partial class Donnees
{
    /// <summary>Réceptions et relevés n'ont pas de pastille propre : ils cherchent leur commande <i>en amont</i>. Ceux qui en ont une cachette comptée par cette liste rouge ne comptent donc pas deux fois.</summary>
    public static List<LigneAReclamer> FacturesAReclamer()
    {
        //  Le paiement à contrôler rejoint la liste directement, il n'a pas de pastille propre dans le contrôle des documents.
        var lignes = ControleCommandes(Commandes, Documents)
            .Select(x => { Commande c = x.Commande; decimal paye = c.DejaPaye;
                // The invoiced amount is computed only for orders that have some invoice; orders
                // with none carry null.
                return new LigneAReclamer(c.NomTiers, x.Etat, (c.Numero + " — " + c.Designation).TrimEnd(' ', '—'), c.Date, c.TotalTTC, paye, c.TotalTTC - paye, c, x.Etat != "Sans facture" ? MontantFacture(c, Commandes, Documents, d => d.TotalTTC) : null); })
            .Concat(Mouvements.Where(m => m.TiersId is not null && m.Classement == "Facture à réclamer" && m.Affecte == 0)
                .Select(m => new LigneAReclamer(m.NomTiers, "Paiement sans facture", m.Libelle, m.Date, -m.Montant, -m.Montant, 0, m, null)));
        // Sorting by supplier then date interleaves orders and unmatched payments of the same
        // supplier.
        return [.. lignes.OrderBy(l => l.Fournisseur).ThenBy(l => l.Date)];
    }

    /// <summary>Le numéro qui reviendra à la pièce une fois comptée dans ses nombres sans rien changer aux chiffres : le dernier passé au brouillon sert encore tant qu'il est libre, à recalculer. À payer et à recevoir se comptent à part, comme à la saisie, avec le même test : le dernier numéro ne monte que s'il compte après ceux qu'on a.</summary>
    public static string NumeroProvisoire()
    {
        return NumeroLibre(Societe.MasqueFacture, Societe.CompteurFacture, NumerosFacturesClients()).Numero;
    }

    /// <summary>Passe au compteur une facture prise du brouillon. Non, si l'enregistrement échoue : la facture reste alors provisoire.</summary>
    public static bool ValiderFacture(Document d)
    {
        // An invoice already out of draft has nothing to validate and counts as success, so
        // calling this twice is harmless.
        if (!d.Provisoire) return true;
        try
        {
            // The company is read once, before storage, so the counter and version returned are
            // written onto the same object that was current when validation started.
            Societe societe = Societe;
            (string Numero, int Compteur, int Version) recu = Stockage.ValiderFacture(SocieteId, d, Parent);
            // Counter and version are updated only after storage succeeds; on an exception they
            // keep their old values and the invoice stays provisional.
            societe.CompteurFacture = recu.Compteur; societe.Version = recu.Version;
        }
        catch (Exception ex) { Prevenir(ex); return false; }
        // Listeners hear of the save only on success, before the general change signal.
        Enregistre?.Invoke([d]); Signaler(); return true;
    }

    /// <summary>Enlève au brouillon la pièce et son PDF : ils ne peuvent nommer ni réglement ni ligne d'atelier.</summary>
    public static void Abandonner(object fiche)
    {
        Retirer(fiche);
        // The keys are copied into a list first because entries are removed from the dictionary
        // inside the loop.
        foreach (string cle in piecesEnAttente.Where(p => p.Value == fiche).Select(p => p.Key).ToList())
        {
            piecesEnAttente.Remove(cle); File.Delete(Path.Combine(DossierPdf, cle));
        }
        // Only documents, orders, price requests and payslips name a contact; any other record
        // passes null, which the next method treats as not removable.
        OublierPropose(fiche is Document d ? Tiers(d.TiersId) : fiche is Commande c ? Tiers(c.TiersId) : fiche is DemandePrix o ? Tiers(o.TiersId) : fiche is BulletinSalaire b ? Salarie(b.SalarieId) : null);
        Signaler();
    }

    /// <summary>Oublie le tiers ou le salarié proposé pour la pièce qu'on vient d'abandonner — à condition que plus rien n'y soit rattaché, qu'il soit encore neuf et qu'aucune fenêtre ne l'affiche.</summary>
    public static void OublierPropose(object? propose)
    {
        bool libre = propose switch { Tiers tiers => !Documents.Any(d => d.TiersId == tiers.Id) && !Commandes.Any(c => c.TiersId == tiers.Id) && !Reglements.Any(r => r.TiersId == tiers.Id) && !Affaires.Any(a => a.TiersId == tiers.Id) && !DemandesPrix.Any(d => d.TiersId == tiers.Id), Salarie salarie => !Bulletins.Any(b => b.SalarieId == salarie.Id) && !Reglements.Any(r => r.SalarieId == salarie.Id), _ => false };
        // The contact is dropped only when nothing refers to it, it is still new and no window
        // shows it; otherwise it is kept silently.
        if (!libre || !EstNeuve(propose) || Fenetres.Affichee(propose)) return;
        Retirer(propose); Signaler();
    }

    /// <summary>Les numéros de factures qui ont quitté le brouillon et comptent : celles qu'il faut éviter.</summary>
    private static IEnumerable<string> NumerosFacturesClients()
    {
        return Documents.Where(d => d.Sens == Sens.Client && d.Type == TypeDocument.Facture && !d.Provisoire).Select(d => d.Numero);
    }

    /// <summary>Un numéro compté, à partir du compteur, en sautant ceux qu'une autre pièce a déjà pris.</summary>
    public static (string Numero, int Prochain) NumeroLibre(string masque, int compteur, IEnumerable<string> existants)
    {
        // A duplicate among the taken numbers collapses into the set; every candidate is tested
        // against it until one is free.
        HashSet<string> pris = [.. existants];
        // A counter of zero or below still starts numbering at 1, so the first number is never 0.
        int ouCompter = Math.Max(1, compteur);
        while (pris.Contains(Societe.Numeroter(masque, DateTime.Today.Year, ouCompter))) ouCompter++;
        // The returned counter points just past the number handed out, e.g. counter 5 with 5 and 6
        // taken gives number 7 and next counter 8.
        return (Societe.Numeroter(masque, DateTime.Today.Year, ouCompter), ouCompter + 1);
    }

    /// <summary>Le numéro suivant d'un document, compté à part selon son type et son sens ; une facture client prend le numéro provisoire de son compteur.</summary>
    private static string ProchainNumero(TypeDocument type, Sens sens)
    {
        //  Une facture émise au poste du comptable prend son numéro au compteur.
        if (type == TypeDocument.Facture && sens == Sens.Client) return NumeroProvisoire();
        // The prefix keeps each type, direction and year apart: a supplier invoice gets "FF", a
        // client quote "D", each followed by the year and a dash.
        string prefixe = (type == TypeDocument.Facture ? "F" : "D") + (sens == Sens.Client ? "" : "F") + DateTime.Today.Year + "-";
        // Numbers whose tail after the prefix is not an integer count as 0, and with no match the
        // maximum is 0, so the first number of the year ends in 0001.
        int haut = Documents.Where(d => d.Sens == sens && d.Numero.StartsWith(prefixe))
            .Select(d => int.TryParse(d.Numero[prefixe.Length..], out int n) ? n : 0).DefaultIfEmpty().Max();
        return prefixe + (haut + 1).ToString("0000");
    }

    /// <summary>Les règlements rangés par pièce qu'ils soldent : facture, commande, bulletin, compte courant, impôt, mouvement.</summary>
    public sealed record IndexReglements(ILookup<int, Reglement> Facture, ILookup<int, Reglement> Commande, ILookup<int, Reglement> Bulletin,
        ILookup<int, Reglement> CompteCourant, ILookup<int, Reglement> Impot, ILookup<int, Reglement> Mouvement);

    /// <summary>Range les règlements selon la clé donnée, en laissant de côté ceux qui n'en ont pas.</summary>
    internal static ILookup<int, Reglement> IndexerPar(List<Reglement> l, Func<Reglement, int?> cle) { return l.Where(r => cle(r) is not null).ToLookup(r => cle(r)!.Value); }

    /// <summary>Les règlements dont le <see cref="Reglement.CommandeId"/> figure parmi les commandes d'un document et qui ne sont encore rattachés à aucune facture.</summary>
    internal static List<Reglement> ReglementsDesCommandes(Document f) { return Reglements.Where(r => r.CommandeId is { } cmd && f.CommandeIds.Contains(cmd) && r.FactureId is null).ToList(); }

    /// <summary>Le texte réduit à ses lettres et chiffres, en majuscules.</summary>
    internal static string Normaliser(string s) { return new(s.Where(char.IsLetterOrDigit).Select(char.ToUpperInvariant).ToArray()); }

    /// <summary>Le premier texte, ou le second si le premier est vide.</summary>
    internal static string NonVide(string garde, string autre) { return garde.Trim() == "" ? autre : garde; }

    /// <summary>Le nombre de pièces et leurs montants pour une année.</summary>
    public record TotalAnnee(int Annee, int Nombre, decimal Total, decimal TotalHT = 0, decimal EngageHT = 0, decimal EngageTTC = 0)
    {
        /// <summary>L'année, ou la mention «sans date» quand elle manque.</summary>
        public string Libelle => Annee == 0 ? T.Msg_SansDate : Annee.ToString();
    }
}
