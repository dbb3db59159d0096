using System.Text.Json;
using Avalonia.Threading;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>La mémoire de l'application : une copie, vue depuis le poste, des données de la
/// société ouverte, tenue en listes. Les enregistrements passent par ici ; un enregistrement qui
/// échoue remet la mémoire à l'état de la base.</summary>
public static partial class Donnees
{
    public static event Action<IReadOnlyCollection<object>>? Enregistre;
    public static event Action? Modifie;

    /// <summary>Retire une fiche de la mémoire, en détachant ses rattachements.</summary>
    private static void Retirer(object fiche)
    {
        switch (fiche)
        {
            case Tiers t: TousLesTiers.Remove(t); break;
            case Document d: Documents.Remove(d); break;
            case Commande c:
                // Une commande facturée a son id sur les factures : il part avec elle.
                foreach (Document f in FacturesDeCommande(c.Id)) f.CommandeIds.Remove(c.Id);
                Commandes.Remove(c); break;
            case Reglement r: Reglements.Remove(r); break;
            case Salarie s: Salaries.Remove(s); break;
            case BulletinSalaire b: Bulletins.Remove(b); break;
            case MouvementBancaire m: Mouvements.Remove(m); break;
            case Categorie c: Categories.Remove(c); break;
            case Chantier c: Chantiers.Remove(c); break;
            case Affaire a: Affaires.Remove(a); break;
            case NoteSuivi n: Notes.Remove(n); break;
            case Responsable r: Responsables.Remove(r); break;
            case OrigineContact o: Origines.Remove(o); break;
            case Scenario s: Scenarios.Remove(s); break;
            case Unite u: Unites.Remove(u); break;
            case CorpsMetier c: CorpsMetiers.Remove(c); break;
            case DemandePrix d: DemandesPrix.Remove(d); break;
            case LigneCompteCourant l: ComptesCourants.Remove(l); break;
            case Impot i: Impots.Remove(i); break;
            case HeuresChantier h: Heures.Remove(h); break;
            case Absence a: Absences.Remove(a); break;
            case Planning p: Plannings.Remove(p); break;
            case PosteBudget p: Budgets.Remove(p); break;
        }
    }

    /// <summary>Conflit de version : un autre poste a écrit la fiche entre la lecture et
    /// l'enregistrement. Oui recharge la fiche depuis la base et en recopie les valeurs en place ;
    /// si elle a été supprimée entre-temps, elle est retirée et ses fenêtres se ferment. La fiche
    /// s'annonce ensuite comme enregistrée pour que les écrans se redessinent. Non ne change
    /// rien.</summary>
    private static async Task Conflit(ConflitException conflit)
    {
        object fiche = conflit.Fiche;
        // If the user declines, memory keeps the local values and no event is raised.
        if (!await Fenetres.Confirmer(Langues.F(T.Msg_ConflitPerdues, conflit.Message), T.Msg_ConflitRecharger))
            return;
        try
        {
            object? relue = Stockage.Relire(Stockage.Table(fiche), Stockage.Id(fiche));
            if (relue != null) Recopier(relue, fiche);
            else
            {
                Retirer(fiche); // supprimée au même moment : plus de fiche à reprendre
                Fenetres.FermerFiches(fiche);
            }
        }
        catch (Exception e) { await Fenetres.Informer(Base.Message(e)); return; }
        // This also runs when the record was removed, so screens drop it as well as redraw.
        Enregistre?.Invoke(new[] { fiche });
        Signaler();
    }

    /// <summary>Prévient d'un enregistrement qui a échoué : un conflit de version propose le
    /// rechargement, toute autre erreur s'affiche.</summary>
    private static void Prevenir(Exception e)
    {
        // Conflit is started without being awaited. The reload dialog goes on by itself and this
        // method returns at once.
        if (e is ConflitException conflit) { Conflit(conflit); return; }
        Fenetres.Informer(Base.Message(e));
    }

