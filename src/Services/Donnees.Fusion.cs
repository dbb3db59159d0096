using System.Reflection;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>Notifications temps réel : une fiche modifiée ailleurs est relue et appliquée à la société en mémoire.</summary>
public static partial class Donnees
{
    /// <summary>Rapproche une charge sociale calculée du prélèvement trouvé en banque ; si le montant prélevé diffère,
    /// la charge prend le montant réellement prélevé et l'écart est noté.</summary>
    public static IEnumerable<object> RapprocherSociale(MouvementBancaire m, Impot i)
    {
        var preleve = -m.Montant;
        if (Math.Abs(preleve - i.Reste) > 0.01m)
        {
            // The note is built before Montant changes, so it records the amount that was computed
            // rather than the amount taken.
            i.Notes = (i.Notes.TrimEnd() + "\n"
                + Langues.F(T.Rat_MontantPreleve, [m.Date!.Value.ToString("d"), Impression.EuroFr(-i.Montant)])).Trim();
            // Worked example: Regle 100 and 250 taken from the bank gives Montant −350. This makes
            // Reste equal the debited amount, and the note above keeps the earlier computed
            // figure.
            i.Montant = -(i.Regle + preleve);
        }
        // Clearing Calcule removes the charge from the Calcule filter used when pairing, so it is
        // not paired again on the next pass.
        i.Calcule = false;
        var lies = RapprochementManuel.Appliquer(
            RapprochementManuel.Repartir([RapprochementManuel.Decrire(i)], [(m, m.ResteAAffecter)], null));
        return [i, .. lies];
    }

    /// <summary>Recalcule les charges sociales de l'année et les rapproche des prélèvements bancaires.
    /// Renvoie le nombre de charges enregistrées et de rapprochements, ou null si l'enregistrement a été annulé.</summary>
    public static (int, int)? RattraperImpotsSociaux(int annee)
    {
        var mois = Bulletins.Where(b => b.Periode?.Year == annee)
            .Select(b => FacturesSociales.Mois(b.Periode!.Value)).Distinct().ToList();
        var fiches = ImpotsSociauxAJour(mois, Bulletins.ToList(), true);
        var paires = RapprochementBancaire.Sociales(Mouvements, Reglements, Impots.Where(i => i.Calcule));
        foreach (var (mouvement, impot) in paires)
            fiches.AddRange(RapprocherSociale(mouvement, impot).Where(x => !fiches.Contains(x)));
        // Nothing to save returns (0, 0) without calling the save routine. Null is kept to mean
        // the user cancelled.
        if (fiches.Count == 0) return (0, 0);
        if (!EnregistrerOuAnnuler(fiches.ToArray())) return null;
        return (fiches.OfType<Impot>().Count(), paires.Count);
    }

    /// <summary>Un devis client accepté pose son planning sur le chantier et ajoute ses heures aux heures prévues.</summary>
    private static object[] AvecPlanningDesDevis(object[] fiches)
    {
        var devis = fiches.OfType<Document>()
            .Where(d => d != null && d.Type == TypeDocument.Devis && d.Sens == Sens.Client && d.Statut == "Accepté"
                && d.ChantierId.HasValue && !PlanningDuDevis.ACreeSesBarres(d, Plannings))
            .ToList();
        if (devis.Count == 0) return fiches;

