using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>Fiche complète d'une commande : barre d'actions, restes à facturer et à régler
/// en haut, montants HT / TVA / TTC et état en bas, puis les onglets commande, notes,
/// factures, règlements et PDF.</summary>
public partial class CommandeVue : FicheVue
{
    /// <summary>
    /// InitializeComponent loads the markup; without it no bar, amounts or tabs appear.
    /// </summary>
    public CommandeVue() => InitializeComponent();
}