    /// <summary>Enregistre les fiches en base, puis oublie les pièces en attente dont la fiche est
    /// désormais enregistrée.</summary>
    /// <returns>Nul quand tout est passé, l'exception si l'enregistrement a sauté.</returns>
    private static Exception? Essayer(object[] fiches)
    {
        // An empty batch counts as success and never reaches the database or the event.
        if (fiches.Length == 0) return null;
        try
        {
            Stockage.Enregistrer(SocieteId, fiches, Parent, PiecesEnAttente);
        }
        catch (Exception e)
        {
            return e;
        }
        // Une pièce mise de côté attend l'enregistrement de sa fiche : une fois la fiche versionnée,
        // la pièce est partie avec elle.
        foreach (string cle in piecesEnAttente
                     .Where(p => Stockage.Version(p.Value) > 0)
                     .Select(p => p.Key).ToList())
        {
            piecesEnAttente.Remove(cle);
        }
        // Enregistre only fires after the database call succeeded. A failed save returns earlier
        // without it.
        Enregistre?.Invoke(fiches);
        return null;
    }

    /// <summary>Enregistre plusieurs fiches à la suite, avec celles qu'elles entraînent, et annule
    /// les changements en mémoire si ça échoue, pour qu'une saisie refusée ne laisse pas la fiche
    /// ouverte dans un état faux. Les fournisseurs confirmés au passage redeviennent potentiels en
    /// cas d'échec.</summary>
    public static bool EnregistrerOuAnnuler(params object[] fiches)
    {
        // The helpers run from the inside out: replaced versions first, confirmed suppliers last.
        // Each one adds the records its step pulls in, and the last one reports which suppliers it
        // switched from potential to confirmed.
        fiches = AvecFournisseursConfirmes(AvecAcomptes(AvecVirementsDesBulletins(AvecFacturesSociales(
            AvecPlanningDesDevis(AvecVersionsRemplacees(fiches))))), out var confirmes);
        Exception? e = Essayer(fiches);
        if (e == null) return true;
        // Suppliers are reset before Remettre so they go back to potential even if a reload leaves
        // their record untouched.
        foreach (var fournisseur in confirmes) fournisseur.Potentiel = true;
        Remettre(fiches);
        Signaler();
        // The message is shown after memory is restored and screens are signalled, so the screens
        // already show the restored state.
        Fenetres.Informer(Langues.F(T.Msg_RienEnregistre, Base.Message(e)));
        return false;
    }

    /// <summary>Exécute une préparation qui touche aux règlements. Si elle lève, les règlements
    /// existants reprennent l'état d'avant et ceux qu'elle a créés sont abandonnés.</summary>
    public static T Preparer<T>(IEnumerable<Reglement> existants, Func<T> preparation)
    {
        // A JSON round trip gives each payment a snapshot that later edits cannot reach. Distinct
        // keeps a payment passed twice from being snapshotted twice.
        var copies = existants.Distinct()
            .Select(r => (Existant: r, Copie: JsonSerializer.Deserialize<Reglement>(JsonSerializer.Serialize(r))))
            .ToList();
        // This records which payments existed before, so that on failure only the ones created by
        // the preparation are abandoned.
        var deja = Reglements.ToHashSet();
        try
        {
            return preparation();
        }
        catch
        {
            foreach (var (existant, copie) in copies) Recopier(copie!, existant);
            // ToList freezes the new payments first, because abandoning one may change Reglements
            // while it is being walked.
            foreach (Reglement nouveau in Reglements.Where(p => !deja.Contains(p)).ToList()) Abandonner(nouveau);
            // The exception is rethrown after the rollback, so the caller still sees the failure.
            throw;
        }
    }

    /// <summary>Remet les fiches à l'état de leur version en base, ou les retire si elles n'y
    /// sont pas (jamais enregistrées : créées en mémoire pendant la saisie).</summary>
    private static void Remettre(IEnumerable<object> fiches)
    {
        foreach (object fiche in fiches)
        {
            try
            {
                // Une fiche neuve n'a rien en base à reprendre : elle s'abandonne.
                if (EstNeuve(fiche)) { Abandonner(fiche); continue; }
                object? d = Stockage.Relire(Stockage.Table(fiche), Stockage.Id(fiche));
                if (d != null) Recopier(d, fiche);
                else Retirer(fiche); // elle n'existe pas en base : c'était une création en mémoire
            }
            // Base injoignable : la fiche reste en l'état.
            catch (Exception e) when (e is Npgsql.NpgsqlException or TimeoutException) { }
        }
    }

