using System.Text.RegularExpressions;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// Rapprochement des impôts avec la banque. Un prélèvement du Trésor (AEAT) ou de
/// la Sécurité sociale (TGSS) se reconnaît à son libellé : « MOD.303 »,
/// « MODELO 111 », « TGSS ». Le modèle lu dans le libellé et le montant se
/// recoupent avec l'impôt déclaré.
///
/// Les frais bancaires — « PRECIO EDICIÓN E-REMESA », « SERVICIO
/// RETROCESIÓN », « COMISIÓN » — ne sont pas un impôt : ils se reconnaissent à part.
/// </summary>
public static class ImpotsBanque
{
    /// <summary>
    /// L'écart toléré, en jours, entre la date du prélèvement et celle de l'impôt.
    /// </summary>
    internal const int JoursModele = 15;

    /// <summary>Les libellés des frais bancaires.</summary>
    private static readonly Regex ReFrais = new(
        @"^\s*(PRECIO EDICI|SERVICIO RETROCESI|COMISI[OÓ]N)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    /// <summary>
    /// Le modèle retenu pour un prélèvement de la TGSS, qui n'a pas de numéro de
    /// modèle dans son libellé mais se reconnaît d'un mot.
    /// </summary>
    public const string ModeleSs = "SS";

    /// <summary>
    /// Returns the three-digit model number read from a label such as "MOD.303" or "MODELO 111",
    /// "SS" for a label that names TGSS without a number, and null otherwise. The \b on each side
    /// keeps "MOD3031" from yielding 303.
    /// </summary>
    public static string? ModeleDuLibelle(string libelle)
    {
        Match m = Regex.Match(libelle, @"\bMOD(?:ELO)?\.?\s?(\d{3})\b", RegexOptions.IgnoreCase);
        if (m.Success)
            return m.Groups[1].Value;
        // Sans numéro de modèle, un prélèvement de la Sécurité sociale se reconnaît à son nom.
        return libelle.Contains("TGSS", StringComparison.OrdinalIgnoreCase) ? ModeleSs : null;
    }

    /// <summary>
    /// Un débit dont le libellé est celui de frais bancaires.
    /// </summary>
    public static bool EstFraisBancaire(MouvementBancaire m)
        => m.Montant < 0 && ReFrais.IsMatch(m.Libelle);

    /// <summary>
    /// One statement line paired with the declared tax it pays.
    /// </summary>
    public record Lien(MouvementBancaire Mouvement, Impot Impot);

    /// <summary>
    /// Les mouvements libres rapprochés d'un impôt, quand la correspondance est
    /// unique dans les deux sens.
    /// </summary>
    public static List<Lien> Rapprochements(IReadOnlyList<MouvementBancaire> libres)
    {
        // Only taxes the business pays that are not yet settled can receive a debit. A tax without a
        // date is left out, as Correspond reads its date with no null check.
        List<Impot> aCouvrir = Donnees.Impots.Where(i => i.Sens == Sens.Fournisseur && i.Regle == 0 && i.Date is not null).ToList();
        var liens = new List<Lien>();

        // Un seul mouvement par impôt, et un montant qui n'appartient qu'à lui :
        // le même impôt peut revenir le mois suivant, d'un montant voisin.
        bool prend(Impot i) => !liens.Any(x => x.Impot == i);
        // liens is still empty here, so every tax and every dated line passes these filters.
        List<Impot> decomptes = aCouvrir.Where(prend).ToList();
        List<MouvementBancaire> candidats = libres.Where(
            m => m.Date is not null && !liens.Any(x => x.Mouvement == m)).ToList();

        // A pair is kept only when the match runs both ways: exactly one candidate line fits the
        // tax, and that line fits no other remaining tax. For example, two open MOD.303 taxes of 1
        // 200,00 € fifteen days apart and a single debit of 1 200,00 € between them give no link.
        foreach (Impot i in decomptes)
        {
            List<MouvementBancaire> quiLePaye =
                candidats.Where(m => Correspond(m, i)).ToList();
            // Zero or several matching lines leave the tax for manual reconciliation.
            if (quiLePaye.Count != 1)
                continue;
            if (decomptes.Count(x => Correspond(quiLePaye[0], x)) == 1)
                liens.Add(new Lien(quiLePaye[0], i));
        }
        return liens;
    }

    /// <summary>
    /// Un impôt créé à partir d'un mouvement du relevé, aussitôt rapproché de lui.
    /// Sans organisme donné, le modèle et l'organisme se lisent dans le libellé.
    /// </summary>
    public static Impot? DepuisReleve(MouvementBancaire m, string? organisme = null)
    {
        // The label is read only when no body is given, so an explicit body always gives an empty
        // model, and such a tax is never found by Correspond.
        Impot impot = Donnees.NouvelImpot();
        string modele = organisme is null ? ModeleDuLibelle(m.Libelle) ?? "" : "";
        impot.Date = m.Date;
        impot.Montant = m.Montant;
        impot.Libelle = m.Libelle;
        impot.Modele = modele;
        // SS gives TGSS, any other model number gives AEAT, and a label with neither gives an
        // empty body.
        impot.Organisme = organisme ?? (modele == ModeleSs ? "TGSS" : modele != "" ? "AEAT" : "");
        List<object> ecritures = RapprochementManuel.Appliquer(
            RapprochementManuel.Repartir([RapprochementManuel.Decrire(impot)], [(m, m.ResteAAffecter)]));

        // L'impôt et ses écritures s'enregistrent ensemble, ou pas du tout.
        if (!Donnees.EnregistrerOuAnnuler([impot, .. ecritures]))
            return null;
        // Notification follows a successful save only, so a rejected save leaves nothing
        // announced.
        Donnees.Signaler();
        return impot;
    }

    /// <summary>
    /// Même sens, même modèle lu dans le libellé, un reste égal au demi-centime près
    /// et des dates distantes d'au plus <see cref="JoursModele"/> jours.
    /// </summary>
    internal static bool Correspond(MouvementBancaire m, Impot i)
        => m.Sens == i.Sens
           && i.Modele != ""
           && string.Equals(ModeleDuLibelle(m.Libelle), i.Modele, StringComparison.OrdinalIgnoreCase)
           && Math.Abs(m.ResteAAffecter - i.Reste) < 0.005m
           && Math.Abs((m.Date!.Value - i.Date!.Value).TotalDays) <= JoursModele;
}
