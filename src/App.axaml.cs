using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;

namespace DalsaLix;

public partial class App : Application
{
    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime bureau)
            bureau.MainWindow = new Window();
        base.OnFrameworkInitializationCompleted();
    }
}
