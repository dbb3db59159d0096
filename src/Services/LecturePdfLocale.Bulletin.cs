/*
 * Recognises a payslip from its text rows and reads its monthly figures, period and employee
 * identity from them. EstBulletin counts how many payslip mentions occur in the accent-free,
 * lower-cased text. Bulletin reads amounts through MontantsApres and labelled values through
 * ValeurBulletin. Both find the first row whose text matches a label and use Cellules to map that
 * match back to cell indexes. The value is taken to the right of the label on its row, or
 * otherwise from the row just below, aligned by horizontal position.
 */
using System.Text.RegularExpressions;

namespace DalsaLix.Services;

/// <summary>
/// Lecture des bulletins de salaire (recibo de salarios) : reconnaissance, montants du mois,
/// période et identité du salarié, et contrôle de ce qui a été lu.
/// </summary>
public static partial class LecturePdfLocale
{
    // ==================================================================================
    // 5.  BULLETINS DE SALAIRE
    // ==================================================================================

    /// <summary>Les mentions d'un bulletin de salaire (texte sans accents, en minuscules).</summary>
    private static readonly Regex[] MentionsBulletin =
    [
        new(@"devengos|devengado"), new(@"deducciones|a\s+deducir"),
        new(@"liquido\s+(?:total\s+)?a\s+percibir|neto\s+a\s+percibir"), new(@"afiliacion"),
        new(@"contingencias\s+comunes"), new(@"aportacion\s+(?:de\s+la\s+)?empresa|aportacion\s+empresarial"),
        new(@"recibo\s+(?:individual\s+)?(?:justificativo\s+)?(?:del\s+pago\s+)?de\s+salarios|\bnomina\b"),
        new(@"bulletin\s+de\s+(?:paie|salaire)"), new(@"net\s+imposable|net\s+a\s+payer\s+avant"),
        new(@"cotisations\s+salariales|salaire\s+de\s+base"),
    ];

    /// <summary>Vrai pour un bulletin de salaire : au moins trois de ses mentions.</summary>
    public static bool EstBulletin(List<Rangee> rangees)
    {
        var texte = SansAccents(string.Join("\n", rangees.Select(r => r.Texte))).ToLowerInvariant();
        // Each pattern counts once however often it matches, so three distinct mentions are
        // needed: "devengos", "deducciones" and "nomina" pass, while a page showing only "salaire
        // de base" does not.
        return MentionsBulletin.Count(re => re.IsMatch(texte)) >= 3;
    }

    /// <summary>Les données d'un bulletin lues sur ses rangées. Sans charges patronales écrites,
    /// elles se déduisent du coût employeur moins le brut (<c>CoutDeduit</c>).</summary>
    internal static DonneesBulletin Bulletin(List<Rangee> rangees)
    {
        var texte = string.Join("\n", rangees.Select(r => r.Texte));
        // Only the first amount after the label is kept, and 0 stands for "not found" in the tests
        // below.
        decimal Premier(Regex libelle) => MontantsApres(rangees, libelle).FirstOrDefault();
        var brut = Premier(ReBrut());
        var patronales = Premier(RePatronales());
        var cout = Premier(ReCoutEmployeur());
        // Charges are derived only when none were printed but both cost and gross were read: a
        // cost of 2600 and a gross of 2000 give 600. The flag travels into the result so the
        // figure can be told apart from a printed one.
        var deduit = patronales == 0 && cout != 0 && brut != 0;
        if (deduit) patronales = cout - brut;

        var periode = DateIso(ValeurBulletin(rangees, RePeriode()));
        // A month name followed by a four-digit year gets day 1 prepended so DateIso can read it
        // as a full date.
        if (periode == "" && ReMoisAnnee().Match(SansAccents(texte)) is { Success: true } m)
            periode = DateIso("1 " + m.Value);
        var nom = ValeurBulletin(rangees, ReTrabajador());
        // When the value is itself "Label: value", ReChamp's second group keeps only the value
        // part.
        if (ReChamp().Match(nom) is { Success: true } champ) nom = champ.Groups[2].Value;
        // The name is cut before the next field on the row (tax number, category, seniority, or
        // any "word:"), and only the text before it is kept.
        nom = ReFinNom().Split(nom)[0].Trim(' ', ',', ':');
        // The tax and social security numbers are searched in the whole text, not beside a label;
        // the first match wins.
        var nif = ReDni().Match(texte) is { Success: true } d ? Canonique(d.Value) : "";
        var nss = ReNss().Match(texte) is { Success: true } s ? Canonique(s.Value) : "";
        var anciennete = DateIso(ValeurBulletin(rangees, ReAnciennete()));
        // Rows that also mention "prorrat" do not count as an extra payment.
        var extra = rangees.Any(r => SansAccents(r.Texte).ToLowerInvariant() is var l
                                     && ReExtra().IsMatch(l) && !l.Contains("prorrat"));
        // IRPF takes the last amount after its label, not the first. On "Retencion IRPF 2000,00
        // 300,00" the base 2000,00 is skipped and 300,00 is kept.
        return new DonneesBulletin(DebutDeMois(periode), brut, Premier(ReRetenues()),
            MontantsApres(rangees, ReIrpf()).LastOrDefault(), Premier(ReNet()), patronales, texte,
            nom, nif, nss, JourIso(anciennete), cout, extra, deduit);
    }

