using DalsaLix.Models;
using DalsaLix.ViewModels;

namespace DalsaLix.Services;

/// <summary>
/// Rapprochement à la main : des fiches (factures, commandes, bulletins, lignes de compte
/// courant, impôts) et des mouvements du relevé pris ensemble. Les règlements encore en attente
/// de la fiche sont pointés d'abord ; ce qui reste devient un règlement neuf, pointé lui aussi.
/// </summary>
public static class RapprochementManuel
{
    /// <summary>Une fiche telle qu'elle se présente au rapprochement : sa date, ses règlements
    /// encore en attente du relevé, et ce qu'il lui reste à rapprocher, signé comme ses montants.</summary>
    public record FicheARapprocher(object Fiche, DateTime? Date, List<Reglement> EnAttente, decimal ARapprocher);

    /// <summary>Une part d'un mouvement portée sur une fiche : par le règlement en attente qu'elle
    /// pointe, ou, sans lui, par un règlement à créer.</summary>
    public record Part(FicheARapprocher Fiche, MouvementBancaire Mouvement, decimal Montant, Reglement? EnAttente);

    /// <summary>La fiche, sa date, ses règlements en attente et son reste à rapprocher : le reste
    /// à payer plus ce que les règlements en attente ont payé sans passer par le relevé.</summary>
    public static FicheARapprocher Decrire(object fiche)
    {
        var index = Donnees.ReglementsPar;
        var (date, reste, lies) = fiche switch
        {
            Document d => (d.Date, d.Reste, index.Facture[d.Id]),
            Commande c => (c.Date, c.ResteAPayer, index.Commande[c.Id]),
            BulletinSalaire b => (b.Periode, b.Reste, index.Bulletin[b.Id]),
            LigneCompteCourant l => (l.Date, l.Reste, index.CompteCourant[l.Id]),
            Impot i => (i.Date, i.Reste, index.Impot[i.Id]),
            _ => ((DateTime?)null, 0m, Enumerable.Empty<Reglement>()),
        };
        var attente = lies.Where(r => r.EnAttente && LigneFiche.Paie(r, fiche)).OrderBy(r => r.Date).ToList();
        var sens = SensDe(fiche);
        // A payment in the opposite direction (a refund) lowers what it settles.
        decimal enAttente = attente.Sum(r => r.Sens == sens ? r.Montant : -r.Montant);
        return new(fiche, date, attente, reste + enAttente);
    }

    /// <summary>Le sens de la fiche ; commandes et bulletins se paient au fournisseur ou au salarié.</summary>
    private static Sens SensDe(object fiche) => fiche switch
    {
        Document d => d.Sens,
        LigneCompteCourant l => l.Sens,
        Impot i => i.Sens,
        _ => Sens.Fournisseur,
    };

    /// <summary>
    /// Répartit les montants disponibles des mouvements sur les fiches, dans l'ordre donné : les
    /// règlements en attente d'un mouvement du même sens d'abord, coupés sur deux mouvements
    /// s'il le faut, puis le reste de la fiche. Un mouvement du sens de la fiche la règle, un
    /// mouvement de l'autre sens la rembourse (avoir). Au plus <paramref name="plafond"/> en tout.
    /// </summary>
    public static List<Part> Repartir(IEnumerable<FicheARapprocher> fiches,
        IEnumerable<(MouvementBancaire Mouvement, decimal Disponible)> mouvements, decimal? plafond = null)
    {
        var dispo = mouvements.ToList();
        var parts = new List<Part>();
        decimal total = plafond ?? decimal.MaxValue;
        // Takes from the first movements that pass the test, at most the amount asked, and
        // returns what was taken.
        decimal Prendre(FicheARapprocher f, Reglement? r, decimal voulu, Func<MouvementBancaire, bool> convient)
        {
            decimal pris = 0;
            for (int k = 0; k < dispo.Count && voulu - pris > 0.005m && total > 0.005m; k++)
            {
                var (m, reste) = dispo[k];
                decimal part = Math.Min(Math.Min(reste, voulu - pris), total);
                if (part <= 0.005m || !convient(m)) continue;
                parts.Add(new(f, m, part, r));
                dispo[k] = (m, reste - part);
                pris += part;
                total -= part;
            }
            return pris;
        }
        foreach (var f in fiches)
        {
            var sens = SensDe(f.Fiche);
            decimal reste = f.ARapprocher;
            foreach (var r in f.EnAttente)
            {
                var pris = Prendre(f, r, r.Montant, m => m.Sens == r.Sens);
                reste -= r.Sens == sens ? pris : -pris;
            }
            // A positive remainder is paid by movements of the record's direction, a negative one
            // (credit note) refunded by movements of the other direction.
            if (reste > 0) Prendre(f, null, reste, m => m.Sens == sens);
            else if (reste < 0) Prendre(f, null, -reste, m => m.Sens != sens);
        }
        return parts;
    }

