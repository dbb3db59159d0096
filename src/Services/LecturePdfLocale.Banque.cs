using System.Text.RegularExpressions;

namespace DalsaLix.Services;

/// <summary>
/// Les documents de la banque et de l'administration fiscale : ordres de virement, détail d'une
/// opération de compte, déclarations de l'AEAT.
/// </summary>
public static partial class LecturePdfLocale
{
    // ==================================================================================
    // 4.  BANQUE ET IMPÔTS
    // ==================================================================================

    /// <summary>Un nombre à deux décimales, signe et séparateurs compris.</summary>
    private const string MontantTexte = @"[-−]?\d{1,3}(?:[.\s]\d{3})*,\d\d-?|[-−]?\d+(?:[.,]\d\d)-?";

    /// <summary>Vrai pour un ordre ou un justificatif de virement. Un PDF illisible n'en est pas un.</summary>
    public static bool EstVirement(string chemin) => OrdreVirement(chemin) != null;

    /// <summary>L'ordre de virement lu dans le PDF ; null si ce n'en est pas un ou s'il est illisible.</summary>
    public static OrdreVirementLu? OrdreVirement(string chemin)
    {
        try { return OrdreVirement(Rangees(chemin).Select(r => r.Texte).ToList()); }
        catch (Exception e) when (e is InvalidOperationException or IOException) { return null; }
    }

    /// <summary>L'ordre de virement que disent ces lignes : un titre de virement, un bénéficiaire
    /// et un montant. Le virement est un débit (Cargo) sauf s'il se dit reçu.</summary>
    public static OrdreVirementLu? OrdreVirement(List<string> lignes)
    {
        if (!lignes.Any(l => ReTitreVirement().IsMatch(l))) return null;
        var beneficiaire = ValeurLibelle(@"\b(?:nombre\s+del\s+)?(?:beneficiario|b[ée]n[ée]ficiaire|beneficiary|destinatario)\b\s*:?", @"\S(?:.*\S)?", lignes);
        var montant = ValeurLibelle(@"\b(?:importe(?:\s+(?:total|de\s+la\s+transferencia|ordenado))?|montant|amount|cantidad)\b\s*:?", MontantTexte, lignes);
        if (beneficiaire == null || montant == null || Nombre(montant) is not { } m) return null;
        var date = ValeurLibelle(@"\b(?:fecha(?:\s+(?:de\s+)?(?:ejecuci[oó]n|operaci[oó]n|emisi[oó]n|valor|orden))?|date(?:\s+d'ex[ée]cution)?)\b\s*:?", @"\d{1,2}[/.-]\d{1,2}[/.-]\d{2,4}|\d{4}-\d\d-\d\d", lignes);
        var iso = DateIso(date ?? string.Join(" ", lignes));
        var concept = ValeurLibelle(@"\b(?:concepto|motivo|motif|libell[ée]|concept|observaciones)\b\s*:?", @"\S(?:.*\S)?", lignes) ?? "";
        return new OrdreVirementLu(JourIso(iso),
            Math.Abs(m), concept, beneficiaire, !lignes.Any(l => ReVirementRecu().IsMatch(l)));
    }

    /// <summary>La date et le montant de l'opération de compte que le PDF détaille ; null si ce
    /// n'est pas le détail d'une opération. Un montant sans signe est un débit, sauf pour une
    /// opération qui se dit un crédit.</summary>
    public static (DateTime Date, decimal Montant)? DetailMouvement(string chemin)
    {
        var lignes = Rangees(chemin).Select(r => r.Texte).ToList();
        if (!lignes.Any(l => ReTitreDetail().IsMatch(l))) return null;
        var date = DateIso(ValeurLibelle(@"\b(?:fecha(?:\s+(?:de\s+)?(?:operaci[oó]n|cargo|valor|movimiento|contable|adeudo))?|date(?:\s+de\s+l'op[ée]ration)?)\b\s*:?", @"\d{1,2}[/.-]\d{1,2}[/.-]\d{2,4}|\d{4}-\d\d-\d\d", lignes) ?? "");
        var montant = ValeurLibelle(@"\b(?:importe(?:\s+(?:total|cargado|adeudado|abonado|de\s+la\s+operaci[oó]n|en\s+euros))?|total\s+(?:cargado|adeudado)|montant|amount)\b\s*:?", MontantTexte, lignes);
        if (date == "" || montant == null || Nombre(montant) is not { } m) return null;
        // Un signe écrit fait foi ; sans lui, seul un crédit reste positif.
        var valeur = ReSigne().IsMatch(montant.Trim()) || lignes.Any(l => ReVirementRecu().IsMatch(l)) ? m : -m;
        return (JourIso(date)!.Value, valeur);
    }

