using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.ViewModels;

/// <summary>Le shell applicatif : onglets ouverts, historique de navigation et boîtes de dialogue.</summary>
public partial class ShellViewModel : ObservableObject
{
    /// <summary>Déclenché quand le ViewModel d'un onglet vient d'être fermé.</summary>
    public event Action<ViewModelBase>? OngletFerme;
    /// <summary>Onglets ouverts : chacun porte son ViewModel.</summary>
    public ObservableCollection<OngletShell> Onglets { get; } = new();

    /// <summary>Historique de navigation du shell : les onglets devenus actifs, dans l'ordre de consultation.</summary>
    private readonly List<OngletShell> historique = new();
    /// <summary>
    /// -1 means the history is empty; otherwise it indexes the entry matching the active tab.
    /// </summary>
    private int position = -1;
    /// <summary>
    /// Set while Back/Forward assigns Actif, so OnActifChanged does not record that move as a new
    /// visit.
    /// </summary>
    private bool enNavigation;

    /// <summary>Bouton Précédent : l'onglet vu juste avant le courant.</summary>
    public bool PeutReculer => position > 0;

    /// <summary>Bouton Suivant : l'onglet vu juste après si le Précédent l'a remonté.</summary>
    public bool PeutAvancer => position >= 0 && position < historique.Count - 1;

    /// <summary>Mémorise l'onglet devenu actif ; Reculer/Avancer n'effacent pas le futur.</summary>
    private void Noter(OngletShell onglet)
    {
        // Returns on null too, since OnActifChanged passes null when the last tab closes or
        // everything closes.
        if (onglet is null || enNavigation) return;
        // Re-activating the tab already at the cursor adds no entry, so Back never lands on the
        // same tab twice in a row.
        if (position >= 0 && ReferenceEquals(historique[position], onglet)) return;
        // A fresh visit after going Back drops the forward branch, as in a browser.
        if (position < historique.Count - 1)
            historique.RemoveRange(position + 1, historique.Count - position - 1);
        historique.Add(onglet);
        // Caps history at 50 entries; dropping the oldest shifts every index down, and position is
        // then reset to the end.
        if (historique.Count > 50) historique.RemoveAt(0);
        position = historique.Count - 1;
        NotifierHistorique();
    }

    /// <summary>Prévient le ViewModel de sa fermeture, puis les abonnés.</summary>
    private void Fermee(ViewModelBase vm)
    {
        vm.Ferme();
        OngletFerme?.Invoke(vm);
    }

    /// <summary>Retire l'onglet de l'historique (il peut ne pas y figurer) et resserre la position sur l'onglet courant.</summary>
    private void Oublier(OngletShell onglet)
    {
        // Walks backwards so RemoveAt does not skip entries; each removal at or before the cursor
        // moves it back one.
        for (var i = historique.Count - 1; i >= 0; i--)
            if (ReferenceEquals(historique[i], onglet))
            {
                historique.RemoveAt(i);
                if (i <= position) position--;
            }
        // le retrait peut rendre voisines deux entrées identiques : le doublon est effacé
        for (var i = historique.Count - 1; i > 0; i--)
            if (ReferenceEquals(historique[i], historique[i - 1]))
            {
                historique.RemoveAt(i);
                if (i <= position) position--;
            }
        // Example: history [A,B], position 0, A removed leaves [B] with position -1; the clamp
        // brings it back to 0.
        position = Math.Clamp(position, historique.Count == 0 ? -1 : 0, historique.Count - 1);
        NotifierHistorique();
    }

    private void NotifierHistorique()
    {
        OnPropertyChanged(nameof(PeutReculer));
        OnPropertyChanged(nameof(PeutAvancer));
    }

    public void Reculer() => Aller(position - 1);
    public void Avancer() => Aller(position + 1);