        var ajouts = new List<object>();
        try
        {
            foreach (var d in devis)
            {
                // A saved quote that was already Accepté in storage does not lay its bars again,
                // so reloading an accepted quote adds no duplicate planning.
                if (d.Version > 0 && (Stockage.Relire("document", d.Id) as Document)?.Statut == "Accepté") continue;
                var chantierId = d.ChantierId!.Value;
                var debut = PlanningDuDevis.Debut(d.Affaire?.DateDebutPrevue,
                    Plannings.Where(p => p.ChantierId == chantierId), DateTime.Today);
                foreach (var barre in PlanningDuDevis.Barres(d, chantierId, debut, Salaries, Absences))
                {
                    var planning = NouveauPlanning(barre.SalarieId, chantierId, barre.Du, barre.Au);
                    planning.Notes = barre.Notes;
                    ajouts.Add(planning);
                }
                var heures = PlanningDuDevis.HeuresParSalarie(d).Sum(x => x.Item2);
                // The chantier only takes the hours if it is part of this batch or not open for
                // editing, so an edit in progress is not overwritten.
                if (heures > 0 && Chantier(chantierId) is { } chantier
                    && (fiches.Contains(chantier) || !Fenetres.EnModification(chantier)))
                {
                    chantier.HeuresPrevues = chantier.HeuresPrevues.GetValueOrDefault() + heures;
                    ajouts.Add(chantier);
                }
            }
        }
        catch (Exception ex) when (ex is Npgsql.NpgsqlException or TimeoutException)
        {
            // On a database or timeout failure the plannings already created are taken out of the
            // collection and the batch goes through unchanged. Hours already added to a chantier
            // in memory are not rolled back here.
            foreach (var planning in ajouts.OfType<Planning>()) Plannings.Remove(planning);
            return fiches;
        }
        // Except keeps a chantier that is already in the batch from appearing twice.
        return [.. fiches, .. ajouts.Except(fiches)];
    }

    /// <summary>Un bulletin neuf reçoit son virement de salaire ; un virement unique non rapproché suit le net à payer.</summary>
    private static object[] AvecVirementsDesBulletins(object[] fiches)
    {
        var ajouts = new List<object>();
        foreach (var bulletin in fiches.OfType<BulletinSalaire>()
                     .Where(b => b.Periode.HasValue && b.SalarieId != 0 && b.NetAPayer > 0))
        {
            var lies = ReglementsPar.Bulletin[bulletin.Id].ToList();
            // A salary transfer is created only for a new bulletin with no linked payment. An
            // existing bulletin without a payment gets none.
            if (lies.Count == 0 && EstNeuve(bulletin))
            {
                var salaire = NouveauReglementSalaire(bulletin.SalarieId, bulletin);
                salaire.Montant = bulletin.NetAPayer;
                // The payment is dated on the last working day of the pay period.
                salaire.Date = DernierJourOuvre(bulletin.Periode!.Value);
                salaire.Mode = "Virement";
                ajouts.Add(salaire);
            }
            else if (lies.Count == 1 && lies[0] is { Mode: "Virement", MouvementId: null } virement
                     && virement.Montant != bulletin.NetAPayer
                     && !fiches.Contains(virement) && !Fenetres.EnModification(virement))
            {
                virement.Montant = bulletin.NetAPayer;
                ajouts.Add(virement);
            }
        }
        return [.. fiches, .. ajouts];
    }

    /// <summary>Les acomptes des commandes facturées sont passés sur la facture.</summary>
    private static object[] AvecAcomptes(object[] fiches)
    {
        var factures = fiches.OfType<Document>()
            .Where(d => d.Type == TypeDocument.Facture && d.CommandeIds.Count > 0).ToList();
        // The first argument lists the deposits involved, and the delegate builds the carried-over
        // payments from them.
        var passes = Preparer(factures.SelectMany(ReglementsDesCommandes).ToList(), () => factures.SelectMany((Document f) =>
        {
            var acomptes = ReglementsDesCommandes(f);
            // An invoice whose orders have no deposit yields nothing.
            if (acomptes == null || acomptes.Count <= 0) return new List<Reglement>();
            return RapprochementManuel.PasserAcomptes(f, f.Reste, acomptes, r =>
            {
                // The deposit is duplicated field by field rather than moved, so the order's
                // original payment stays in place.
                var copie = NouveauReglement(r.Sens, r.TiersId, null);
                copie.CommandeId = r.CommandeId;
                copie.MouvementId = r.MouvementId;
                copie.Date = r.Date;
                copie.Mode = r.Mode;
                copie.Reference = r.Reference;
                copie.Notes = r.Notes;
                return copie;
            });
        }).ToList());
        return [.. fiches, .. passes.Except<object>(fiches)];
    }

    private static bool horsConnexion;
    public static bool HorsConnexion
    {
        get => horsConnexion;
        internal set
        {
            // The event fires only on an actual change, so listeners never see two notifications
            // in a row for the same state.
            if (horsConnexion == value) return;
            horsConnexion = value;
            ConnexionChangee?.Invoke();
        }
    }

