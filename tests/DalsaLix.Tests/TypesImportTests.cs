using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>L'objet d'un mail d'import porte le type voulu et la société ; l'import par mail les relit.</summary>
public class TypesImportTests
{
    [Fact]
    public void LObjetDitLeTypeEtLaSociete()
    {
        var objet = string.Join(" ", TypesImport.MotCle(TypeImport.CompteCourant), TypesImport.MotCleSociete(12), "Import (1/2)");
        Assert.Equal(TypeImport.CompteCourant, TypesImport.DeLObjet(objet.ToLowerInvariant()));
        Assert.Equal(12, TypesImport.SocieteDeLObjet(objet));
        // Sans mot-clé : import automatique, société à reconnaître autrement.
        Assert.Equal("", TypesImport.MotCle(TypeImport.Automatique));
        Assert.Equal(TypeImport.Automatique, TypesImport.DeLObjet("Fwd: facturas"));
        Assert.Null(TypesImport.SocieteDeLObjet(null));
    }
}
