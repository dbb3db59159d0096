/*
 * Edits one Unite: exposes it as the edited element, supplies a blank unit for new records, trims
 * its name before saving, and builds the window title and print HTML.
 */
using System.Threading.Tasks;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

public class UniteViewModel(Unite unite) : ViewModelBase
{
    public Unite Unite { get; } = unite;

    public override object Element => Unite;
    protected override object NouvelleFiche() => Donnees.NouvelleUnite();

    protected override Task<bool> PeutEnregistrer()
    {
        // Trims in place and then raises the change notification, so bound fields show the trimmed
        // name; saving is never refused here.
        Unite.Nom = Unite.Nom.Trim();
        OnPropertyChanged(nameof(Unite));
        return Task.FromResult(true);
    }

    public override string Titre => Langues.F(T.Tit_Unite, Unite);

    protected override string HtmlImpression() =>
        $"<h1>{Impression.E(Unite.ToString())}</h1><p class=discret>{Langues.F(T.Imp_FicheUnite,
            Impression.Date(System.DateTime.Today))}</p>";
}