    /// <summary>Les montants qui suivent le premier libellé trouvé (texte sans accents) : ceux de
    /// sa rangée jusqu'au libellé suivant, sinon celui que la rangée de nombres du dessous porte
    /// sous le libellé.</summary>
    private static List<decimal> MontantsApres(List<Rangee> rangees, Regex libelle)
    {
        // Only a matching row that yields at least one amount ends the search; otherwise the next
        // matching row is tried.
        for (int i = 0; i < rangees.Count; i++)
        {
            var r = rangees[i];
            if (libelle.Match(SansAccents(r.Texte).ToLowerInvariant()) is not { Success: true } m) continue;
            var (premiere, derniere) = Cellules(r, m);
            var montants = new List<decimal>();
            var chiffres = Chiffres(r);
            // A number spread over several cells moves k to its last cell, and a percent is
            // consumed without being kept. Once an amount is held, a cell with letters ends the
            // run, so a later label's amounts on the same row are left out.
            for (int k = derniere + 1; k < r.Cellules.Count; k++)
            {
                var c = chiffres.FirstOrDefault(x => x.Premiere == k);
                if (c != null) { if (c.Monetaire) montants.Add(c.Valeur); k = c.Derniere; }
                else if (montants.Count > 0 && r.Cellules[k].Texte.Any(char.IsLetter)) break;
            }
            // The fallback applies only when the next row has no letters. The monetary number
            // whose centre is nearest the label's centre is taken: a label spanning 100–180
            // (centre 140) picks a number centred at 120 over one at 300.
            if (montants.Count == 0 && i + 1 < rangees.Count && !rangees[i + 1].Texte.Any(char.IsLetter))
            {
                var centre = (r.Cellules[premiere].X + r.Cellules[derniere].Fin) / 2;
                if (Chiffres(rangees[i + 1]).Where(c => c.Monetaire).MinBy(c => Math.Abs(c.Centre - centre)) is { } dessous)
                    montants.Add(dessous.Valeur);
            }
            if (montants.Count > 0) return montants;
        }
        return [];
    }

    /// <summary>La valeur d'une mention du bulletin : la suite de son morceau de rangée, sinon le
    /// morceau de la rangée du dessous qui commence au plus près du libellé.</summary>
    private static string ValeurBulletin(List<Rangee> rangees, Regex libelle)
    {
        for (int i = 0; i < rangees.Count; i++)
        {
            var r = rangees[i];
            if (libelle.Match(SansAccents(r.Texte).ToLowerInvariant()) is not { Success: true } m) continue;
            var (premiere, derniere) = Cellules(r, m);
            // The chunk holding the label's end bounds the value, so text in another column of the
            // same row is excluded.
            var morceau = Morceaux(r).First(x => x.Fin >= r.Cellules[derniere].Fin);
            var reste = string.Join(" ", r.Cellules.Where(c => c.X > r.Cellules[derniere].X && c.Fin <= morceau.Fin)
                .Select(c => c.Texte)).Trim(' ', ':', '.');
            if (reste != "") return reste;
            // The value below must start within 80 units of the label's start; if it does not, the
            // next matching row is tried.
            if (i + 1 < rangees.Count)
            {
                var x = r.Cellules[premiere].X;
                var dessous = Morceaux(rangees[i + 1]).MinBy(c => Math.Abs(c.X - x));
                if (Math.Abs(dessous.X - x) < 80) return dessous.Texte.Trim();
            }
        }
        return "";
    }

