namespace DalsaLix.Models;

/// <summary>Le libellé d'un type de document.</summary>
public static class TypeDocumentTexte
{
    public static string Libelle(TypeDocument t) => t == TypeDocument.Facture ? T.Type_Facture : T.Type_Devis;
}
