using System;
using System.Globalization;
using Avalonia.Data.Converters;
using DalsaLix.Models;
using static DalsaLix.Services.CompteCourant;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// Cache la petite flèche de dépliage (ToggleButton comme recours) d'une ligne sans enfant :
/// mais une réglée reste dépliable pour voir ses règlements.
/// </summary>
public class ADetail : IValueConverter
{
    /// <summary>
    /// Shared single instance so XAML can reference the converter as a static resource. It holds no
    /// state, so one copy serves every binding.
    /// </summary>
    public static ADetail Instance { get; } = new();

    /// <summary>Vrai si la ligne a du contenu à montrer — use par le Style du ToggleButton.</summary>
    public static bool Contient(object? ligne) => ligne switch
    {
        Tiers t => (t.EstFournisseur ? t.CommandesEnCours.Count > 0 : t.DevisNonPerdus.Count > 0)
                   || t.FacturesDepliees.Count > 0,
        Document d => d.Lignes.Count > 0 || d.FacturesDuDevis.Count > 0 || d.Reglements.Count > 0,
        HeuresDuMois h => h.Lignes.Count > 0,
        Salarie s => s.BulletinsRecents.Count > 0,
        Responsable r => r.ActionsDepliees.Count > 0,
        // Un projet en devis découvre ses actions et ses devis, un chantier ses actions / commandes / factures :
        // la flèche de dépliage doit réagir à ce même indicateur.
        Affaire a => a.ActionsDepliees.Count > 0 || a.DevisEnCours.Count > 0,
        Chantier c => c.ActionsDepliees.Count > 0 || c.CommandesDepliees.Count > 0
                      || c.FacturesFournisseursDepliees.Count > 0 || c.FacturesClientsDepliees.Count > 0,
        // Un mouvement se déplie vers les factures qu'il règle.
        MouvementBancaire m => DepenseReleve.De(m).Count > 0,
        LigneReleve l => DepenseReleve.De(l.Mouvement).Count > 0,
        // Une fiche dépliée montre les mouvements bancaires qui l'ont soldée.
        LigneFiche f => f.Reglements.Count > 0,
        BulletinSalaire b => b.Reglements.Count > 0,
        // Une ligne de compte courant se déplie vers les mouvements
        // bancaires qui la règlent.
        LigneCompteCourant l => l.Reglements.Count > 0,
        Impot i => i.Reglements.Count > 0,
        Services.CompteCourant.Ligne v => v.Reglements.Count > 0,
        _ => true
    };

    /// <summary>
    /// Returns a boxed bool for any input. A null value or a type not listed in Contient yields
    /// true, so such rows keep their expand arrow.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        Contient(value);

    /// <summary>
    /// Passes the value back unchanged. The arrow's visibility is one-way, so nothing is written
    /// back to the row.
    /// </summary>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value;
}
