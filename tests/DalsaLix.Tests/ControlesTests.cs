using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using DalsaLix.Services;
using DalsaLix.Views;

[assembly: AvaloniaTestApplication(typeof(DalsaLix.Tests.ApplicationDeTest))]
[assembly: AvaloniaTestIsolation(AvaloniaTestIsolationLevel.PerAssembly)]
[assembly: AssemblyFixture(typeof(DalsaLix.Tests.SessionAvalonia))]

namespace DalsaLix.Tests;

/// <summary>L'application sans écran des tests de contrôles, dessinée par Skia pour que les
/// captures (l'aide à l'écran) aient de vrais pixels.</summary>
public static class ApplicationDeTest
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<Application>().UseSkia().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false }).AvecBureau();
}

/// <summary>La session sans écran démarre avant tout test : le fil de l'interface reste le sien,
/// même quand un test hors session touche au Dispatcher (Donnees le consulte).</summary>
public sealed class SessionAvalonia
{
    public SessionAvalonia() => HeadlessUnitTestSession.GetOrStartForAssembly(typeof(SessionAvalonia).Assembly)
        .Dispatch(() => { }, CancellationToken.None).GetAwaiter().GetResult();
}

/// <summary>Le menu des onglets ne montre que ce que les modules ouverts au poste permettent.</summary>
[Collection("Modules")]
public class MenuListeTests
{
    [AvaloniaFact]
    public void LesOngletsDesModulesFermesSeCachent()
    {
        try
        {
            Modules.Poser(["crm"]);
            var achats = new OngletLie { Header = "Commandes" };
            MenuListe.SetModule(achats, "Achats");
            // The tab's own visibility, set after the module as a binding would, does not bring it back.
            achats.IsVisible = true;
            var affaires = new OngletLie { Header = "Affaires" };
            MenuListe.SetModule(affaires, "Affaires");
            var emails = new TabItem { Header = "E-mails" };
            MenuListe.SetSiEmails(emails, true);
            var menu = new MenuListe { Items = { new GroupeMenu { Header = "Liés" }, achats, affaires, emails } };
            new Window { Content = menu }.Show();
            Dispatcher.UIThread.RunJobs();

            Assert.False(achats.IsVisible);
            Assert.True(affaires.IsVisible);
            Assert.True(emails.IsVisible);
            // Neither the group title nor the hidden tab is the page shown.
            Assert.Same(affaires, menu.SelectedItem);
        }
        finally { Modules.Poser(null); }
    }
}
