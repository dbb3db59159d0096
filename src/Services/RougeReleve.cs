using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>Écriture du rouge sur le relevé : numéros Gestor et mentions des pièces hors dossier.</summary>
public static class RougeReleve
{
    /// <summary>
    /// Ce que l'écriture attribuera au relevé : les pièces des règlements du mouvement,
    /// dans leur ordre. Celles qui ont déjà un numéro le donnent à la mention ; les autres en
    /// reçoivent un nouveau, rendu dans `aDonner`.
    /// Rend la mention du rouge : les numéros joints par "+", ou "" s'il n'y a rien.
    /// </summary>
    public static string Proposer(MouvementBancaire m, out List<(object p, string n)> aDonner)
    {
        aDonner = [];
        List<string> mentions = [];
        foreach (Reglement r in m.Reglements)
        {
            // Only the first id that is set is used, in this order: invoice, payslip, account
            // line, tax.
            object? piece = r.FactureId is int f ? Donnees.Documents.FirstOrDefault(x => x.Id == f)
                : r.BulletinId is int b ? Donnees.Bulletin(b)
                : r.CompteCourantId is int c ? (object?)Donnees.ComptesCourants.FirstOrDefault(x => x.Id == c)
                : r.ImpotId is int i ? (object?)Donnees.Impots.FirstOrDefault(x => x.Id == i)
                : null;
            // A missing piece is skipped, and so is a piece that already has a new number in
            // aDonner, so it never gets two.
            if (piece == null || aDonner.Any(a => a.p == piece)) continue;
            // For documents, the existing number is read from the invoice's numbers, not from
            // NumeroGestor.
            string? dejaIci = piece is Document d ? d.NumerosGestorFacture.FirstOrDefault()
                : piece is BulletinSalaire bu ? bu.NumeroGestor
                : piece is LigneCompteCourant lc ? lc.NumeroGestor
                : piece is Impot im ? im.NumeroGestor
                : null;
            if (!string.IsNullOrEmpty(dejaIci))
            {
                // A number shared by several pieces appears only once in the mention.
                if (!mentions.Contains(dejaIci)) mentions.Add(dejaIci);
                continue;
            }
            // Numbers already handed out in this pass are passed as taken, so two pieces never get
            // the same new one.
            IEnumerable<string> pris = aDonner.Select(x => x.n);
            string numero = piece is BulletinSalaire bs ? NumerosGestor.Suivant(bs, pris)
                : piece is LigneCompteCourant lcc ? NumerosGestor.Suivant(lcc, pris)
                : piece is Impot imp ? NumerosGestor.Suivant(imp, pris)
                : NumerosGestor.Suivant(NumerosGestor.Serie((Document)piece), ((Document)piece).Date ?? DateTime.Today, pris);
            aDonner.Add((piece, numero));
            mentions.Add(numero);
        }
        return string.Join("+", mentions);
    }

    /// <summary>
    /// Écrit la mention sur le relevé du mouvement ET inscrit les numéros donnés aux pièces.
    /// Si l'enregistrement échoue, rien n'est gardé.
    /// </summary>
    public static bool Ecrire(MouvementBancaire m, string texte, IReadOnlyList<(object p, string n)> aDonner)
    {
        // Nothing is written unless the statement, the page and the height are all known, and an
        // empty mention is refused.
        if (m is not { RelevePdfId: int relevePdf, RelevePage: int page, ReleveHaut: decimal haut } || texte == "") return false;
        byte[] releve = Stockage.LireRelevePdf(relevePdf);
        // The column depends on whether the movement is a card payment: 300 for cards, 353
        // otherwise.
        double x = m.EstCarte ? 400 - 100 : 493 - 140;

        // Les pièces encore sans numéro reçoivent celui que porte la mention.
        IReadOnlyList<string> lus = Document.NumerosGestorDans(texte);
        // A number is given only if the mention still contains it and the piece has none yet, so a
        // mention edited by the user wins.
        List<(object p, string n)> aEcrire = aDonner
            .Where(a => lus.Contains(a.n) && string.IsNullOrEmpty(RougeDeLaPiece(a.p))).ToList();
        string? mentionAncienne = m.ReferenceGestor;
        m.ReferenceGestor = texte;
        foreach ((object? piece, string n) in aEcrire) DonnerRouge(piece, n);
        if (!Donnees.EnregistrerOuAnnuler([m, .. aEcrire.Select(a => a.p)]))
        {
            // If saving fails, the in-memory changes are rolled back so that memory matches the
            // stored data.
            m.ReferenceGestor = mentionAncienne;
            foreach ((object? piece, string _) in aEcrire) DonnerRouge(piece, null);
            return false;
        }

        // The PDF is changed only after a successful save. The mark is placed 18 points below the
        // stored top.
        Stockage.ModifierRelevePdf(relevePdf, AnnotationsPdf.Ecrire(releve, page, x, (double)haut - 18, texte));
        Donnees.Signaler();
        return true;
    }

    private static string? RougeDeLaPiece(object p) => p switch
    {
        Document d => d.NumeroGestor,
        BulletinSalaire b => b.NumeroGestor,
        LigneCompteCourant c => c.NumeroGestor,
        Impot i => i.NumeroGestor,
        _ => null,
    };

    private static void DonnerRouge(object p, string? n)
    {
        switch (p)
        {
            case Document d: d.NumeroGestor = n; break;
            case BulletinSalaire b: b.NumeroGestor = n; break;
            case LigneCompteCourant c: c.NumeroGestor = n; break;
            case Impot i: i.NumeroGestor = n; break;
        }
    }
}
