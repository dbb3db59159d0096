using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>Édition des hypothèses d'un calcul de simulation de trésorerie.</summary>
/// <remarks>
/// Les champs visibles et leurs libellés dépendent du type de l'hypothèse choisie dans la liste.
/// </remarks>
public partial class HypotheseEdition : ObservableObject
{
    public static IReadOnlyList<int> Frequences { get; } = [1, 3, 6, 12];

    public ObservableCollection<Hypothese> Hypotheses { get; }

    public HypotheseEdition(ObservableCollection<Hypothese> hypotheses) => Hypotheses = hypotheses;

    /// <summary>L'hypothèse sélectionnée dans la liste, ou <c>null</c>.</summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(RetirerCommand))]
    private Hypothese? _choisie;

    /// <summary>Les types d'hypothèse, avec leur libellé traduit.</summary>
    public static IReadOnlyList<ChoixType> Types =>
    [
        .. Enum.GetValues<TypeHypothese>()
               .Select(t => new ChoixType(t, Simulation.NomType(t))),
    ];

    /// <summary>Un type de saisie, associé à son libellé.</summary>
    /// <remarks>
    /// Les libellés sont recalculés à chaque lecture de <see cref="Types"/>.
    /// </remarks>
    public record ChoixType(TypeHypothese Valeur, string Nom);

    // Quand l'hypothèse passe en embauche, les taux manquants sont pré-renseignés aux taux de
    // droit commun.
    private void TypeChange(object? sender, PropertyChangedEventArgs e)
    {
        // Changes to any other property are ignored here, so only a type change refreshes the
        // visible fields and labels.
        if (e.PropertyName != nameof(Hypothese.Type) || sender is not Hypothese h) return;
        if (h.Type == TypeHypothese.Embauche)
        {
            // The ?? operators fill only null rates, so rates the user already entered are kept.
            // Switching away from hire leaves the rates set.
            h.TauxPatronal = h.TauxPatronal ?? Simulation.TauxPatronalDefaut;
            h.TauxSalarial = h.TauxSalarial ?? Simulation.TauxSalarialDefaut;
            h.TauxIrpf = h.TauxIrpf ?? Simulation.TauxIrpfDefaut;
        }
        Revoir();
    }

    /// <summary>Type de l'hypothèse sélectionnée, ou <c>null</c> sans sélection.</summary>
    private TypeHypothese? Type => Choisie?.Type;

    /// <summary>Vrai quand une hypothèse est sélectionnée.</summary>
    public bool AChoisie => Choisie is not null;

    public bool VoitMontant => Type is TypeHypothese.Ponctuelle or TypeHypothese.Recurrente or TypeHypothese.Embauche;
    public bool VoitDate => Type is TypeHypothese.Ponctuelle or TypeHypothese.Recurrente or TypeHypothese.Embauche or TypeHypothese.AutreDebut;
    public bool VoitDateFin => Type is TypeHypothese.Recurrente or TypeHypothese.Embauche;
    public bool VoitFrequence => Type is TypeHypothese.Recurrente;
    public bool VoitJours => Type is TypeHypothese.Recurrente or TypeHypothese.Decaler;
    public bool VoitTaux => Type is TypeHypothese.Embauche;
    public bool VoitPiece => Type is TypeHypothese.DevisGagne or TypeHypothese.AutreDebut or TypeHypothese.Decaler or TypeHypothese.DevisPerdu;

    /// <summary>Libellés des champs, qui varient avec le type.</summary>
    public string LibelleMontant => Type is TypeHypothese.Embauche ? T.Sim_Brut : T.Sim_Montant;
    /// <summary>
    /// The default arm also covers a null type, when nothing is selected.
    /// </summary>
    public string LibelleDate => Type switch
    {
        TypeHypothese.Embauche => T.Sim_Arrivee,
        TypeHypothese.Recurrente => T.Sim_Du,
        TypeHypothese.AutreDebut => T.Sim_NouveauDebut,
        _ => T.Commun_Date,
    };
    public string LibelleDateFin => Type is TypeHypothese.Embauche ? T.Sim_Depart : T.Sim_Au;
    public string LibelleJours => Type is TypeHypothese.Recurrente ? T.Sim_JourDuMois : T.Sim_JoursDecalage;

    /// <summary>Résumé de la pièce de l'hypothèse sélectionnée, en lecture seule.</summary>
    public string Piece
    {
        get
        {
            // The affair takes priority over the document, and the document over the order. An id
            // whose record is not found gives Sim_SansEffet rather than falling through to the
            // next id.
            if (Choisie is { } h)
            {
                if (h.AffaireId is { } aid)
                    return Donnees.Affaire(aid)?.Libelle ?? T.Sim_SansEffet;
                if (h.DocumentId is { } did)
                    return Donnees.Document(did) is { } d ? $"{d.Numero} — {d.NomTiers}" : T.Sim_SansEffet;
                if (h.CommandeId is { } cid)
                    return Donnees.Commandes.FirstOrDefault(c => c.Id == cid) is { } c
                        ? $"{c.Numero} — {Donnees.Tiers(c.TiersId)}"
                        : T.Sim_SansEffet;
            }
            // Reached with no selection, or when none of the three ids is set.
            return T.Sim_PieceAChoisir;
        }
    }

    /// <summary>Rafraîchit les libellés et champs dépendant de l'hypothèse sélectionnée.</summary>
    private void Revoir()
    {
        // Every computed property shown above must be listed here. One left out keeps its old
        // value in the view when the selection or type changes.
        foreach (var p in new[]
        {
            nameof(AChoisie), nameof(VoitMontant), nameof(VoitDate), nameof(VoitDateFin),
            nameof(VoitFrequence), nameof(VoitJours), nameof(VoitTaux), nameof(VoitPiece),
            nameof(LibelleMontant), nameof(LibelleDate), nameof(LibelleDateFin), nameof(LibelleJours),
            nameof(Piece),
        }) OnPropertyChanged(p);
    }

    /// <summary>Ajoute une hypothèse vide du type <see cref="TypeHypothese.Ponctuelle"/> à aujourd'hui.</summary>
    [RelayCommand]
    private void Ajouter()
    {
        // The type is set in the initializer before the hypothesis is selected and subscribed, so
        // TypeChange does not run and no hire rates are filled.
        var h = new Hypothese { Type = TypeHypothese.Ponctuelle, Date = DateTime.Today };
        Hypotheses.Add(h);
        // Setting the selection calls OnChoisieChanged, which subscribes to the new hypothesis and
        // refreshes the fields.
        Choisie = h;
    }

    /// <summary>Retire l'hypothèse choisie, et re-choisit la dernière restante.</summary>
    [RelayCommand(CanExecute = nameof(PeutRetirer))]
    private void Retirer()
    {
        if (Choisie is { } h) Hypotheses.Remove(h);
        // After removal the last remaining hypothesis is selected, or null when the list is empty.
        // Null disables RetirerCommand through NotifyCanExecuteChangedFor.
        Choisie = Hypotheses.LastOrDefault();
    }

    private bool PeutRetirer => Choisie is not null;

    // Suit les changements de type de l'hypothèse sélectionnée.
    partial void OnChoisieChanged(Hypothese? oldValue, Hypothese? newValue)
    {
        // The old selection is unsubscribed before the new one is subscribed, so only the selected
        // hypothesis reaches TypeChange. Without this, a deselected hypothesis switched to hire
        // would still get rates and trigger a refresh.
        if (oldValue is not null) oldValue.PropertyChanged -= TypeChange;
        if (newValue is not null) newValue.PropertyChanged += TypeChange;
        Revoir();
    }
}
