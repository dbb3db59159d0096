using Avalonia;
using DalsaLix.Services;

namespace DalsaLix;

internal static class Program
{
    /// <summary>Hôte de production, tant que TELVAVEL_SERVEUR ne désigne pas un autre serveur.</summary>
    private const string ServeurProduction = "base.telvavel.es";

    [STAThread]
    public static void Main(string[] args)
    {
        Configurer(Environment.GetEnvironmentVariable("TELVAVEL_SERVEUR"));
        BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    /// <summary>Le serveur ERP (hôte[:port]) : en clair sur cette machine, en TLS ailleurs.</summary>
    internal static void Configurer(string? serveur)
    {
        Base.Serveur = string.IsNullOrWhiteSpace(serveur) ? ServeurProduction : serveur.Trim();
        string hote = Base.Serveur.Split(':')[0];
        string schema = hote is "localhost" or "127.0.0.1" ? "http" : "https";
        Api.Adresse = new Uri($"{schema}://{Base.Serveur}/");
        LectureServeur.AttenteMax = TimeSpan.FromSeconds(60);
    }

    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>()
        .UsePlatformDetect()
        .WithInterFont()
        .LogToTrace();
}
