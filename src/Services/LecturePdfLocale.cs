using System.Collections.Generic;
using System.Linq;

namespace DalsaLix.Services;

/// <summary>
/// Post-lecture : repère le code devise dans les libellés financiers d'un PDF.
///
/// Compte les symboles € / $ / £ dans les libellés financiers : si les $ sont plus nombreux
/// que les €, retourne "USD" ; sinon, si les £ sont plus nombreux que les €, retourne "GBP" ;
/// tout autre cas retourne "" (non déterminé — l'appelant conserve alors l'extraction brute).
/// </summary>
public static partial class LecturePdfLocale
{
    static string Devise(List<string> textes)
    {
        // Sums every match across all texts, so a label holding two symbols counts twice.
        int Compte(System.Text.RegularExpressions.Regex re) =>
            textes.Sum(t => re.Matches(t).Count);

        var euro = Compte(ReEuro());
        var dol = Compte(ReDollar());
        var livre = Compte(ReLivre());

        // Dollars are tested before pounds, so 3 $, 5 £ and 1 € still gives "USD"; a tie with the
        // euro count never wins.
        if (dol > euro)
            return "USD";
        if (livre > euro)
            return "GBP";
        // An empty list leaves all counts at zero and ends here.
        return "";
    }
}