    /// <summary>Vrai pour une fiche jamais enregistrée (version 0) mais présente en mémoire ; une
    /// facture client neuve, provisoire, en est une.</summary>
    public static bool EstNeuve(object fiche) => fiche switch
    {
        Document d => d.Version == 0 && Documents.Contains(d),
        Tiers t => t.Version == 0 && TousLesTiers.Contains(t),
        Commande c => c.Version == 0 && Commandes.Contains(c),
        Reglement r => r.Version == 0 && Reglements.Contains(r),
        Salarie s => s.Version == 0 && Salaries.Contains(s),
        BulletinSalaire b => b.Version == 0 && Bulletins.Contains(b),
        MouvementBancaire m => m.Version == 0 && Mouvements.Contains(m),
        Categorie c => c.Version == 0 && Categories.Contains(c),
        Chantier c => c.Version == 0 && Chantiers.Contains(c),
        Affaire a => a.Version == 0 && Affaires.Contains(a),
        NoteSuivi n => n.Version == 0 && Notes.Contains(n),
        Responsable r => r.Version == 0 && Responsables.Contains(r),
        OrigineContact o => o.Version == 0 && Origines.Contains(o),
        Scenario s => s.Version == 0 && Scenarios.Contains(s),
        Unite u => u.Version == 0 && Unites.Contains(u),
        CorpsMetier c => c.Version == 0 && CorpsMetiers.Contains(c),
        DemandePrix d => d.Version == 0 && DemandesPrix.Contains(d),
        LigneCompteCourant l => l.Version == 0 && ComptesCourants.Contains(l),
        Impot i => i.Version == 0 && Impots.Contains(i),
        HeuresChantier h => h.Version == 0 && Heures.Contains(h),
        Absence a => a.Version == 0 && Absences.Contains(a),
        Planning p => p.Version == 0 && Plannings.Contains(p),
        PosteBudget p => p.Version == 0 && Budgets.Contains(p),
        _ => false,
    };

    /// <summary>Annonce un changement aux écrans, depuis le fil UI seulement. Avec un délai de
    /// rafale, les signaux reçus pendant la fenêtre ouverte n'en font qu'un, livré à sa fin.</summary>
    public static void Signaler()
    {
        // Calls from other threads are dropped silently, with no delivery and no pending flag.
        if (!Dispatcher.UIThread.CheckAccess()) return;
        // A zero or negative delay turns batching off, and every call notifies at once.
        if (DelaiRafale <= TimeSpan.Zero) { Modifie?.Invoke(); return; }
        var d = rafale;
        // Inside an open window the signal is only remembered. Any number of calls there give one
        // notice at the end.
        if (d != null && d.IsEnabled) { signalEnAttente = true; return; }
        // The first signal of a burst is delivered straight away, and later ones wait for the
        // window to close.
        Modifie?.Invoke();
        d ??= rafale = new DispatcherTimer(DispatcherPriority.Background);
        d.Interval = DelaiRafale;
        // Removing the handler before adding it keeps a single subscription, however many times
        // the timer is started again.
        d.Tick -= FinDeFenetre;
        d.Tick += FinDeFenetre;
        d.Start();
    }

    /// <summary>La durée d'une fenêtre de rafale ; la changer arrête la fenêtre en cours et oublie
    /// le signal en attente.</summary>
    public static TimeSpan DelaiRafale
    {
        get => delaiRafale;
        set
        {
            delaiRafale = value;
            // Stopping here means a window already open is not finished with the old delay.
            rafale?.Stop();
            // A signal still pending is dropped, not delivered.
            signalEnAttente = false;
        }
    }

    private static void FinDeFenetre(object? sender, EventArgs e) => FinDeRafale();

    /// <summary>Ferme la fenêtre de rafale : un signal en attente est livré et en rouvre une.</summary>
    internal static void FinDeRafale()
    {
        // Before the first Signaler there is no timer, so there is nothing to close.
        if (rafale == null) return;
        rafale.Stop();
        if (!signalEnAttente) return;
        signalEnAttente = false;
        Modifie?.Invoke();
        // The window only opens again when a signal was delivered. A quiet window leaves the timer
        // stopped, so the next Signaler notifies at once.
        rafale.Start(); // une nouvelle fenêtre pour les signaux suivants
    }

    #region Accès groupés à la mémoire