    /// <summary>La déclaration de l'AEAT que le PDF présente : modèle, période (« 1T 2024 »,
    /// « 03/2024 », « 2024 » pour l'année), date de présentation et montant (négatif pour un
    /// résultat à rendre ou à compenser). Null pour un autre document.</summary>
    public static DeclarationLue? DeclarationAeat(string chemin)
    {
        var lignes = Rangees(chemin).Select(r => r.Texte).ToList();
        var texte = string.Join("\n", lignes);
        if (!ReAeat().IsMatch(texte) || ReModele().Match(texte) is not { Success: true } modele) return null;
        var exercice = ReExercice().Match(texte) is { Success: true } e ? e.Groups[1].Value : "";
        var code = RePeriodeAeat().Match(texte) is { Success: true } p ? p.Groups[1].Value.ToUpperInvariant() : "";
        var periode = exercice == "" ? ""
            : code is ['1' or '2' or '3' or '4', 'T'] ? $"{code} {exercice}"
            : int.TryParse(code, out var mois) && mois is >= 1 and <= 12 ? $"{mois:00}/{exercice}"
            : exercice;
        var date = DateIso(ValeurLibelle(@"\bfecha(?:\s+y\s+hora)?(?:\s+de)?\s+presentaci[oó]n\b\s*:?", @"\d{1,2}[/.-]\d{1,2}[/.-]\d{2,4}|\d{4}-\d\d-\d\d", lignes)
                           ?? texte);
        var montant = ValeurLibelle(@"\b(?:importe(?:\s+(?:a\s+ingresar|a\s+devolver|de\s+la\s+autoliquidaci[oó]n|ingresado|total))?|resultado(?:\s+de\s+la\s+(?:auto)?liquidaci[oó]n)?|(?:total\s+)?a\s+ingresar|a\s+devolver|a\s+compensar)\b\s*:?", MontantTexte, lignes);
        decimal? lu = montant != null && Nombre(montant) is { } m
            ? (texte.Contains("a devolver", StringComparison.OrdinalIgnoreCase) || texte.Contains("a compensar", StringComparison.OrdinalIgnoreCase) ? -Math.Abs(m) : m)
            : null;
        return new DeclarationLue(modele.Groups[1].Value, periode, JourIso(date), lu);
    }

    [GeneratedRegex(@"\b(?:orden\s+de\s+transferencia|transferencia(?:\s+(?:emitida|recibida|nacional|sepa|inmediata|ordinaria))?|justificante\s+de\s+(?:la\s+)?transferencia|traspaso|ordre\s+de\s+virement|virement(?:\s+(?:sepa|[ée]mis|re[çc]u))?|bank\s+transfer|transfer\s+order)\b", RegexOptions.IgnoreCase)]
    private static partial Regex ReTitreVirement();
    [GeneratedRegex(@"\b(?:transferencia\s+recibida|abono\s+de\s+transferencia|virement\s+re[çc]u|ingreso|abono)\b", RegexOptions.IgnoreCase)]
    private static partial Regex ReVirementRecu();
    [GeneratedRegex(@"\b(?:detalle\s+(?:del\s+|de\s+la\s+)?(?:movimiento|cargo|adeudo|operaci[oó]n|apunte)|justificante\s+(?:de\s+(?:la\s+|del\s+)?)?(?:operaci[oó]n|movimiento|cargo|adeudo)|comprobante\s+de\s+(?:operaci[oó]n|movimiento)|d[ée]tail\s+de\s+l'op[ée]ration|liquidaci[oó]n\s+de\s+(?:comisiones|intereses)|aviso\s+de\s+(?:cargo|adeudo))\b", RegexOptions.IgnoreCase)]
    private static partial Regex ReTitreDetail();
    [GeneratedRegex(@"^[-−+]|-$")] private static partial Regex ReSigne();
    [GeneratedRegex(@"Agencia\s+(?:Estatal\s+de\s+Administraci[oó]n\s+)?Tributaria|\bAEAT\b", RegexOptions.IgnoreCase)]
    private static partial Regex ReAeat();
    [GeneratedRegex(@"\bModelo\s*:?\s*(\d{3})\b", RegexOptions.IgnoreCase)] private static partial Regex ReModele();
    [GeneratedRegex(@"\bEjercicio\s*:?\s*(\d{4})\b", RegexOptions.IgnoreCase)] private static partial Regex ReExercice();
    [GeneratedRegex(@"\bPer[ií]odo\s*:?\s*(0A|[1-4]T|\d{2})\b", RegexOptions.IgnoreCase)] private static partial Regex RePeriodeAeat();
}
