using System.ComponentModel;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>Base des fiches et grilles : état modifié et commande Enregistrer.</summary>
public abstract partial class ViewModelBase : ObservableObject
{
    /// <summary>Indique que les filtres de l'onglet sont suivis.</summary>
    internal bool FiltresSuivis;

    private bool retourLigne;

    private string? photo;

    /// <summary>La version de l'élément photographié.</summary>
    private int versionPhoto;

    /// <summary>Titre de l'onglet.</summary>
    public abstract string Titre { get; }

    /// <summary>Le document HTML à imprimer (Ctrl+P) pour cet onglet.</summary>
    protected abstract string HtmlImpression();

    /// <summary>La clé partagée de cet onglet ; <c>null</c> par défaut.</summary>
    public virtual string? CleOnglet => null;

    /// <summary>Les colonnes proposées pour le tri ; aucune par défaut.</summary>
    public virtual IEnumerable<string> Filtres => [];

    public virtual string CleFiltres => GetType().Name;

    /// <summary>Appelée quand on retrouve cet onglet ; rien par défaut.</summary>
    public virtual void Reprendre(ViewModelBase? demande)
    {
    }

    /// <summary>L'onglet va fermer : libère ce qu'il a acquis à l'ouverture.</summary>
    public virtual void Ferme()
    {
    }

    /// <summary>L'écran recharge ses données.</summary>
    public virtual void Rafraichir() => OnPropertyChanged(nameof(Titre));