    private void Aller(int rang)
    {
        // Out-of-range targets are ignored, so Reculer at the start and Avancer at the end do
        // nothing.
        if (rang < 0 || rang >= historique.Count) return;
        position = rang;
        enNavigation = true;
        // The finally clears the flag even if a change handler throws; otherwise every later visit
        // would go unrecorded.
        try { Actif = historique[rang]; }
        finally { enNavigation = false; }
        NotifierHistorique();
    }

    /// <summary>Onglet affiché : les autres lui cèdent la place sans être fermés.</summary>
    [ObservableProperty]
    public partial OngletShell? Actif { get; set; }

    /// <summary>Opération groupée en cours (null quand il n'y en a pas).</summary>
    [ObservableProperty]
    public partial object? Progression { get; set; }

    /// <summary>Boîte de dialogue des modifications non enregistrées, tant qu'elle est ouverte.</summary>
    [ObservableProperty]
    public partial BoiteModifications? Boite { get; set; }

    /// <summary>Entrée à donner aux onglets ouverts ou ramenés devant, quand elle est posée.</summary>
    public string? EntreeEnCours { get; set; }

    /// <summary>Entrée de l'onglet actif.</summary>
    public string? EntreeActive => Actif?.Entree;

    /// <summary>Ouvre un onglet pour le ViewModel donné, ou le ramène devant s'il existe déjà.</summary>
    public OngletShell Ouvrir(ViewModelBase vm)
    {
        var precedent = Actif;
        // A tab matches by the same instance, the same Element, or an equal CleOnglet, in that
        // order of preference.
        var onglet = Onglets.FirstOrDefault(o => ReferenceEquals(o.Vm, vm)
            || vm.Element is { } element && ReferenceEquals(o.Vm.Element, element)
            || vm.CleOnglet is { } cle && o.Vm.CleOnglet == cle);
        // Même titre, mais ViewModel distinct : c'est le même écran recréé, à remplacer sans doublon.
        if (onglet is null)
        {
            var egal = Onglets.FirstOrDefault(o => o.Titre == vm.Titre);
            if (egal is not null)
            {
                // Refreshes the modified flag before choosing between a silent swap and asking the
                // user.
                egal.Vm.VerifierModifie();
                if (!egal.Modifie) return Remplacer(egal, vm);
                // Not awaited: the user's answer arrives later, and meanwhile the existing tab is
                // brought to the front.
                Actif = egal;
                RemplacerApresControle(egal, vm);
                return Actif!;
            }
        }
        if (onglet is null)
        {
            // A new tab takes the pending entry, or else the entry of the tab that was active
            // before.
            onglet = new OngletShell(vm) { Entree = EntreeEnCours ?? precedent?.Entree };
            // New tabs go in first position.
            Onglets.Insert(0, onglet);
        }
        else
        {
            if (!ReferenceEquals(onglet.Vm, vm)) onglet.Vm.Reprendre(vm);
            if (EntreeEnCours is not null) onglet.Entree = EntreeEnCours;
        }
        return Actif = onglet;
    }

    /// <summary>Remplace un onglet par un nouvel onglet portant le ViewModel donné.</summary>
    private OngletShell Remplacer(OngletShell ancien, ViewModelBase vm)
    {
        var rang = Onglets.IndexOf(ancien);
        var nouveau = new OngletShell(vm) { Entree = EntreeEnCours ?? ancien.Entree };
        // As in Retirer, a sheet still open on the old tab is given back to its caller.
        ancien.Feuille?.Fin.TrySetResult(null);
        // Forgotten before the list changes and before Actif moves, so history never points at the
        // removed tab.
        Oublier(ancien);
        // Assigned in place so the new tab keeps the old tab's position in the bar.
        Onglets[rang] = nouveau;
        Fermee(ancien.Vm);
        return Actif = nouveau;
    }

    private async Task RemplacerApresControle(OngletShell ancien, ViewModelBase vm)
    {
        // Captured before the wait, because EntreeEnCours may have been changed by the time the
        // user answers.
        var entree = EntreeEnCours;
        // A tab with an open sheet is replaced without asking.
        if (ancien.Feuille is null && !await ControlerModifications([ancien])) return;
        // Le contrôle attend l'utilisateur : l'onglet peut avoir été fermé entre-temps.
        if (!Onglets.Contains(ancien)) return;
        var courante = EntreeEnCours;
        // Restores the captured entry only for the duration of Remplacer, then puts back the
        // current one.
        EntreeEnCours = entree;
        try { Remplacer(ancien, vm); }
        finally { EntreeEnCours = courante; }
    }

