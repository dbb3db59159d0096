using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>Fiches salariés, pointages, absences et bulletins.</summary>
public static partial class Donnees
{
    // ---------------------------------------------------------------------
    // Salariés, plannings et heures pour chantier
    //
    // Relevé chantier par chantier : qui travaille où, quand, et combien
    // d'heures reporter sur chaque chantier.
    // ---------------------------------------------------------------------

    /// <summary>
    /// Crée un planning de même plage pour chaque autre salarié.
    /// </summary>
    /// <returns><c>false</c> si rien n'a été écrit.</returns>
    public static bool EnregistrerPourSalaries(Planning p, IEnumerable<Salarie> autres)
    {
        var tous = new List<Planning>();
        string? erreur = null;
        try
        {
            foreach (var s in autres)
            {
                var copie = NouveauPlanning(s.Id, p.ChantierId, p.Du, p.Au);
                copie.HeuresParJour = p.HeuresParJour;
                copie.WeekEnd       = p.WeekEnd;
                copie.Notes         = p.Notes;
                tous.Add(copie);
            }
        }
        catch (Exception ex) { erreur = Base.Message(ex); }

        // The first incomplete copy stops the whole save; an error raised while building the
        // copies takes precedence.
        erreur ??= tous.Select(Incomplet).OfType<string>().FirstOrDefault();
        // The source planning and all its copies are written together, so either all exist or
        // none.
        var ecrit = erreur == null && Enregistrer(new object[] { p }.Concat(tous).ToArray());
        if (ecrit) { Signaler(); return true; }

        if (erreur != null) Fenetres.Informer(erreur);
        // On failure every copy built so far is discarded, including after a partial loop.
        tous.ForEach(Abandonner);
        return false;
    }

    // ---------------------------------------------------------------------
    // Reporter les plannings dans la saisie d'heures chantier
    //
    // « Vous avez mis un salarié sur un chantier du lundi au mardi à 8 h :
    // ces heures vont porter sur ce chantier ? » — on confirme, on choisit.
    // ---------------------------------------------------------------------

    /// <summary>Crée les heures correspondant aux lignes décidées.</summary>
    /// <returns><c>false</c> si rien n'a été écrit.</returns>
    public static bool Reporter(IReadOnlyList<(CalculsPlanning.LigneReport Ligne, decimal Heures)> lignes)
    {
        var crees = new List<HeuresChantier>();
        try
        {
            foreach (var (ligne, heures) in lignes)
            {
                var h  = NouvellesHeures(ligne.Barre.ChantierId, ligne.Jour);
                var sa = Salarie(ligne.Barre.SalarieId);
                if (sa != null) FixerSalarie(h, sa);
                (h.Heures, h.PlanningId) = (heures, ligne.Barre.Id);
                crees.Add(h);
            }
        }
        catch { crees.ForEach(h => Heures.Remove(h)); throw; }

        var erreur = crees.Select(Incomplet).FirstOrDefault(m => m != null);
        if (erreur != null)
        {
            // A single incomplete line cancels the whole batch; nothing is written.
            crees.ForEach(h => Heures.Remove(h));
            Fenetres.Informer(erreur);
            return false;
        }
        return EnregistrerOuAnnuler(crees.Cast<object>().ToArray());
    }

    /// <summary>
    /// Vrai si la ligne de budget relue en base diffère de celle en mémoire :
    /// montant, catégorie, date ou raison.
    /// </summary>
    private static bool InitialModifie(PosteBudget b)
    {
        try
        {
            // Any read error counts as "unchanged", as does a line not found in storage.
            var relu = Stockage.Relire("budget_chantier", b.Id) as PosteBudget;
            return relu != null &&
                   (relu.Montant != b.Montant || relu.CategorieId != b.CategorieId ||
                    relu.Date    != b.Date    || relu.Raison     != b.Raison);
        }
        catch (Exception) { return false; }
    }

    /// <summary>Crée une ligne de budget pour le chantier.</summary>
    public static PosteBudget NouvelleLigneBudget(int chantierId, bool initial)
    {
        var b = new PosteBudget { Id = Stockage.NouvelId("budget_chantier"), ChantierId = chantierId, Initial = initial };
        Budgets.Add(b);
        return b;
    }

    // ---------------------------------------------------------------------
    // Absences et congés
    // ---------------------------------------------------------------------