    /// <summary>
    /// Écrit la répartition : un règlement en attente est pointé sur son mouvement (coupé en deux
    /// quand la part ne le prend pas en entier), une part sans règlement en crée un, daté du
    /// mouvement. Rend les règlements touchés, à enregistrer avec la fiche.
    /// </summary>
    public static List<object> Appliquer(List<Part> parts)
    {
        var touches = new List<object>();
        foreach (var p in parts)
        {
            var m = p.Mouvement;
            var r = p.EnAttente;
            if (r != null && r.Montant - p.Montant > 0.005m)
            {
                // The pointed part leaves as a copy; the original keeps the rest, still pending.
                var copie = Copier(r);
                copie.Montant = p.Montant;
                r.Montant -= p.Montant;
                if (!touches.Contains(r)) touches.Add(r);
                r = copie;
            }
            else if (r == null)
            {
                r = Nouveau(p.Fiche.Fiche, m.Sens);
                r.Montant = p.Montant;
                r.Date = m.Date;
                r.Reference = m.Libelle;
                // A current-account line counts as reconciled by its "Payé en banque" payment.
                r.Mode = p.Fiche.Fiche is LigneCompteCourant ? "Payé en banque" : m.ModeReglement;
            }
            r.MouvementId = m.Id;
            if (p.Fiche.Fiche is not LigneCompteCourant) m.AccorderMode(r);
            if (!touches.Contains(r)) touches.Add(r);
        }
        return touches;
    }

    /// <summary>Un règlement neuf rattaché à la fiche, dans le sens donné.</summary>
    private static Reglement Nouveau(object fiche, Sens sens)
    {
        var r = fiche switch
        {
            BulletinSalaire b => Donnees.NouveauReglementSalaire(b.SalarieId),
            Document d => Donnees.NouveauReglement(sens, d.TiersId),
            Commande c => Donnees.NouveauReglement(sens, c.TiersId),
            _ => Donnees.NouveauReglement(sens),
        };
        r.Sens = sens;
        switch (fiche)
        {
            case Document d: r.FactureId = d.Id; break;
            case Commande c: r.CommandeId = c.Id; break;
            case BulletinSalaire b: r.BulletinId = b.Id; break;
            case LigneCompteCourant l: r.CompteCourantId = l.Id; break;
            case Impot i: r.ImpotId = i.Id; break;
        }
        return r;
    }

    /// <summary>Un nouveau règlement qui reprend tous les rattachements et champs de l'autre.</summary>
    private static Reglement Copier(Reglement r)
    {
        var copie = Donnees.NouveauReglement(r.Sens, r.TiersId);
        (copie.FactureId, copie.CommandeId, copie.SalarieId, copie.BulletinId, copie.CompteCourantId, copie.ImpotId)
            = (r.FactureId, r.CommandeId, r.SalarieId, r.BulletinId, r.CompteCourantId, r.ImpotId);
        (copie.Date, copie.Mode, copie.Reference, copie.Notes) = (r.Date, r.Mode, r.Reference, r.Notes);
        return copie;
    }

    /// <summary>
    /// Passe sur la facture les acomptes versés sur ses commandes, jusqu'à son reste : un acompte
    /// qu'elle prend en entier lui est rattaché ; celui qu'elle ne prend qu'en partie est coupé,
    /// la part passée allant à une copie (<paramref name="copier"/>) et le reste à la commande.
    /// Rend les règlements touchés.
    /// </summary>
    public static List<Reglement> PasserAcomptes(Document facture, decimal reste, List<Reglement> acomptes,
        Func<Reglement, Reglement> copier)
    {
        var touches = new List<Reglement>();
        foreach (var a in acomptes.OrderBy(a => a.Date))
        {
            if (reste <= 0.005m) break;
            decimal part = Math.Min(a.Montant, reste);
            if (a.Montant - part > 0.005m)
            {
                var copie = copier(a);
                copie.Montant = part;
                copie.FactureId = facture.Id;
                a.Montant -= part;
                touches.Add(copie);
            }
            else a.FactureId = facture.Id;
            touches.Add(a);
            reste -= part;
        }
        return touches;
    }
}