    public static event Action? ConnexionChangee;
    public static event Action? ImportsEmail;          // quelqu'un vient d'importer en direct : on affiche
    public static event Action? PhotosChangees;        // une photo a changé : rafraîchir les pastilles ouvertes

    /// <summary>Les photos sont rangées à part : la notification nous indique qu'elles ont changé, on les relit
    /// quand on les demande.</summary>
    public static void PhotosModifiees() => PhotosChangees?.Invoke();
    /// <summary>Le flux temps réel nous renvoie la fiche telle que l'ont écrite les autres.</summary>
    public static void AppliquerNotification(string table, int id, int societeId, int version)
    {
        if (table == "import_email")
        { if (societeId == SocieteId) ImportsEmail?.Invoke(); return; }
        if (table == "photo")
        {
            if (societeId == SocieteId) PhotosModifiees();
            return;
        }
        // Notifications for another company or an unknown table are ignored. Imports and photos
        // are filtered on the company only.
        if (societeId != SocieteId || !Stockage.TableConnue(table)) return;

        if (Base.EstChantier)
        {
            // le poste chantier recharge les fiches de son chantier
            if (table is "chantier" or "document" or "planning" or "tiers" or "unite" or "affaire" or "salarie")
            {
                // The site workstation reloads its whole site instead of merging one record, so
                // links between its records stay consistent.
                Fusionner(Stockage.ChargerChantier());
                Signaler();
            }
            return;
        }
        object? courant = table == "societe" ? (object)Societe : Parent(table, id);

        // A negative version never counts as up to date, so the record is always reread. A record
        // open for editing is never overwritten by a notification, even when the incoming copy is
        // newer.
        if (courant != null
            && (version >= 0 && Stockage.Version(courant) >= version
                || Fenetres.EnModification(courant))) return;   // rien de plus récent à recevoir, ou fiche en cours de saisie
        var lu = Stockage.Relire(table, id);
        if (lu == null && courant == null) return;
        // Missing from storage but present in memory means it was deleted elsewhere, so any form
        // showing it is closed as well.
        if (lu == null) { Retirer(courant!); Fenetres.FermerFiches(courant!); }
        else if (courant == null) Ajouter(lu);
        else Recopier(lu, courant);
        // The event receives the in-memory instance when one existed, so listeners see the object
        // already bound to screens rather than the freshly read copy.
        Enregistre?.Invoke([courant ?? lu!]);
        Signaler();
    }

    /// <summary>Rapporte la copie reçue dans la société en mémoire, fiche par fiche.</summary>
    public static void Fusionner(DonneesSociete d)
    {
        if (!Fenetres.EnModification(Societe)) Recopier(d.Societe, Societe);
        Fusionner(TousLesTiers, d.Tiers);
        Fusionner(Documents, d.Documents);
        Fusionner(Reglements, d.Reglements);
        Fusionner(Commandes, d.Commandes);
        Fusionner(Mouvements, d.Mouvements);
        Fusionner(Salaries, d.Salaries);
        Fusionner(Bulletins, d.Bulletins);
        Fusionner(Categories, d.Categories);
        Fusionner(Chantiers, d.Chantiers);
        Fusionner(Affaires, d.Affaires);
        Fusionner(Notes, d.Notes);
        Fusionner(Responsables, d.Responsables);
        Fusionner(Origines, d.Origines);
        // These lists may be absent from the received copy. An empty list is used instead, which
        // removes their saved records in memory.
        Fusionner(Scenarios, d.Scenarios ?? []);
        Fusionner(Unites, d.Unites ?? []);
        Fusionner(CorpsMetiers, d.CorpsMetiers ?? []);
        Fusionner(DemandesPrix, d.DemandesPrix ?? []);
        Fusionner(ComptesCourants, d.ComptesCourants ?? []);
        Fusionner(Impots, d.Impots ?? []);
        Fusionner(Heures, d.Heures);
        Fusionner(Absences, d.Absences ?? []);
        Fusionner(Plannings, d.Plannings ?? []);
        Fusionner(Budgets, d.Budgets ?? []);
        Signaler();
    }