    /// <summary>Une absence pour le salarié, à remplir sur place.</summary>
    public static Absence NouvelleAbsence(int salarieId)
    {
        var a = new Absence { Id = Stockage.NouvelId("absence"), SalarieId = salarieId,
                              Du = DateTime.Today, Au = DateTime.Today };
        Absences.Add(a);
        Signaler();
        return a;
    }

    // ---------------------------------------------------------------------
    // Corps de métier
    // ---------------------------------------------------------------------

    /// <summary>Un corps de métier, à compléter sur place.</summary>
    public static CorpsMetier NouveauCorpsMetier()
    {
        var m = new CorpsMetier { Id = Stockage.NouvelId("corps_metier") };
        CorpsMetiers.Add(m);
        Signaler();
        return m;
    }

    // ---------------------------------------------------------------------
    // Demandes de prix
    // ---------------------------------------------------------------------

    /// <summary>Une demande de prix, rattachée ou non à une affaire.</summary>
    public static DemandePrix NouvelleDemandePrix(int? affaireId = null, int tiersId = 0)
    {
        var d = new DemandePrix { Id = Stockage.NouvelId("demande_prix"),
                                  AffaireId = affaireId, TiersId = tiersId, Date = DateTime.Today };
        DemandesPrix.Add(d);
        Signaler();
        return d;
    }

    // ---------------------------------------------------------------------
    // Comptes courants associés
    // ---------------------------------------------------------------------

    /// <summary>Une ligne de compte courant vide, datée d'aujourd'hui.</summary>
    public static LigneCompteCourant NouvelleLigneCompteCourant()
    {
        var l = new LigneCompteCourant { Id = Stockage.NouvelId("compte_courant"), Date = DateTime.Today };
        ComptesCourants.Add(l);
        Signaler();
        return l;
    }

    // ---------------------------------------------------------------------
    // Santé financière
    // ---------------------------------------------------------------------

    /// <summary>Une ligne de suivi vide, datée d'aujourd'hui.</summary>
    public static Impot NouvelImpot()
    {
        var i = new Impot { Id = Stockage.NouvelId("impot"), Date = DateTime.Today };
        Impots.Add(i);
        Signaler();
        return i;
    }