    /// <summary>Vrai quand une opération groupée, la boîte de modifications ou une feuille d'onglet est ouverte.</summary>
    public bool FeuilleOuverte => Progression is not null || Boite is not null || Onglets.Any(o => o.Feuille is not null);

    /// <summary>Ferme un onglet après contrôle de ses modifications.</summary>
    public async Task<bool> Fermer(OngletShell onglet)
    {
        // A tab with an open sheet closes without the save check.
        if (onglet.Feuille is null && !await ControlerModifications([onglet])) return false;
        Retirer(onglet);
        Fermee(onglet.Vm);
        return true;
    }

    /// <summary>Sépare un onglet de la barre : le shell l'oublie et l'appelant l'ouvre dans sa propre fenêtre.</summary>
    public async Task<bool> Detacher(OngletShell onglet, Action<ViewModelBase> ouvrirEnFenetre)
    {
        if (onglet.Feuille is null && !await ControlerModifications([onglet])) return false;
        Retirer(onglet);
        ouvrirEnFenetre(onglet.Vm);
        return true;
    }

    /// <summary>
    /// Remplace, dans son onglet, un ViewModel par un autre ; renvoie false si aucun onglet ne le porte.
    /// </summary>
    public bool Remplacer(ViewModelBase actuel, ViewModelBase voisin)
    {
        var onglet = Onglets.FirstOrDefault(o => ReferenceEquals(o.Vm, actuel));
        if (onglet is null) return false;
        onglet.Remplacer(voisin);
        return true;
    }

    /// <summary>
    /// Ferme les onglets dont le ViewModel répond au critère donné ; ils se retirent du shell sans question.
    /// </summary>
    public void FermerLesFiches(Func<ViewModelBase, bool> concerne)
    {
        foreach (var onglet in Onglets.Where(o => concerne(o.Vm)).ToList())
        {
            Retirer(onglet);
            Fermee(onglet.Vm);
        }
    }

    /// <summary>Ferme les autres onglets après contrôle de leurs modifications ; une feuille ouverte sur l'un d'eux l'empêche.</summary>
    public async Task<bool> FermerAutres(OngletShell garde)
    {
        var autres = Onglets.Where(o => !ReferenceEquals(o, garde)).ToArray();
        if (autres.Any(o => o.Feuille is not null) || !await ControlerModifications(autres)) return false;
        foreach (var onglet in autres)
        {
            Retirer(onglet);
            Fermee(onglet.Vm);
        }
        Actif = garde;
        return true;
    }

    /// <summary>Vrai pendant que tous les onglets du shell se ferment ensemble.</summary>
    public bool FermetureGenerale { get; private set; }

    /// <summary>
    /// Ferme tous les onglets après contrôle de leurs modifications ; refuse tant qu'une feuille est ouverte.
    /// </summary>
    public async Task<bool> FermerTout()
    {
        // Refuses while any sheet is open, before asking anything about unsaved changes.
        if (Onglets.Any(o => o.Feuille is not null) || !await ControlerModifications(Onglets.ToArray())) return false;
        var vms = Onglets.Select(o => o.Vm).ToList();
        // Raised only while the collection and Actif are cleared, so handlers reacting to those
        // changes can tell a full close apart.
        FermetureGenerale = true;
        Onglets.Clear();
        Actif = null;
        FermetureGenerale = false;
        // Cleared after Actif becomes null; the null is never recorded, so nothing else refers to
        // closed tabs.
        historique.Clear();
        position = -1;
        NotifierHistorique();
        // ViewModels are told only after the shell has fully emptied.
        foreach (var vm in vms) Fermee(vm);
        return true;
    }

