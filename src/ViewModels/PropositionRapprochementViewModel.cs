using System.Collections.Generic;
using System.Linq;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>
/// Une proposition de rapprochement pointée dans l'import d'un relevé : les fiches et les
/// relevés d'un même montant pour un même tiers.
/// </summary>
public class PropositionRapprochementViewModel
{
    public PropositionRapprochementViewModel(int numero, int? nombre, IReadOnlyList<LigneFiche> fiches,
        IReadOnlyList<MouvementBancaire> releves, bool retour = false)
    {
        Fiches = fiches;
        Releves = releves;
        // fiches[0] is read for the supplier name, so at least one fiche is required; retour takes
        // precedence over nombre.
        Titre = retour ? Langues.F(T.RMV_PropTitreRetour, numero, fiches[0].Tiers)
            : nombre is int n ? Langues.F(T.RMV_PropTitre, numero, n, fiches[0].Tiers)
            : Langues.F(T.RMV_PropTitreN, numero, fiches[0].Tiers);
    }

    public IReadOnlyList<LigneFiche> Fiches { get; }
    public IReadOnlyList<MouvementBancaire> Releves { get; }
    public string Titre { get; }

    /// <summary>Total restant des fiches.</summary>
    public string TotalFiches => Langues.F(T.RMV_PropTotal,
        Impression.Euro(Fiches.Sum(f => f.Reste)));
    /// <summary>Total restant des relevés, le signe inversé pour les crédits.</summary>
    public string TotalReleves => Langues.F(T.RMV_PropTotal,
        Impression.Euro(Releves.Sum(m => m.Montant > 0m ? -m.ResteAAffecter : m.ResteAAffecter)));
}
