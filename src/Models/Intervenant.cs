/*
 * Supplies display labels and open/won tests for EtapeAffaire values, and models a person on an
 * affaire linked to either a tiers or an interlocuteur. Names are looked up through Donnees on
 * each read, so they follow the current data.
 */
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using DalsaLix.Services;

namespace DalsaLix.Models;

public static class EtapeAffaireTexte
{
    /// <summary>
    /// Nouvelle and any unlisted value fall back to the Nouvelle label.
    /// </summary>
    public static string Libelle(this EtapeAffaire e) => e switch
    {
        EtapeAffaire.DevisEnvoye => T.Aff_EtapeDevisEnvoye,
        EtapeAffaire.Signee => T.Aff_EtapeSignee,
        EtapeAffaire.Perdue => T.Aff_EtapePerdue,
        EtapeAffaire.Cloturee => T.Aff_EtapeCloturee,
        _ => T.Aff_EtapeNouvelle,
    };
    /// <summary>
    /// Perdue is neither open nor won.
    /// </summary>
    public static bool Ouverte(this EtapeAffaire e) => e == EtapeAffaire.Nouvelle || e == EtapeAffaire.DevisEnvoye;
    public static bool Gagnee(this EtapeAffaire e) => e == EtapeAffaire.Signee || e == EtapeAffaire.Cloturee;
}

/// Une personne impliquée dans une affaire — soit un contact d'entreprise
/// (Client/Bureau/Maitre d'ouvrage…), soit un salarié.
public partial class Intervenant : ObservableObject
{
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Nom))] private int? tiersId;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Nom))] private int? interlocuteurId;
    [ObservableProperty] private string role = "";

    /// <summary>
    /// A set TiersId takes precedence and InterlocuteurId is then ignored; a failed lookup yields
    /// "".
    /// </summary>
    [JsonIgnore] public string Nom => TiersId is int t ? (Donnees.Tiers(t)?.ToString() ?? "") : (Donnees.Interlocuteur(InterlocuteurId)?.ToString() ?? "");

    /// <summary>
    /// Copies only the three ids and role.
    /// </summary>
    public Intervenant Copie() => new() { TiersId = TiersId, InterlocuteurId = InterlocuteurId, Role = Role };
}
