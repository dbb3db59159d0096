using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;

namespace DalsaLix;

public partial class App : Application
{
    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    /// <summary>Le démarrage : l'écran de connexion, dans la langue retenue ; il se reconnecte
    /// tout seul au compte mémorisé, et cède la place au shell une fois la société ouverte.</summary>
    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime bureau)
        {
            Langues.Appliquer(PreferencesLangue.Lire());
            ApparenceShell.Appliquer(ReglagesShell.Lire());
            var connexion = new ConnexionViewModel();
            bureau.MainWindow = Fenetres.Connexion(connexion);
            _ = connexion.ConnexionAuto();
        }
        base.OnFrameworkInitializationCompleted();
    }
}