    /// <summary>
    /// Vrai quand le shell peut se fermer : rien n'est ouvert par-dessus et les modifications sont traitées.
    /// </summary>
    public async Task<bool> PeutFermerShell()
        => !FeuilleOuverte && await ControlerModifications(Onglets.ToArray());

    private void Retirer(OngletShell onglet)
    {
        // une feuille encore ouverte sur la fiche ne survivrait pas à sa source : son appelant en attend la fin
        onglet.Feuille?.Fin.TrySetResult(null);
        Oublier(onglet);
        // The index is read before removal so the next tab to the right, or the last one, becomes
        // active.
        var rang = Onglets.IndexOf(onglet);
        Onglets.Remove(onglet);
        if (ReferenceEquals(Actif, onglet))
            Actif = Onglets.Count == 0 ? null : Onglets[Math.Min(rang, Onglets.Count - 1)];
    }

    /// <summary>
    /// Propose d'enregistrer ou d'abandonner les modifications des onglets donnés ; renvoie false si l'utilisateur annule
    /// ou si un enregistrement échoue.
    /// </summary>
    public async Task<bool> ControlerModifications(IReadOnlyList<OngletShell> onglets)
    {
        foreach (var onglet in onglets)
            onglet.Vm.VerifierModifie();
        var modifies = onglets.Where(o => o.Modifie).ToList();
        // No modified tab means no dialog and an immediate yes.
        if (modifies.Count == 0) return true;
        var options = new List<string>();
        options.AddRange(modifies.Select(o => o.Titre));
        var boite = Boite = new BoiteModifications(options);
        ChoixModifications choix;
        try { choix = await boite.Fin.Task ?? ChoixModifications.Annuler; }
        finally { Boite = null; }
        if (choix == ChoixModifications.EnregistrerTout)
        {
            foreach (var onglet in modifies)
                if (!await onglet.Vm.EnregistrerSansQuestion())
                {
                    // Stops at the first failed save and shows that tab; tabs after it are not
                    // saved.
                    Actif = onglet;
                    return false;
                }
            return true;
        }
        if (choix == ChoixModifications.Abandonner)
        {
            foreach (var onglet in modifies)
                onglet.Vm.AbandonnerModifications();
            return true;
        }
        // Any other choice counts as cancel.
        return false;
    }

    /// <summary>Réponse à la boîte de modifications non enregistrées.</summary>
    public void Repondre(ChoixModifications choix) => Boite?.Fin.TrySetResult(choix);

    /// <summary>
    /// Ouvre une feuille par-dessus le contenu de l'onglet et attend sa réponse.
    /// </summary>
    public async Task<object?> MontrerFeuille(OngletShell onglet, object contenu)
    {
        // Opening a second sheet on the same tab replaces the reference to the first one.
        var feuille = onglet.Feuille = new FeuilleShell(contenu);
        OnPropertyChanged(nameof(FeuilleOuverte));
        try
        {
            return await feuille.Fin.Task;
        }
        finally
        {
            onglet.Feuille = null;
            OnPropertyChanged(nameof(FeuilleOuverte));
        }
    }

    /// <summary>Termine la feuille de l'onglet avec la réponse donnée.</summary>
    public void FermerFeuille(OngletShell onglet, object? reponse){
        onglet.Feuille?.Fin.TrySetResult(reponse);
    }

    partial void OnActifChanged(OngletShell? oldValue, OngletShell? newValue)
    {
        if (oldValue is not null)
        {
            oldValue.EstActif = false;
            oldValue.PropertyChanged -= SurEntreeChangee;
        }
        if (newValue is not null)
        {
            newValue.EstActif = true;
            newValue.PropertyChanged += SurEntreeChangee;
        }
        OnPropertyChanged(nameof(EntreeActive));
        // Recorded last, after the active flags and subscription are updated.
        Noter(newValue!);
    }

    private void SurEntreeChangee(object? onglet, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(OngletShell.Entree)) OnPropertyChanged(nameof(EntreeActive));
    }
}