    /// <summary>Le tiers d'un id, par un index construit à la première demande ; le premier
    /// l'emporte s'il y en a deux.</summary>
    public static Tiers? Tiers(int id)
    {
        // The index is built on the first lookup and reused afterwards. Changes to TousLesTiers
        // made after that are not reflected here.
        if (tiersParId == null)
        {
            var index = new Dictionary<int, Tiers>();
            // TryAdd keeps the first record for a duplicate id instead of throwing.
            foreach (var t in TousLesTiers) index.TryAdd(t.Id, t);
            tiersParId = index;
        }
        return tiersParId.GetValueOrDefault(id);
    }

    /// <summary>Les fiches tiers de l'autre bout d'une écriture : les fournisseurs pour un achat,
    /// tous les tiers sinon.</summary>
    public static List<Tiers> TiersDuSens(Sens sens) =>
        sens == Sens.Fournisseur ? Fournisseurs() : Contacts();

    /// <summary>Tiers marqués fournisseurs, triés par nom.</summary>
    public static List<Tiers> Fournisseurs() =>
        TousLesTiers.Where(t => t.Fournisseur).OrderBy(t => t.ToString()).ToList();

    /// <summary>Toutes les fiches tiers, triées par nom.</summary>
    public static List<Tiers> Contacts() =>
        TousLesTiers.OrderBy(t => t.ToString()).ToList();

    /// <summary>
    /// A null id returns null without scanning the list. An unknown id also returns null.
    /// </summary>
    public static Affaire? Affaire(int? id) => id != null ? Affaires.FirstOrDefault(a => a.Id == id) : null;

    /// <summary>
    /// Contact persons are searched through every third party's list, and the first match wins.
    /// </summary>
    public static Interlocuteur? Interlocuteur(int? id) => id != null
        ? TousLesTiers.SelectMany(t => t.Interlocuteurs).FirstOrDefault(i => i.Id == id)
        : null;

    public static Document? Document(int id) => Documents.FirstOrDefault(d => d.Id == id);

    public static Salarie? Salarie(int id) => Salaries.FirstOrDefault(s => s.Id == id);
    public static BulletinSalaire? Bulletin(int id) => Bulletins.FirstOrDefault(b => b.Id == id);
    public static Reglement? Reglement(int id) => Reglements.FirstOrDefault(r => r.Id == id);
    public static Commande? Commande(int id) => Commandes.FirstOrDefault(c => c.Id == id);

    /// <summary>Les demandes de prix d'une affaire, récentes d'abord (celle dont la date manque, vers
    /// la fin), l'id départageant deux saisies le même jour.</summary>
    public static List<DemandePrix> DemandesDeLAffaire(int affaireId) => DemandesPrix
        .Where(d => d.AffaireId == affaireId)
        .OrderByDescending(d => d.Date ?? DateTime.MinValue)
        .ThenByDescending(d => d.Id)
        .ToList();

    public static Categorie? Categorie(int? id) => id != null
        ? Categories.FirstOrDefault(c => c.Id == id)
        : null;

    /// <summary>La première catégorie marquée main d'œuvre.</summary>
    public static Categorie? CategorieMainOeuvre => Categories.FirstOrDefault(c => c.MainOeuvre == true);

    public static Chantier? Chantier(int? id) => id != null
        ? Chantiers.FirstOrDefault(c => c.Id == id)
        : null;

    public static HeuresChantier? Heure(int id) => Heures.FirstOrDefault(h => h.Id == id);
    public static Absence? Absence(int id) => Absences.FirstOrDefault(a => a.Id == id);
    public static Planning? Barre(int id) => Plannings.FirstOrDefault(p => p.Id == id);
    public static Responsable? Responsable(int id) => Responsables.FirstOrDefault(r => r.Id == id);
    public static OrigineContact? Origine(int? id) => id != null ? Origines.FirstOrDefault(o => o.Id == id) : null;
    public static Scenario? Scenario(int? id) => id != null ? Scenarios.FirstOrDefault(s => s.Id == id) : null;
    public static Unite? Unite(int? id) => id != null ? Unites.FirstOrDefault(u => u.Id == id) : null;
    public static CorpsMetier? CorpsMetier(int? id) =>
        id != null ? CorpsMetiers.FirstOrDefault(c => c.Id == id) : null;
    #endregion
}
