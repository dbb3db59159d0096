using System.Linq;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.ViewModels;

/// <summary>Choix d’un client, soit dans la liste, soit en créant un nouveau.</summary>
public partial class ChoixClientViewModel : ObservableObject
{
    /// <summary>
    /// Builds the question from the invoice's party name, number and total including tax, formatted
    /// as euros.
    /// </summary>
    public ChoixClientViewModel(Document facture)
    {
        Question = Langues.F(T.Fcl_Question, facture.NomTiers, facture.Numero,
            Impression.Euro(facture.TotalTTC));
    }

    public string Question { get; }

    /// <summary>Liste alphabétique affichée par ToString().</summary>
    public System.Collections.Generic.List<Tiers> Clients { get; } =
        Donnees.TiersDuSens(Sens.Client)
               .OrderBy(c => c.ToString())
               .ToList();

    /// <summary>Client choisi dans la liste ; null si on en saisit un nouveau.</summary>
    [ObservableProperty]
    public partial Tiers? Client { get; set; }

    /// <summary>Nom du nouveau client, s’il n’est pas dans la liste.</summary>
    [ObservableProperty]
    public partial string NouveauNom { get; set; } = "";

    /// <summary>Le client à rattacher, ou null si rien n’est saisi.</summary>
    public Tiers? Resultat()
    {
        // A client picked in the list wins over any typed name, even if both are filled.
        if (Client != null)
            return Client;
        // Blank or whitespace-only name means nothing to link, so the caller gets null.
        if (string.IsNullOrWhiteSpace(NouveauNom))
            return null;
        // The new client only gets a trimmed name here; nothing else is set on it.
        var nouveau = Donnees.NouveauTiers(false);
        nouveau.Nom = NouveauNom.Trim();
        return nouveau;
    }
}
