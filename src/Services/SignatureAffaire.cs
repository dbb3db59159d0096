using System;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// Passage d'une affaire à « signée » (en gagnée) : écriture atomique.
///   affaire signée · devis concerné → « Accepté » · autres devis de l'affaire
///   → « Remplacé » · chantier créé depuis les coordonnées saisies OU existant
///   rattaché. Tout en un seul enregistrement — annulé
///   comme un tout en cas d'erreur.
/// </summary>
public static class SignatureAffaire
{
    /// <summary>
    /// Motif du refus, ou null s'il est possible de signer maintenant.
    /// </summary>
    public static string? Refus(
        Affaire a,
        Document? devis,
        decimal? montantSaisi,
        ChoixChantier choix,
        int? chantierId)
    {
        if (a.Gagnee)
            return T.Sig_DejaSignee;
        if (a.Version == 0)
            return T.Sig_AffaireAEnregistrer;
        if (devis is not null && devis.Version == 0)
            return T.Sig_DevisAEnregistrer;
        if (devis is not null && devis.AffaireId != a.Id)
            return T.Sig_DevisAutreAffaire;
        if (devis is null && montantSaisi is not (> 0))
            return T.Sig_MontantObligatoire;
        // Attaching requires an existing site that is not the overhead site.
        if (choix == ChoixChantier.Rattacher
            && Donnees.Chantier(chantierId) is not { EstFraisGeneraux: false })
            return T.Sig_ChoisirChantier;
        return null;
    }

    public static bool Signer(
        Affaire a,
        Document? devis,
        decimal? montantSaisi,
        ChoixChantier choix,
        int? chantierId,
        string nomChantier,
        string adresse,
        string codePostal,
        string ville)
    {
        // The same checks as Refus run again here, so a caller that skipped them gets an exception
        // before any record is changed.
        var erreur = Refus(a, devis, montantSaisi, choix, chantierId);
        if (erreur is not null)
            throw new InvalidOperationException(erreur);

        var changes = new System.Collections.Generic.List<object>();

        // ─── fiche chantier — nouvelle ou existante ─────────────
        var chantier = choix switch
        {
            ChoixChantier.Creer => Donnees.NouveauChantier(TypeChantier.Client),
            ChoixChantier.Rattacher => Donnees.Chantier(chantierId),
            _ => null,
        };
        if (choix == ChoixChantier.Creer)
        {
            // A blank name falls back to the opportunity title.
            chantier!.Nom = string.IsNullOrWhiteSpace(nomChantier)
                ? a.Intitule : nomChantier.Trim();
            chantier.Adresse = adresse;
            chantier.CodePostal = codePostal;
            chantier.Ville = ville;
            chantier.DateOuverture = DateTime.Today;
            changes.Add(chantier);
        }

        // ─── affaire : gagnée ───────────────────────────────────
        a.Etape = EtapeAffaire.Signee;
        a.DateSignature = DateTime.Today;
        // The planned date is aligned with the actual signing date.
        a.DateSignaturePrevue = DateTime.Today;
        a.PourcentageReussite = 100;
        // With a quote the signed amount is always its pre-tax total and the entered amount is
        // ignored; without one the entered amount, checked positive by Refus, is used.
        a.MontantSigne = devis?.TotalHT ?? montantSaisi;
        a.DevisValideId = devis?.Id;
        a.ChantierId = chantier?.Id;
        changes.Add(a);

        // ─── devis : ce document est accepté… ──────────────────
        foreach (var v in a.Versions)
            if (!ReferenceEquals(v, devis) && v.Version > 0
                && v.Statut is not ("Refusé" or "Remplacé" or "Accepté"))
            {
                v.Statut = "Remplacé"; // … les autres sont remplacés
                changes.Add(v);
            }
        if (devis is not null)
        {
            devis.Statut = "Accepté";
            devis.ChantierId = chantier?.Id;
            devis.TiersId = a.TiersId;
            changes.Add(devis);
        }
        // All collected records go in one save, so on failure none of the changes to the site, the
        // opportunity or the quotes persist.
        return Donnees.EnregistrerOuAnnuler(changes.ToArray());
    }
}