    /// <summary>Les cellules où commence et finit une correspondance dans le texte de la rangée.</summary>
    private static (int Premiere, int Derniere) Cellules(Rangee r, Match m)
    {
        // The position advances by one separator character between cells. For cells "Total",
        // "Devengado" and "1.200,00", a match at index 0 of length 15 gives first cell 0 and last
        // cell 1.
        int position = 0, premiere = -1, derniere = 0;
        for (int k = 0; k < r.Cellules.Count; k++)
        {
            var fin = position + r.Cellules[k].Texte.Length;
            if (premiere < 0 && fin > m.Index) premiere = k;
            if (position < m.Index + m.Length) derniere = k;
            position = fin + 1;
        }
        // If no cell ends after the match start, the first index stays -1 and is clamped to 0.
        return (Math.Max(premiere, 0), derniere);
    }

    [GeneratedRegex(@"total\s+devengado|total\s+devengos|remuneracion\s+(?:total\s+)?bruta|salaire\s+brut|total\s+brut")] private static partial Regex ReBrut();
    [GeneratedRegex(@"total\s+(?:a\s+)?deducir|total\s+(?:de\s+)?deducciones|total\s+retenciones|total\s+des\s+retenues")] private static partial Regex ReRetenues();
    /// <summary>
    /// The lookahead rejects any row containing the word "base", so a taxable-base row is never
    /// read as the withholding.
    /// </summary>
    [GeneratedRegex(@"^(?!.*\bbase\b).*?(?:(?:retencion|tributacion|impuesto)\b[^0-9]{0,25}i\.?\s?r\.?\s?p\.?\s?f|\bi\.?\s?r\.?\s?p\.?\s?f\b)")] private static partial Regex ReIrpf();
    [GeneratedRegex(@"liquido\s+(?:total\s+)?a\s+(?:percibir|cobrar)|neto\s+a\s+percibir|total\s+liquido|net\s+a\s+payer")] private static partial Regex ReNet();
    [GeneratedRegex(@"total\s+aportacion(?:es)?(?:\s+(?:de\s+la\s+)?empresa(?:rial)?)?|aportacion\s+(?:de\s+la\s+)?empresa(?:rial)?|total\s+cotizacion(?:es)?\s+empresa(?:rial)?|total\s+(?:des\s+)?(?:cotisations|charges)\s+patronales")] private static partial Regex RePatronales();
    [GeneratedRegex(@"coste\s+(?:total\s+)?(?:empresa(?:rial)?|del\s+trabajador|laboral)|coste\s+total|cout\s+(?:total\s+)?employeur")] private static partial Regex ReCoutEmployeur();
    [GeneratedRegex(@"periodo(?:\s+de\s+liquidacion)?|periode|\bmes\b")] private static partial Regex RePeriode();
    [GeneratedRegex(@"\b(?:enero|febrero|marzo|abril|mayo|junio|julio|agosto|septiembre|octubre|noviembre|diciembre|janvier|fevrier|mars|avril|mai|juin|juillet|aout|septembre|octobre|novembre|decembre)\s+(?:de\s+)?\d{4}\b", RegexOptions.IgnoreCase)] private static partial Regex ReMoisAnnee();
    [GeneratedRegex(@"trabajador(?:/a)?|empleado(?:/a)?|apellidos\s+y\s+nombre|nombre\s+del\s+trabajador|salarie")] private static partial Regex ReTrabajador();
    [GeneratedRegex(@"\s(?:N\.?\s?I\.?\s?F|D\.?\s?N\.?\s?I|N\.?\s?I\.?\s?E|N[º°o]\.?\s+(?:afil|S\.?S)|CATEGOR|PUESTO|GRUPO|ANTIG|\S+:)", RegexOptions.IgnoreCase)] private static partial Regex ReFinNom();
    /// <summary>
    /// Matches either eight digits and a letter, or X, Y or Z followed by seven digits and a
    /// letter, with optional space or hyphen separators.
    /// </summary>
    [GeneratedRegex(@"(?<![\w])(?:\d{8}[\s-]?[A-Z]|[XYZ][\s-]?\d{7}[\s-]?[A-Z])(?![\w])")] private static partial Regex ReDni();
    /// <summary>
    /// Matches 2, 8 and 2 digits with optional separators and no adjacent digit on either side.
    /// </summary>
    [GeneratedRegex(@"(?<!\d)\d{2}[\s/-]?\d{8}[\s/-]?\d{2}(?!\d)")] private static partial Regex ReNss();
    [GeneratedRegex(@"antig[uü]edad|fecha\s+(?:de\s+)?(?:alta|ingreso)|anciennete|date\s+d'entree")] private static partial Regex ReAnciennete();
    [GeneratedRegex(@"\b(?:paga|gratificacion)\s+extra")] private static partial Regex ReExtra();
}
