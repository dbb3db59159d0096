/*
 * Prepares a prefilled Hypothese from a planned movement and a hypothesis type, and lists the
 * scenarios that can receive it. The constructor first resolves the affair behind the movement's
 * element, then fills in identifiers, days and date according to the type. The target list holds
 * the existing scenarios sorted by name, followed by one entry with no scenario that stands for a
 * new one. The visibility flags let the view show the name, days or date fields only when they
 * apply.
 */
using System.Collections.Generic;
using System.Linq;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.ViewModels;

/// <summary>
/// Prepare une hypothese de tresorerie a partir d'un mouvement prevu, et le scenario
/// (existant ou nouveau) qui la recevra.
/// </summary>
public partial class AjoutHypotheseViewModel : ObservableObject
{
    /// <summary>Un scenario cible ; sans scenario, c'est un nouveau scenario a nommer.</summary>
    public record Cible(Scenario Scenario, string Nom);

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(VoitNomNouveau))]
    private Cible _choisi;

    [ObservableProperty]
    private string _nomNouveau = "";

    public AjoutHypotheseViewModel(Tresorerie.MouvementPrevu m, TypeHypothese type, Tresorerie.Sources s)
    {
        // These three types link the hypothesis to the affair through AffaireId; every other type
        // links it to the document through DocumentId.
        bool surAffaire = type is TypeHypothese.DevisGagne or TypeHypothese.DevisPerdu or TypeHypothese.AutreDebut;

        // For a Document, the affair is found by its AffaireId in s.LesAffaires; the result is
        // null when no affair matches or the element is another kind.
        Affaire affaire = m.Element switch
        {
            Affaire a => a,
            Document d => s.LesAffaires.FirstOrDefault(x => x.Id == d.AffaireId),
            _ => null
        };

        Hypothese = new Hypothese
        {
            Type = type,
            Libelle = m.Libelle,
            AffaireId = surAffaire ? affaire?.Id : null,
            DocumentId = surAffaire ? null : (m.Element as Document)?.Id,
            CommandeId = (m.Element as Commande)?.Id,
            Jours = type == TypeHypothese.Decaler ? 30 : null,
            Date = type == TypeHypothese.AutreDebut && affaire != null ? Tresorerie.DebutTravaux(affaire, s) : null
        };

        List<Cible> choix = new();
        choix.AddRange(Donnees.Scenarios.OrderBy(x => x.Nom).Select(x => new Cible(x, x.Nom)));
        choix.Add(new Cible(null, T.Sim_Nouveau));
        Choix = choix;
        // Choix[0] is the alphabetically first scenario, or the new-scenario entry when no
        // scenario exists, so Choisi is never null after construction.
        Choisi = Choix[0];
        Titre = Simulation.NomType(type) + " — " + m.Libelle;
    }

    public Hypothese Hypothese { get; }

    public string Titre { get; }

    public List<Cible> Choix { get; }

    public bool VoitNomNouveau => Choisi.Scenario == null;

    public bool VoitJours => Hypothese.Type == TypeHypothese.Decaler;

    public bool VoitDate => Hypothese.Type == TypeHypothese.AutreDebut;
}