    /// <summary>
    /// Transforme une facture en suivi de paiement.
    /// <para>
    /// Pour le cas courant : une facture reçue que vous voulez voir dans le
    /// tableau « santé financière », parmi les autres.
    /// </para>
    /// </summary>
    public static Impot? TransformerEnImpot(Document f, string? organisme = null)
    {
        var tiersNom = f.NomTiers;
        var tiersId  = f.TiersId;

        var i = NouvelImpot();
        (i.Date, i.Montant, i.Libelle, i.Notes, i.NumeroGestor, i.ExportGestor) =
            (f.Date, -f.TotalTTC,                               // ce qui se paye sort : négatif
             string.IsNullOrWhiteSpace(f.Objet) ? tiersNom : $"{tiersNom} — {f.Objet}",
             f.Notes,
             f.NumerosGestorFacture.FirstOrDefault() ?? f.NumeroGestor,
             f.ExportGestor);
        // An explicit organisme wins; otherwise the supplier name is matched in order, so a name
        // that matches several patterns takes the first. Anything unmatched falls back to
        // "Ayuntamiento".
        i.Organisme = organisme
            ?? (System.Text.RegularExpressions.Regex.IsMatch(tiersNom, "seguridad social|tesorer|tgss", System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                ? "TGSS"
                : System.Text.RegularExpressions.Regex.IsMatch(tiersNom, "agencia tributaria|hacienda|aeat", System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                    ? "AEAT"
                    : System.Text.RegularExpressions.Regex.IsMatch(tiersNom, "caixa|banco|bank|\\bfrais\\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                        ? "Banque"
                        : "Ayuntamiento");

        // The tax entry must be saved before the attachments are moved, since they are moved onto
        // its id.
        if (!EnregistrerOuAnnuler(i)) return null;

        // Le document est supprimé, mais jamais ses pièces jointes : elles
        // sont déplacées vers l'impôt, et on ne continue que si cela a réussi.
        try { Stockage.DeplacerVersImpot(f.Id, i.Id); }
        catch (Exception ex)
        {
            // If the move fails, the new entry is deleted again so the invoice stays as it was.
            Prevenir(ex);
            Supprimer(i);
            return null;
        }
        // ToList gives a snapshot, because the loop removes items from the collection it walks.
        foreach (var a in f.PiecesJointes.ToList())
        {
            f.PiecesJointes.Remove(a);
            i.PiecesJointes.Add(a);
        }

        // Les règlements de ce document reprennent leur état enregistré.
        foreach (var m in ReglementsPar.Facture[f.Id].ToList())
            if (Stockage.Relire("reglement", m.Id) is { } relu)
                Recopier(relu, m);

        Supprimer(f);
        // The supplier is checked only after the invoice is deleted, otherwise that invoice would
        // still count as something behind it.
        SupprimerFournisseurVide(tiersId);
        Signaler();
        return i;
    }

    /// <summary>
    /// Retire le fournisseur d'un document transformé, s'il n'a plus rien
    /// derrière lui après cette transformation.
    /// </summary>
    private static void SupprimerFournisseurVide(int tiersId)
    {
        var t = Tiers(tiersId);
        if (t == null || !t.Fournisseur) return;
        // A supplier with any blocking link is kept.
        if (Blocage(t) != null) return;
        if (Mouvements.Any(m => m.TiersId == tiersId)) return;           // s'il a déjà reçu de l'argent, on le garde
        Supprimer(t);
    }

    /// <summary>
    /// Transforme le document en facture client.
    /// <para>
    /// Pour le cas courant : des travaux saisis en facture fournisseur puis
    /// découverts comme étant une vente. Une seule opération pour ne pas avoir
    /// à passer par un avoir et une nouvelle facture.
    /// </para>
    /// <para>
    /// Les règlements déjà saisis restent attachés au document et passent au client.
    /// </para>
    /// </summary>
    /// <returns><c>false</c> si rien n'a été écrit.</returns>
    public static bool TransformerEnFactureClient(Document f, Tiers client)
    {
        // The invoice's own site is kept if it is an overhead site; otherwise the first open
        // overhead site is used.
        var chantier = Chantier(f.ChantierId) is { EstFraisGeneraux: true } c0 ? c0
                     : Chantiers.FirstOrDefault(c => c.EstFraisGeneraux && c.Ouvert);
        if (chantier == null)
        {
            Fenetres.Informer(T.Fcl_SansFraisGeneraux);
            return false;
        }
        // Les lignes de détail restent des matériaux : les totaux et les états
        // de TVA par taux lisent TauxTVA, pas l'origine.
        var depart = (f.Sens, f.TiersId, f.Statut, f.ChantierId);
        var reglements = ReglementsPar.Facture[f.Id].ToList();

        f.Sens = Sens.Client;
        f.TiersId = client.Id;
        f.Statut = "Émise";
        f.Provisoire = false;               // se faire encaisser transforme un provisoire
        f.ChantierId = chantier.Id;
        foreach (var r in reglements) { r.Sens = Sens.Client; r.TiersId = client.Id; }

        // The client is saved in the same batch only when it is new, so a client created on the
        // fly never exists without its invoice.
        if (EnregistrerOuAnnuler(new object[] { client }.Where(EstNeuve).Append(f).Concat(reglements.Cast<object>()).ToArray()))
        {
            // The old supplier is only considered for removal once the invoice has left it.
            SupprimerFournisseurVide(depart.TiersId);
            Signaler();
            return true;
        }
        (f.Sens, f.TiersId, f.Statut, f.ChantierId) = depart;
        foreach (var r in reglements) { r.Sens = Sens.Fournisseur; r.TiersId = depart.TiersId; }
        return false;
    }

    /// <summary>Une nouvelle unité à compléter sur place.</summary>
    public static Unite NouvelleUnite()
    {
        var u = new Unite { Id = Stockage.NouvelId("unite") };
        Unites.Add(u);
        Signaler();
        return u;
    }

    // ---------------------------------------------------------------------
    // Affaires
    //
    // Le dossier lui-même : devis et facture s'y portent.
    // ---------------------------------------------------------------------

    /// <summary>
    /// Une affaire pour ce client, adresse reprise de la fiche.
    /// <para>
    /// Les collaborateurs proposés sont ceux des affaires que ce client a
    /// déjà, sans doublon : un client suivi par deux responsables le reste
    /// dans la prochaine affaire ouverte, chacun le retire d'un clic s'il
    /// change de portefeuille.
    /// </para>
    /// </summary>
    public static Affaire NouvelleAffaire(int tiersId, IEnumerable<int>? gestionnaires = null)
    {
        // Reprise de la fiche : l'adresse des travaux naît du client, on
        // retouche quand le chantier est ailleurs que chez lui.
        var t = Tiers(tiersId);
        var a = new Affaire
        {
            Id = Stockage.NouvelId("affaire"), TiersId = tiersId,
            ClientExistant = Relations.ADejaSigne(tiersId, Affaires),
            Adresse    = t?.Adresse    ?? "",
            CodePostal = t?.CodePostal ?? "",
            Ville      = t?.Ville      ?? "",
            ResponsableIds = new ObservableCollection<int>(
                gestionnaires ?? Affaires.Where(x => x.TiersId == tiersId)
                                         .SelectMany(x => x.ResponsableIds).Distinct()),
            // Le schéma type de la société — modifiable sur l'affaire.
            Echeancier = new ObservableCollection<EtapePaiement>(
                Societe.EcheancierDefaut.Select(e => new EtapePaiement { Pourcentage = e.Pourcentage, Evenement = e.Evenement })),
        };
        Affaires.Add(a);
        Signaler();
        return a;
    }

    /// <summary>
    /// Un devis tout prêt pour l'affaire — on tape les lignes, on sauvegarde.
    /// </summary>
    public static Document NouveauDevis(Affaire a)
    {
        var d = NouveauDocument(TypeDocument.Devis, Sens.Client, a.TiersId);
        (d.AffaireId, d.Objet) = (a.Id, a.Intitule);
        return d;
    }

    /// <summary>
    /// Un chiffrage à reprendre pour refaire une offre.
    /// <para>
    /// L'existant se clone : les lignes suivent, le client et l'affaire
    /// restent ceux du dossier. La copie pointe sur lui en devis précédent,
    /// et l'offre remplacée passe en « Remplacé » à l'enregistrement.
    /// </para>
    /// </summary>
    public static Document NouvelleVersion(Document precedent)
    {
        // Copie profonde par sérialisation : les lignes ne sont pas partagées
        // avec le devis d'origine.
        var copie = System.Text.Json.JsonSerializer.Deserialize<Document>(
                System.Text.Json.JsonSerializer.Serialize(precedent))!;
        var d = NouveauDocument(TypeDocument.Devis, Sens.Client, precedent.TiersId);
        (d.AffaireId, d.DevisPrecedentId) = (precedent.AffaireId, precedent.Id);
        (d.Objet, d.Conditions, d.Notes) = (precedent.Objet, precedent.Conditions, precedent.Notes);
        // Only the lines come from the deep copy; the new devis has its own id, number and status.
        d.Lignes = copie.Lignes;
        return d;
    }

    /// <summary>
    /// Ce qui bascule avec l'enregistrement d'un devis : l'ancienne offre
    /// remplacée, l'affaire passée à l'envoi. Seul le premier enregistrement
    /// d'une copie remplace l'offre précédente.
    /// </summary>
    private static object[] AvecVersionsRemplacees(object[] fiches)
    {
        var maj = new List<object>();
        foreach (var doc in fiches.OfType<Document>()
            .Where(d => d is { Type: TypeDocument.Devis, Sens: Sens.Client }))
        {
            // A copy replaces its predecessor only on its first save (Version 0), and only while
            // the predecessor is still open; a predecessor already in the batch or open in a
            // window is left alone so its pending edits are not overwritten.
            if (doc.DevisPrecedentId is int pId && Document(pId) is { } prec
                && prec.Statut is not ("Remplacé" or "Refusé" or "Accepté")
                && doc.Version == 0 && !fiches.Contains(prec) && !Fenetres.EnModification(prec))
            {
                prec.Statut = "Remplacé";
                maj.Add(prec);
            }

            // The affaire moves from preparation to "devis envoyé" only if it is already part of
            // this save or nobody is editing it in a window.
            if (doc.Statut == "Envoyé" && doc.Affaire is { Etape: EtapeAffaire.Nouvelle } a
                && (fiches.Contains(a) || !Fenetres.EnModification(a)))
            {
                a.Etape = EtapeAffaire.DevisEnvoye;
                maj.Add(a);
            }
        }
        // Appends only the fiches changed here that the caller did not already pass, each once, so
        // the same object is never written twice in one save.
        return [..fiches, ..maj.Distinct().Except(fiches)];
    }

    /// <summary>
    /// Une offre perdue s'assume — on note le motif, le dossier se clôt, et
    /// le devis actif passe en refusé.
    /// </summary>
    public static List<object> Perdre(Affaire a, string motif)
    {
        // motif must not be null; it is trimmed before storing.
        a.MotifPerte = motif.Trim();
        a.Etape = EtapeAffaire.Perdue;
        var fiches = new List<object> { a };
        // An active devis already refused is not returned again, so it is not written for nothing.
        if (a.DevisActif is { Statut: not "Refusé" } d) { d.Statut = "Refusé"; fiches.Add(d); }
        return fiches;
    }

    /// <summary>
    /// Un dossier perdu qu'on relance.
    /// <para>
    /// L'affaire repart : devis envoyé si une version a été envoyée ou
    /// refusée, en préparation sinon. Une note close garde la trace de la
    /// perte, pour que le journal raconte l'histoire.
    /// </para>
    /// </summary>
    public static List<object> Rouvrir(Affaire a)
    {
        var trace = NouvelleNote(a.Id);
        trace.Texte = Langues.F(T.Aff_NoteRouverture, Impression.Date(DateTime.Today), a.MotifPerte);
        // No action date, so the trace note does not show up as a pending task.
        trace.DateAction = null;
        trace.Cloturee = true;
        trace.DateCloture = DateTime.Today;   // daté, pour reprendre sa place dans l'agenda
        // A version sent or refused means the client saw an offer, so the affaire reopens at
        // "devis envoyé".
        a.Etape = a.Versions.Any(d => d.Statut is "Envoyé" or "Refusé")
            ? EtapeAffaire.DevisEnvoye : EtapeAffaire.Nouvelle;
        a.MotifPerte = "";
        return [a, trace];
    }

    // ---------------------------------------------------------------------
    // Salariés, plannings et heures pour chantier
    //
    // Une ligne salarié + chantier + jour.
    // ---------------------------------------------------------------------

    /// <summary>Une ligne de saisie vide, pour le jour indiqué.</summary>
    public static HeuresChantier NouvellesHeures(int chantierId, DateTime jour)
    {
        // Only the day is kept: the time part of jour is dropped.
        var h = new HeuresChantier { Id = Stockage.NouvelId("heures_chantier"), ChantierId = chantierId, Date = jour.Date };
        Heures.Add(h);
        return h;
    }

    /// <summary>
    /// Rattache les heures à un salarié et y inscrit son taux horaire et sa
    /// marge du moment — sauf pour des heures déjà enregistrées du même
    /// salarié : une histoire qui se modifie n'en est plus une.
    /// </summary>
    public static void FixerSalarie(HeuresChantier h, Salarie s)
    {
        // An already saved line keeps its rate and margin when reassigned to the same salarié; a
        // different salarié always takes the new rates.
        if (h.Version > 0 && h.SalarieId == s.Id) return;    // à l'enregistrement : l'histoire du salarié n'écrase pas
        (h.SalarieId, h.TauxHoraire, h.Marge) = (s.Id, s.TauxHoraire, s.Marge);
    }

    /// <summary>
    /// Reprend les taux du salarié sur les heures encore modifiables.
    /// <para>
    /// Les lignes enregistrées gardent ce qui les a payées : le décompte d'un
    /// mois ne change pas parce qu'on a retouché une fiche plus tard.
    /// </para>
    /// </summary>
    public static void SuivreTauxDesSalaries(IEnumerable<HeuresChantier> lignes)
    {
        foreach (var h in lignes)
            if (h.Version == 0 && Salarie(h.SalarieId) is { } s)
                (h.TauxHoraire, h.Marge) = (s.TauxHoraire, s.Marge);
    }

    // ---------------------------------------------------------------------
    // Données salariés
    //
    // Les ouvriers aussi sont des tiers, mais on n'installe pas tout le module
    // Tiers pour une fiche de prix de revient et deux numéros.
    // À l'import d'un bulletin, on retrouve le salarié, et on le crée sinon.
    // ---------------------------------------------------------------------

    /// <summary>
    /// Une fiche vide, toute neuve.
    /// </summary>
    public static Salarie NouveauSalarie()
    {
        var s = new Salarie { Id = Stockage.NouvelId("salarie"), DateEntree = DateTime.Today };
        Salaries.Add(s);
        Signaler();
        return s;
    }

    /// <summary>
    /// Le salarié désigné par un bulletin, créé s'il n'existe pas encore.
    /// </summary>
    /// <remarks>
    /// Retient une fiche déjà existante si elle désigne le même salarié
    /// (voir <see cref="MemeSalarie"/>).
    /// </remarks>
    public static Salarie? TrouverOuCreerSalarie(DonneesBulletin d, bool creer = true)
    {
        // A payslip with no name, tax number or social security number identifies nobody, so
        // nothing is looked up or created.
        if ((d.Salarie, d.Nif, d.Nss) is ("", "", "")) return null;

        var existant = Salaries.FirstOrDefault(s => MemeSalarie(s, d));
        if (existant != null) return existant;
        if (!creer) return null;

        var s = NouveauSalarie();
        (s.Nom, s.NumeroFiscal, s.NumeroSecuriteSociale) = (d.Salarie, d.Nif, d.Nss);
        // The seniority date from the payslip replaces today as the entry date when present.
        if (d.Anciennete is { } anciennete) s.DateEntree = anciennete;
        return s;
    }

    /// <summary>
    /// Le même salarié vu d'un bulletin ou d'un contrat.
    /// <para>
    /// Même nom et même date d'entrée suffisent ; sinon le numéro de sécurité
    /// sociale, puis le numéro fiscal tranchent, et à défaut le nom seul.
    /// </para>
    /// </summary>
    public static bool MemeSalarie(Salarie s, DonneesBulletin d)
    {
        static string N(string t) => new(t.Where(char.IsLetterOrDigit).ToArray().Select(char.ToUpperInvariant).ToArray());

        // Names are compared after keeping letters and digits only, upper-cased, and ignoring
        // accents, so "Pérez-Gil" and "PEREZ GIL" match. An empty name never counts as a match.
        var memeNom = N(s.Nom) is { Length: > 0 } nom
            && string.Compare(nom, N(d.Salarie), CultureInfo.InvariantCulture, CompareOptions.IgnoreNonSpace) == 0;
        // Same name and same entry date is enough on its own, whatever the numbers say.
        if (memeNom && s.DateEntree is { } e && d.Anciennete is { } a && e == a) return true;
        // When both sides have a social security number it decides alone, leading zeros aside:
        // "0281234" matches "281234". A name match cannot override a differing number.
        if (N(s.NumeroSecuriteSociale) is { Length: > 0 } nss && N(d.Nss) is { Length: > 0 } dnss)
            return nss.TrimStart('0') == dnss.TrimStart('0');
        // Tax numbers of at least 7 characters match when one is a prefix of the other, so a
        // number with and without its control letter is the same person.
        if (N(s.NumeroFiscal) is { Length: >= 7 } nif && N(d.Nif) is { Length: >= 7 } dnif)
            return nif.StartsWith(dnif) || dnif.StartsWith(nif);
        // With no usable number on either side, the name alone decides.
        return memeNom;
    }

    // ---------------------------------------------------------------------
    // Bulletins de salaire, recadrés
    //
    // Chaque ouvrier a son bulletin du mois : versé ou pas, cela reste un
    // paiement de salaire, pas un simple document comptable.
    // ---------------------------------------------------------------------

    /// <summary>
    /// Un bulletin vide pour le salarié, sur le mois précédent par défaut —
    /// c'est presque toujours le cas au moment de le saisir.
    /// </summary>
    public static BulletinSalaire NouveauBulletin(int salarieId)
    {
        // AddMonths(-1) on 31 March gives 28 or 29 February; only the year and month are kept, so
        // the period is always the 1st.
        var moisPrecedent = DateTime.Today.AddMonths(-1);
        var b = new BulletinSalaire
        {
            Id = Stockage.NouvelId("bulletin"), SalarieId = salarieId,
            Periode = new DateTime(moisPrecedent.Year, moisPrecedent.Month, 1),
        };
        Bulletins.Add(b);
        Signaler();
        return b;
    }

    /// <summary>
    /// Un paiement de salaire, rattaché au bulletin et portant son solde.
    /// </summary>
    public static Reglement NouveauReglementSalaire(int salarieId, BulletinSalaire? bulletin = null)
    {
        var r = NouveauReglement(Sens.Fournisseur, 0);
        (r.SalarieId, r.BulletinId) = (salarieId, bulletin?.Id);
        // The payment defaults to what is left on the payslip, never below zero: an overpaid
        // payslip gives 0.
        r.Montant = bulletin == null ? 0 : Math.Max(0, bulletin.Reste);
        // A payment for a payslip is dated on the last working day of its period.
        if (bulletin?.Periode is { } periode) r.Date = DernierJourOuvre(periode);
        return r;
    }
}