    /// <summary>Libellé de l'entête de la grille, qui peut différer du titre de l'onglet (Titre reste fixe
    /// pour ne pas réordonner les onglets).</summary>
    public virtual string TitreGrille => Titre;

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // TitreGrille defaults to Titre, so a title change also notifies the grid header; an
        // override that does not depend on Titre gets a harmless extra notification.
        if (e.PropertyName == nameof(Titre))
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(TitreGrille)));
    }

    /// <summary>Vrai en connexion normale. Les commandes d'écriture s'y raccordent et restent grisées en
    /// consultation.</summary>
    public static bool PeutEcrire => !Base.LectureSeule;

    /// <summary>Retire le numéro Gestor de l'élément affiché, après confirmation.</summary>
    [RelayCommand]
    private async Task SupprimerNumeroGestor()
    {
        if (!PeutEcrire || Element is not { } element)
            return;
        var numero = element switch
        {
            Document d => d.NumerosGestorTexte,
            BulletinSalaire b => b.NumeroGestor,
            LigneCompteCourant l => l.NumeroGestor,
            Impot p => p.NumeroGestor,
            _ => null,
        };
        if (string.IsNullOrEmpty(numero)
            || !await Fenetres.Confirmer(Langues.F(T.Gestor_SupprimerQuestion, numero), T.Commun_Supprimer))
            return;
        // Removing the number changes the element, so the modified state is recalculated after it.
        NumerosGestor.Retirer(element);
        VerifierModifie();
    }

    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private async Task Enregistrer()
    {
        // With an embedded form, this tab's own element is never saved; only its modified state
        // and display are brought up to date.
        if (FicheIntegree is { } integree)
        {
            // La fiche embarquée s'enregistre par sa propre commande.
            await integree.EnregistrerCommand.ExecuteAsync(null);
            VerifierModifie();
            Rafraichir();
            return;
        }
        // Each step runs only if the previous one succeeded: an incomplete form or a refused final
        // check never reaches Sauver, and the screen is refreshed only after a successful save.
        if (Complete() && await PeutEnregistrer() && Sauver())
            Rafraichir();
    }

    /// <summary>Le ViewModel de la fiche embarquée ; <c>null</c> sur une fiche autonome. Elle parle alors à sa
    /// place : l'état modifié, l'enregistrement, la fermeture.</summary>
    protected virtual ViewModelBase? FicheIntegree => null;

    /// <summary>Vrai sur une fiche qui embarque une autre fiche ; faux par défaut.</summary>
    public virtual bool AvecFicheIntegree => false;

    /// <summary>Le ViewModel de la fiche embarquée, réutilisé d'un retour à l'autre quand il concerne encore le
    /// même élément — ses saisies ne sont pas jetées à chaque changement d'onglet — ou bien neuf.</summary>
    protected static T? Integrer<T>(T? actuelle, object? element, Func<T> creer) where T : ViewModelBase
    {
        // No element means no embedded form, and any previous one is dropped.
        if (element == null)
            return null;
        // The same element keeps the existing embedded view model and its pending input; a
        // different element gets a new one, photographed at once so its modified state starts
        // false.
        if (actuelle?.Element == element)
            return actuelle;
        var integree = creer();
        integree.Photographier();
        return integree;
    }

    /// <summary>Change la sélection d'une grille depuis le code, sans la question de changement de ligne.</summary>
    protected void SansQuestionDeLigne(Action changer)
    {
        // The previous value is kept and restored instead of being reset to false, so nested
        // calls, or a call made during a posted reselection, leave the outer state as it was.
        var avant = retourLigne;
        retourLigne = true;
        try { changer(); } finally { retourLigne = avant; }
    }

    /// <summary>Changement de sélection d'une grille alors que la fiche embarquée
    /// (<see cref="ViewModelBase.FicheIntegree"/>) est modifiée : la sélection d'origine est remise, puis la
    /// question Enregistrer / Abandonner / Annuler est posée ; acceptée, la nouvelle sélection est rétablie.
    /// <c>false</c> : changement refusé pour l'instant.</summary>
    protected bool QuitterFicheIntegree<T>(T? ancienne, T? nouvelle, Action<T?> choisir)
    {
        // retourLigne is set while the code itself moves the selection, which must never raise the
        // question. An unchanged selection or a tab without an embedded form also passes straight
        // through.
        if (retourLigne || FicheIntegree is not { } fiche || Equals(ancienne, nouvelle))
            return true;
        fiche.VerifierModifie();
        if (!fiche.Modifie)
            return true;
        retourLigne = true;
        // The reselection is posted rather than done here: the grid is still applying the new
        // selection, so putting back the old one now would be overwritten. Returning false tells
        // the caller the change is refused for the moment.
        Dispatcher.UIThread.Post(async () =>
        {
            // The old row is put back first, with retourLigne still set so this reselection does
            // not ask again; the flag is cleared even if choisir throws, otherwise every later row
            // change would be let through silently.
            try { choisir(ancienne); } finally { retourLigne = false; }
            if (await fiche.PeutFermer())
            {
                // Waits for one pass at Background priority so the grid finishes settling on the
                // old row before the new one is chosen; choosing straight away can be lost in that
                // settling.
                await Dispatcher.UIThread.InvokeAsync(() => { }, DispatcherPriority.Background);
                choisir(nouvelle);
            }
            // Runs whatever the answer, because saving or discarding in the embedded form changes
            // whether this tab counts as modified.
            VerifierModifie();
        });
        return false;
    }

    /// <summary>Dernier contrôle avant l'enregistrement ; accepté par défaut.</summary>
    protected virtual Task<bool> PeutEnregistrer() => Task.FromResult(true);
    protected virtual void AvantEnregistrement() { }

    protected bool Complete()
    {
        // Runs before the completeness check so a derived class can fill or tidy fields the check
        // looks at.
        AvantEnregistrement();
        if (Suivi is { } element && Donnees.Incomplet(element) is { } erreur)
        {
            Fenetres.Informer(erreur);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Nothing tracked means nothing to write, which counts as success.
    /// </summary>
    protected virtual bool Sauver() => Suivi is not { } element || Donnees.Enregistrer(element);

    /// <summary>Vrai si l'élément suivi (ou celui de la fiche embarquée) fait partie des fiches données.</summary>
    public bool Concerne(IReadOnlyCollection<object> fiches)
    {
        if (FicheIntegree is { } integree)
            return integree.Concerne(fiches);
        return Suivi is { } element && fiches.Contains(element);
    }

    /// <summary>L'élément que l'état modifié et l'enregistrement concernent — par défaut
    /// <see cref="Element"/>.</summary>
    protected virtual object? Suivi => Element;

    /// <summary>Vrai quand la fiche diffère de son état photographié, est neuve, ou porte d'autres
    /// modifications (<see cref="AutresModifications"/>).</summary>
    [ObservableProperty]
    public partial bool Modifie { get; set; }

    /// <summary>
    /// PdfModifiables depends on Modifie, so it must be notified whenever Modifie changes.
    /// </summary>
    partial void OnModifieChanged(bool value)
        => OnPropertyChanged(nameof(PdfModifiables));

    /// <summary>Vrai quand la fiche n'est pas modifiée et que l'écriture est permise.</summary>
    public bool PdfModifiables => !Modifie && PeutEcrire;

    private static string? Serialiser(object? o)
        => o == null ? null : System.Text.Json.JsonSerializer.Serialize(o, o.GetType());

    /// <summary>État enregistré : vient de s'afficher, ou d'être enregistré.</summary>
    public void Photographier()
    {
        // The embedded form is photographed first so both snapshots describe the same moment.
        FicheIntegree?.Photographier();
        // The snapshot is the JSON of the tracked element using its runtime type, so properties of
        // derived types are compared as well; a null element gives a null snapshot.
        photo = Serialiser(Suivi);
        versionPhoto = Suivi is { } element ? Stockage.Version(element) : 0;
        Modifie = false;
    }

    /// <summary>L'élément a été relu ou enregistré : les champs propres de la fiche (et de sa fiche embarquée)
    /// relisent ses valeurs.</summary>
    public void Relire()
    {
        FicheIntegree?.Relire();
        OnPropertyChanged(string.Empty);
    }

    /// <summary>Photographie la fiche si elle ne l'a pas encore été.</summary>
    public void PhotographierSiBesoin()
    {
        if (photo is not null)
            return;
        Photographier();
    }

    /// <summary>Refus avant une action qui demande une fiche enregistrée : le message s'affiche, et si
    /// l'enregistrement est possible, on propose d'enregistrer d'abord.</summary>
    protected async Task<bool> EnregistreeAvantAction(Func<string?> refus)
    {
        if (refus() is not { } message)
            return true;
        // When saving is not allowed, for example in read-only mode, the message is only shown and
        // nothing is offered.
        if (!EnregistrerCommand.CanExecute(null))
        {
            await Fenetres.Informer(message);
            return false;
        }
        if (!await Fenetres.Confirmer(message, T.Commun_Enregistrer))
            return false;
        await EnregistrerCommand.ExecuteAsync(null);
        // The refusal is checked again after saving, because saving may fail or be refused and
        // leave the form still modified.
        return refus() is null;
    }

    internal string? RefusPdfFiche()
    {
        // Recomputed first so a change that was not yet detected still blocks the PDF.
        VerifierModifie();
        return Modifie ? T.Doc_EnregistrezAvantPdf : null;
    }

    /// <summary>Recalcule l'état modifié à la demande.</summary>
    public void VerifierModifie()
    {
        if (FicheIntegree is { } integree)
        {
            integree.VerifierModifie();
            Modifie = integree.Modifie;
            return;
        }
        // Enregistré depuis la photo (dans un autre onglet, que celui-ci, caché, n'a pas entendu) : la
        // photo reprend l'état enregistré.
        if (photo != null && Suivi is { } suivi && Stockage.Version(suivi) != versionPhoto)
            Photographier();
        // A form never photographed is never reported as modified, whatever its content. Otherwise
        // the serialized element is compared to the snapshot, and a new unsaved element always
        // counts as modified even when it matches it.
        Modifie = photo != null && (Serialiser(Suivi) != photo
            || Suivi is { } element && Donnees.EstNeuve(element) || AutresModifications);
    }

    /// <summary>Les modifications que l'élément sérialisé ne montre pas ; aucune par défaut.</summary>
    protected virtual bool AutresModifications => false;

    /// <summary>Abandonne ce que la fiche tient en dehors de l'élément.</summary>
    protected virtual void AbandonnerAutres()
    {
    }

    /// <summary>Recopie l'état photographié dans l'élément — les contrôles de saisie s'y lient, l'écran suit.</summary>
    internal void Restaurer()
    {
        if (Suivi is not { } element || photo is null)
            return;
        // Deserializes the snapshot into a fresh object and copies it onto the existing instance
        // rather than replacing it, because the input controls stay bound to that instance.
        Services.Donnees.Recopier(System.Text.Json.JsonSerializer.Deserialize(photo, element.GetType())!, element);
        Modifie = false;
        Services.Donnees.Signaler();
    }

    /// <summary>Vrai si l'onglet peut fermer : une fiche modifiée demande Enregistrer / Abandonner / Annuler.</summary>
    public virtual async Task<bool> PeutFermer()
    {
        if (FicheIntegree is { } integree)
        {
            var peut = await integree.PeutFermer();
            VerifierModifie();
            return peut;
        }
        VerifierModifie();
        if (!Modifie)
            return true;
        // Demander gives null for Cancel, true for Save and false for Discard; Cancel keeps the
        // tab open and Save closes only if saving succeeds.
        var reponse = await Fenetres.Demander(Langues.F(T.VM_Modifiee, Titre), T.Commun_Enregistrer, T.Commun_Abandonner);
        if (reponse is null)
            return false;
        if (reponse == true)
            return await EnregistrerSansQuestion();
        AbandonnerModifications();
        return true;
    }

    /// <summary>Enregistre sans reposer la question.</summary>
     internal async Task<bool> EnregistrerSansQuestion()
    {
         if (FicheIntegree is { } integree)
        {
            var ok = await integree.EnregistrerSansQuestion();
            VerifierModifie();
            return ok;
        }
        return Complete() && await PeutEnregistrer() && Sauver();
    }

    internal void AbandonnerModifications()
    {
        if (FicheIntegree is { } integree)
        {
            integree.AbandonnerModifications();
            VerifierModifie();
            return;
        }
        AbandonnerAutres();
        // Une fiche jamais sauvegardée n'a rien à restaurer : elle est abandonnée.
        if (Element is { } neuve && Donnees.EstNeuve(neuve))
        {
            Donnees.Abandonner(neuve);
            return;
        }
        Restaurer();
    }

    // Navigation précédent / suivant (Alt+←/→) parmi les fiches voisines.

    /// <summary>Les fiches voisines, dans l'ordre des grilles.</summary>
    public IReadOnlyList<object>? Voisins { get; set; }
    /// <summary>Ce qu'on a le droit de retenir dans la liste quand on navigue.</summary>
    public Func<object, bool>? FiltreVoisins { get; set; }
    /// <summary>Le critère propre à l'onglet ; aucun par défaut.</summary>
    public virtual Func<object, bool>? Portee => null;

    /// <summary>Retient les éléments du tiers donné, ou ceux qui n'ont pas de tiers.</summary>
    protected static Func<object, bool> DuTiers(int id)
        => o => Fenetres.TiersDe(o) is not { } t || t == id;

    /// <summary>Une note de suivi ou un document concernent l'affaire qu'ils nomment.</summary>
    protected static Func<object, bool> DeLAffaire(int id)
        => o => o switch
        {
            NoteSuivi n => n.AffaireId == id,
            DemandePrix p => p.AffaireId == id,
            Document d => d.AffaireId is not { } a || a == id,
            _ => true,
        };

    /// <summary>Retient les éléments du salarié donné, ou ceux qui n'ont pas de salarié.</summary>
    protected static Func<object, bool> DuSalarie(int id)
        => o => Fenetres.SalarieDe(o) is not { } s || s == id;

    /// <summary>
    /// -1 when there are no neighbours or the element is not among them, which disables navigation.
    /// Element! is passed as is; IndexOf on a null item gives -1 unless the list holds a null.
    /// </summary>
    private int Rang => Voisins == null
        ? -1
        : Voisins.ToList().IndexOf(Element!);

    public bool Navigable => Voisins is { Count: > 1 } && Rang >= 0;
    public bool APrecedent => Rang > 0;
    public bool ASuivant => Rang >= 0 && Rang < Voisins!.Count - 1;
    public string Position => Navigable ? $"{Rang + 1} / {Voisins!.Count}" : "";

    [RelayCommand]
    private Task Precedent() => AllerA(Rang - 1);

    [RelayCommand]
    private Task Suivant() => AllerA(Rang + 1);

    /// <summary>Remplace cet onglet par le voisin de rang donné, après la question de
    /// <see cref="PeutFermer"/> — sans elle, la navigation jetterait une fiche modifiée.</summary>
    private async Task AllerA(int rang)
    {
        // Out-of-range indices are ignored, so pressing Previous on the first item does nothing.
        // The question comes before the replacement so a modified form is not thrown away.
        if (Voisins is null || rang < 0 || rang >= Voisins.Count || !await PeutFermer())
            return;
        Fenetres.Remplacer(this, Voisins[rang]);
    }

    /// <summary>La suivante d'élément dans liste (par pas), ou liste[0] si l'élément n'y est pas.</summary>
    protected static object? Voisine(System.Collections.IList liste, object? actuelle, int pas)
    {
        if (liste.Count == 0)
            return actuelle;
        var rang = actuelle is null ? -1 : liste.IndexOf(actuelle);
        // The step is clamped, so with three items and pas = 1 from the last one, the last item is
        // returned again.
        return rang >= 0 ? liste[Math.Clamp(rang + pas, 0, liste.Count - 1)] : liste[0];
    }

    protected static bool APrecedente(System.Collections.IList liste, object? actuelle)
        => actuelle is not null && liste.IndexOf(actuelle) > 0;
    protected static bool ASuivante(System.Collections.IList liste, object? actuelle)
        => liste.Count > 0 && (actuelle is null ? -1 : liste.IndexOf(actuelle)) < liste.Count - 1;

    /// <summary>Une fiche neuve pour l'onglet, ou <c>null</c> s'il n'en propose pas.</summary>
    protected virtual object? NouvelleFiche() => null;

    /// <summary>Ouvre une fiche neuve (Ctrl+N) avec la portée de cet onglet.</summary>
    public void OuvrirNouvelleFiche()
    {
         if (NouvelleFiche() is { } fiche)
            Fenetres.Ouvrir(fiche, Portee);
    }

    /// <summary>Imprime la vue de la sélection de l'onglet, ou l'onglet lui-même. Rafraichir avant : le document
    /// reprend ce qu'il montre.</summary>
    [RelayCommand]
    private void Imprimer()
    {
        var vue = Fenetres.VueModele(SelectionOnglet) ?? this;
        vue.Rafraichir();
        Impression.Imprimer(vue.Titre, vue.HtmlImpression());
    }

    /// <summary>Element de la vue affichée : fiche ou grille d'un seul élément — null pour les autres listes.</summary>
    public virtual object? Element => null;

    /// <summary>Ligne choisie dans l'écran affiché.</summary>
    public object? SelectionOnglet { get; set; }
    /// <summary>Vrai pour les éléments que le bouton Supprimer peut retirer.</summary>
    public static bool Supprimable(object? o) => o is Tiers or Document or Reglement or Commande or Salarie
        or BulletinSalaire or Affaire or NoteSuivi or HeuresChantier or LigneCompteCourant or Impot;

    /// <summary>Ce que le bouton Supprimer vise : la sélection de l'onglet d'abord, sinon l'élément.</summary>
    protected virtual object? ASupprimer => SelectionOnglet ?? Element;

    /// <summary>Vrai si la ligne donnée est ce que le bouton Supprimer vise : elle-même, son modèle, ou une
    /// sélection multiple qui la contient avec la cible.</summary>
    public bool SupprimerVise(object? ligne) => ligne is not null
        && (ASupprimer == ligne || ASupprimer is { } cible && cible == Fenetres.Modele(ligne)
            || (Selections.Count > 1 && Selections.Contains(ligne) && ASupprimer is { } a && Selections.Contains(a)));

    [RelayCommand(CanExecute = nameof(PeutEcrire))]
    private async Task Supprimer()
    {
        if (ASupprimer is not { } element)
            return;
        // Several items are deleted only when the target belongs to the multiple selection;
        // otherwise just the target is deleted.
        if (Selections.Count > 1 && Selections.Contains(element))
        {
            await SupprimerPlusieurs(Selections.ToList());
            return;
        }
        await SupprimerElement(element);
    }

    /// <summary>Supprime un élément après confirmation ; pour une note de suivi, l'envoi du rendez-vous est
    /// préparé avant la suppression et transmis après.</summary>
    public async Task SupprimerElement(object element)
    {
        if (Donnees.Blocage(element) is { } raison)
        {
            await Fenetres.Informer(raison);
            return;
        }
        if (!await Fenetres.Confirmer(Donnees.MessageSuppression(element), null))
            return;
        EnvoiRdv? depart = null;
        PhotoRdv? photoDepart = null;
        // The appointment withdrawal is prepared while the note still exists, because the note is
        // needed to build it, and it is sent only once the deletion has succeeded.
        if (element is NoteSuivi note)
        {
            depart = await RendezVousEnvoi.PreparerSuppression(note);
            photoDepart = RendezVousEnvoi.Photo(note);
        }
        // A refused deletion stops here, so no appointment withdrawal is sent for a note that
        // still exists.
        if (!Donnees.Supprimer(element))
            return;
        if (element is NoteSuivi n && await RendezVousEnvoi.Envoyer(n, depart, photoDepart) is { } echec)
            await Fenetres.Informer(echec);
        if (element == SelectionOnglet)
            SelectionOnglet = null;
        Fenetres.FermerFiches(element);
        Rafraichir();
    }

    /// <summary>Suppression multiple : d'abord le bilan — ceux qu'on ne peut pas supprimer — puis une seule
    /// confirmation pour ceux qui le peuvent.</summary>
    private async Task SupprimerPlusieurs(List<object> elements)
    {
        // Blocage is called again for each item on the next line; both lists rely on it giving the
        // same answer both times.
        var bloques = elements.Select(e => Donnees.Blocage(e)).OfType<string>().ToList();
        var possibles = elements.Where(e => Donnees.Blocage(e) is null).ToList();
        // The blocked-items summary goes both into the "none deletable" message and at the end of
        // the confirmation.
        var bilan = bloques.Count == 0 ? "" : Langues.F(T.VM_NePeuventPas, bloques.Count) + LignesSuppression(bloques, bloques.Count);
        if (possibles.Count == 0)
        {
            await Fenetres.Informer(T.VM_AucuneSupprimable + bilan);
            return;
        }
        // Première ligne de chaque message de suppression, sans le préfixe ni la question.
        var libelles = possibles.Select(e => Donnees.MessageSuppression(e).Split('\n')[0]
            .Replace(T.Sup_Prefixe, "").TrimEnd(' ', '?'));
        // Adds a warning to the confirmation as soon as one customer invoice is among the items to
        // delete.
        var facture = possibles.Any(e => e is Document d && d.Type == TypeDocument.Facture && d.Sens == Sens.Client)
            ? T.VM_FactureClientAttention : "";
        if (!await Fenetres.Confirmer(Langues.F(T.VM_SupprimerPlusieurs, possibles.Count, LignesSuppression(libelles, possibles.Count), facture, bilan) + T.Sup_Definitive))
            return;
        var supprimes = new List<object>();
        foreach (var element in possibles)
        {
            EnvoiRdv? depart = null;
            PhotoRdv? photoDepart = null;
            if (element is NoteSuivi note)
            {
                depart = await RendezVousEnvoi.PreparerSuppression(note);
                photoDepart = RendezVousEnvoi.Photo(note);
            }
            // The first failure stops the loop. Items already deleted stay deleted, and the
            // selection is still cleared and the screen refreshed below.
            if (!Donnees.Supprimer(element))
                break;
            if (element is NoteSuivi n && await RendezVousEnvoi.Envoyer(n, depart, photoDepart) is { } echec)
                await Fenetres.Informer(echec);
            supprimes.Add(element);
        }
        Selections = [];
        SelectionOnglet = null;
        Rafraichir();
        // Après la relecture, qui retire la fiche supprimée du volet : l'écran lui-même n'est plus concerné.
        foreach (var element in supprimes)
            Fenetres.FermerFiches(element);
    }

    /// <summary>Les lignes d'une grille sélectionnées ensemble, dans l'ordre de l'affichage ; vide par défaut.</summary>
    public IReadOnlyList<object> Selections { get; set; } = [];

    /// <summary>Dix lignes au plus dans la question de suppression en série, le reste résumé.</summary>
    internal static string LignesSuppression(IEnumerable<string> lignes, int nombre)
        => string.Concat(lignes.Take(10).Select(l => "\n• " + l))
        + (nombre > 10 ? Langues.F(T.Fen_RattachementAutres, nombre - 10) : "");
}
