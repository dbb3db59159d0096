using DalsaLix.Services;

namespace DalsaLix.Tests;

/// <summary>Les entrées du menu suivent les modules que la session ouvre.</summary>
[Collection("Modules")]
public class ModulesTests
{
    [Fact]
    public void MenuSuitLesModulesOuverts()
    {
        try
        {
            Modules.Poser(null);
            Assert.True(Modules.Ouvert(Module.Banque));

            Modules.Poser(["chantiers", "inconnu"]);
            Assert.True(Modules.Ouvert(Module.Chantiers));
            Assert.False(Modules.Ouvert(Module.Banque));
            Assert.Equal(Module.Chantiers, Modules.DeCle("clients.planning"));
            Assert.Equal(Module.Clients, Modules.DeCle("clients.devis"));
            Assert.Null(Modules.DeCle("crm.responsables"));
            // Les contacts servent à plusieurs modules : un seul ouvert suffit.
            Assert.True(Modules.ContactsVisibles);
            Assert.False(Modules.EmailsVisibles);
        }
        finally { Modules.Poser(null); }
    }
}
