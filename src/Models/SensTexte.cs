namespace DalsaLix.Models;

/// <summary>
/// Les libellés d'un même concept, selon qu'il concerne un fournisseur ou un client.
/// </summary>
public static class SensTexte
{
    /// <summary>
    /// Any value other than Client gets the supplier wording.
    /// </summary>
    public static string Nom(this Sens s) => s == Sens.Client ? T.Sens_NomClient : T.Sens_NomFournisseur;
    public static string Titre(this Sens s) => s == Sens.Client ? T.Sens_TitreClient : T.Sens_TitreFournisseur;
    public static string Pluriel(this Sens s) => s == Sens.Client ? T.Sens_PluralClient : T.Sens_PluralFournisseur;
}