    private static void Fusionner<T>(System.Collections.ObjectModel.ObservableCollection<T> liste, List<T> lues) where T : class
    {
        var reçues = lues.ToDictionary(x => Stockage.Id(x));
        // supprimée ailleurs : on la retire (une fiche qu'on est en train de remplir ne disparaît pas)
        foreach (var e in liste.Where(e => !reçues.ContainsKey(Stockage.Id(e)) && !EstNeuve(e) && !(e is Document d && d.Provisoire)).ToList()) liste.Remove(e);
        var par = liste.ToDictionary(x => Stockage.Id(x));
        foreach (var r in lues)
        {
            if (!par.TryGetValue(Stockage.Id(r), out var ma)) { liste.Add(r); continue; }
            // Only a differing version triggers the copy, so unchanged records are left untouched
            // and raise no property notifications.
            if (Stockage.Version(ma) != Stockage.Version(r) && !Fenetres.EnModification(ma)) Recopier(r, ma);  // modifiée ailleurs, et pas sous nos yeux
        }
    }

    public static void Recopier(object depuis, object vers)
    {
        foreach (var p in vers.GetType().GetProperties())
        {
            if (!p.CanRead || !p.CanWrite || p.GetCustomAttribute<System.Text.Json.Serialization.JsonIgnoreAttribute>() != null) continue;
            // Lists are emptied and refilled in place, not replaced, so an open screen bound to
            // the same instance keeps its event subscriptions. Arrays are excluded because they
            // cannot grow or shrink and are simply reassigned.
            if (p.GetValue(vers) is System.Collections.IList liste and not Array
                && p.GetValue(depuis) is System.Collections.IEnumerable reçue)
            {
                // la collection est renseignée d'avance par le code : on la garde, on la vide et on la reprend
                // (l'écran en cours écoute les événements de cette collection et la réutilise)
                var lus = reçue.Cast<object>().ToList();
                while (liste.Count > 0) liste.RemoveAt(liste.Count - 1);
                foreach (var e in lus) liste.Add(e);
            }
            else p.SetValue(vers, p.GetValue(depuis));
        }
        // les propriétés des modèles ne préviennent pas d'elles-mêmes : l'élément annonce tout changé,
        // et les écrans qui s'y lient relisent ses valeurs
        if (vers is CommunityToolkit.Mvvm.ComponentModel.ObservableObject) ToutChange.Invoke(vers, [new System.ComponentModel.PropertyChangedEventArgs(string.Empty)]);
    }

    /// <summary>L'annonce « toutes les propriétés ont changé » d'un modèle observable.</summary>
    private static readonly MethodInfo ToutChange = typeof(CommunityToolkit.Mvvm.ComponentModel.ObservableObject)
        .GetMethod("OnPropertyChanged", BindingFlags.NonPublic | BindingFlags.Instance, [typeof(System.ComponentModel.PropertyChangedEventArgs)])!;

    private static void Ajouter(object fiche)
    {
        // A type that is not listed here is silently ignored.
        switch (fiche)
        {
            case Tiers t: TousLesTiers.Add(t); break;
            case Document x: Documents.Add(x); break;
            case Commande x: Commandes.Add(x); break;
            case Reglement x: Reglements.Add(x); break;
            case Salarie x: Salaries.Add(x); break;
            case BulletinSalaire x: Bulletins.Add(x); break;
            case MouvementBancaire x: Mouvements.Add(x); break;
            case Categorie x: Categories.Add(x); break;
            case Chantier x: Chantiers.Add(x); break;
            case Affaire x: Affaires.Add(x); break;
            case NoteSuivi x: Notes.Add(x); break;
            case Responsable x: Responsables.Add(x); break;
            case OrigineContact x: Origines.Add(x); break;
            case Scenario x: Scenarios.Add(x); break;
            case Unite x: Unites.Add(x); break;
            case CorpsMetier x: CorpsMetiers.Add(x); break;
            case DemandePrix x: DemandesPrix.Add(x); break;
            case LigneCompteCourant x: ComptesCourants.Add(x); break;
            case Impot x: Impots.Add(x); break;
            case HeuresChantier x: Heures.Add(x); break;
            case Absence x: Absences.Add(x); break;
            case Planning x: Plannings.Add(x); break;
            case PosteBudget x: Budgets.Add(x); break;
        }
    }
}
