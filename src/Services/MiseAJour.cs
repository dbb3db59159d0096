using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using DalsaLix.ViewModels;

namespace DalsaLix.Services;

/// <summary>
/// Mise à jour de l'application. Elle lit la liste des versions publiées sur le
/// site, avertit quand une plus récente existe, télécharge l'installateur
/// (Windows) ou le .dmg (macOS) et fait remplacer l'application à sa fermeture.
/// </summary>
public static class MiseAJour
{
    private static readonly HttpClient Http = new() { Timeout = Timeout.InfiniteTimeSpan };
    private const string Site = "https://updates.example/DalsaLix/";

    public const int MinutesEntreRecherches = 30;
    private static Version? dejaProposee;

    /// <summary>
    /// À faire une seule fois, au démarrage. La recherche tourne en tâche de fond.
    /// Le poste continue de travailler.
    /// </summary>
    static DispatcherTimer? surveillance;

    public static void Surveiller()
    {
        if (surveillance != null) return;
        surveillance = new DispatcherTimer { Interval = TimeSpan.FromMinutes(MinutesEntreRecherches) };
        surveillance.Tick += (_, _) => _ = Verifier();
        surveillance.Start();
    }

    public static bool AProposer(Version? derniere, Version actuelle, Version? dejaProposee, bool silencieux)
        => derniere != null && derniere > actuelle && (!silencieux || derniere != dejaProposee);

    public static Version? Publiee { get; private set; }
    public static event Action<Version>? Disponible;

    /// <summary>
    /// Une version publiée apprise d'ailleurs : on la note et on prévient.
    /// </summary>
    public static void Annoncer(Version version)
    {
        Publiee = version;
        Disponible?.Invoke(version);
    }

    static bool AppleSilicon => RuntimeInformation.OSArchitecture == Architecture.Arm64;

    /// <summary>
    /// Les fichiers du site et leur nom une fois sur le disque.
    /// </summary>
    public static (string Liste, string Lien, string Fichier) Fichiers(Version version, bool windows, bool appleSilicon)
        => windows
            ? ("versions-windows.txt", $"{version}/DalsaLix-Setup-{version}.exe", $"DalsaLix-Setup-{version}.exe")
            : (
                "versions.txt",
                $"{version}/DalsaLix-{(appleSilicon ? "AppleSilicon" : "Intel")}.dmg",
                $"DalsaLix-{version}-{(appleSilicon ? "AppleSilicon" : "Intel")}.dmg"
            );

    static (string Liste, string Lien, string Fichier) Ici(Version version)
        => Fichiers(version, OperatingSystem.IsWindows(), AppleSilicon);

    /// <summary>
    /// Vérifie. Silencieusement au démarrage : rien ne doit bloquer le travail.
    /// </summary>
    public static async Task Verifier(bool silencieux = true)
    {
        try { await VerifierEtProposer(silencieux); }
        catch (Exception exception)
        {
            Noter($"erreur : {exception}");
            if (!silencieux) await Fenetres.Informer(Langues.F(T.MAJ_Echec, exception.Message));
        }
    }

    /// <summary>
    /// Ce que la mise à jour a décidé et pourquoi. Sans ce journal, un avis jamais
    /// apparu est indiscernable d'un fichier injoignable ou d'une version déjà
    /// proposée, et l'assistance n'a rien à lire.
    /// </summary>
    static void Noter(string texte)
    {
        try
        {
            var dossier = Plateforme.DossierJournaux;
            Directory.CreateDirectory(dossier);
            File.AppendAllText(Path.Combine(dossier, "mise-a-jour.log"),
                $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {texte}{Environment.NewLine}");
        }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
    }

    static async Task VerifierEtProposer(bool silencieux)
    {
        string fichier = Fichiers(Actuelle, OperatingSystem.IsWindows(), AppleSilicon).Liste;
        string liste;
        try
        {
            // Le site ne répond pas toujours : au plus cinq secondes d'attente.
            using var delai = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            liste = await Http.GetStringAsync(Site + fichier, delai.Token);
        }
        catch (Exception exception) when (exception is HttpRequestException or OperationCanceledException)
        {
            Noter($"site injoignable : {exception.Message}");
            if (!silencieux) await Fenetres.Informer(T.MAJ_SiteInjoignable);
            return;
        }

        var nouvelle = Nouvelle(liste, Actuelle);

        if (!AProposer(nouvelle, Actuelle, dejaProposee, silencieux))
        {
            Noter($"aucun avis : installée {Actuelle}, publiée {nouvelle}, déjà proposée {dejaProposee}");
            return;
        }

        // Ceux qui écoutent Disponible savent maintenant qu'une version attend.
        Publiee = nouvelle;
        dejaProposee = nouvelle;
        Noter($"avis affiché : {nouvelle}");
        Disponible?.Invoke(nouvelle!);
        await MontrerNouveautesInstallees();
        if (!silencieux) await Fenetres.Ouvrir(new MiseAJourViewModel());

        if (silencieux)
        {
            Noter("remplacement demandé à la fermeture");
            // Qu'il attende la fermeture, même en travail de fond.
            await Telecharger(nouvelle!);
        }
    }


    /// <summary>La langue des fiches attendue sur le site, à deux lettres.</summary>
    internal static string Langue => System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

    /// <summary>
    /// Les fiches publiées en ligne : <c>nouveautes.json</c>.
    /// Dix secondes puis silence, comme le reste.
    /// </summary>
    internal static async Task<string?> NouveautesEnLigne()
    {
        try
        {
            using var delai = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            return await Http.GetStringAsync(Site + "nouveautes.json", delai.Token);
        }
        catch (Exception exception) when (exception is HttpRequestException or OperationCanceledException)
        {
            Noter("nouveautés injoignables : " + exception.Message);
            return null;
        }
    }

    /// <summary>
    /// Au lancement : renomme l'application en TelvavelERP, puis montre les
    /// nouveautés si la version vient de changer, puis cherche une version.
    /// </summary>
    public static async Task AuLancement()
    {
        RenommerEnTelvavelErp();

        try { await MontrerNouveautesInstallees(); }
        catch (Exception exception) { Noter($"quoi de neuf : {exception}"); }

        await Verifier(true);
    }

    static async Task MontrerNouveautesInstallees()
    {
        // Jamais vue : on montre ce qui est apparu depuis la veille de celle-ci,
        // pour ne pas ouvrir sur quatre versions d'un coup à la première occasion.
        var vue = File.Exists(FichierVersionVue) && Version.TryParse(File.ReadAllText(FichierVersionVue).Trim(), out var v) ? v : null;
        if (vue is not null && vue >= Actuelle) return;
        Directory.CreateDirectory(Path.GetDirectoryName(FichierVersionVue)!);
        File.WriteAllText(FichierVersionVue, Actuelle.ToString());

        var depuis = vue ?? (Actuelle.Build > 0
            ? new Version(Actuelle.Major, Actuelle.Minor, Actuelle.Build - 1)
            : new Version(Actuelle.Major, Actuelle.Minor));

        var notes = Nouveautes.Lire(Nouveautes.Embarquees(), depuis, Actuelle, Langue);

        if (notes.Count == 0) return;

        await Fenetres.MontrerNouveautes(new NouveautesViewModel(
            Langues.F(T.MAJ_QuoiDeNeufTitre, Actuelle),
            T.MAJ_QuoiDeNeufSousTitre, notes,
            T.Commun_OK, false));
    }

    /// <summary>Télécharge dans ~/Téléchargements, montre un avancement, puis installe.</summary>
    internal static async Task Telecharger(Version version)
    {
        var (_, lien, nom) = Ici(version);
        var destination = Path.Combine(Plateforme.DossierTelechargements, nom);
        var partiel = destination + ".part";

        using var annulation = new CancellationTokenSource();
        var avancement = new ProgressionViewModel
        {
            Titre = Langues.F(T.MAJ_Telechargement, version),
            Annulation = annulation,
            Texte = T.MAJ_Connexion,
            AvecCompteur = false,
        };
        var fenetre = Fenetres.Progresser(avancement);

        try
        {
            using var reponse = await Http.GetAsync(Site + lien, HttpCompletionOption.ResponseHeadersRead, annulation.Token);
            reponse.EnsureSuccessStatusCode();

            long taille = reponse.Content.Headers.ContentLength ?? 0;
            avancement.Total = (int)(taille / 1024);                    // en kilo-octets, ProgressBar n'aime pas les grands entiers

            await using var source = await reponse.Content.ReadAsStreamAsync(annulation.Token);
            await using var cible = File.Create(partiel);

            var tampon = new byte[64 * 1024];
            long recu = 0;
            int lu;
            while ((lu = await source.ReadAsync(tampon, annulation.Token)) > 0)
            {
                await cible.WriteAsync(tampon.AsMemory(0, lu), annulation.Token);
                recu += lu;
                avancement.Fait = (int)(recu / 1024);
                avancement.Texte = taille > 0
                    ? Langues.F(T.MAJ_Taille, recu / 1048576, taille / 1048576, recu * 100 / taille)
                    : Langues.F(T.MAJ_TailleSeule, recu / 1048576);
            }

            await cible.DisposeAsync();
            File.Move(partiel, destination, overwrite: true);
        }
        catch (Exception exception)
        {
            File.Delete(partiel);
            fenetre.Terminer();
            if (!annulation.IsCancellationRequested)
                await Fenetres.Informer(Langues.F(T.MAJ_TelechargementEchec, exception.Message));
            return;
        }

        // Windows : l'installateur fait l'échange lui-même, à la fermeture.
        if (OperatingSystem.IsWindows())
        {
            fenetre.Terminer();
            await InstallerWindows(destination, version);
            return;
        }

        avancement.Texte = T.MAJ_Installation;

        string? appli = Appli();
        try
        {
            if (appli is null) throw new InvalidOperationException(Environment.ProcessPath);
            await Preparer(destination, appli);
        }
        catch (Exception exception)
        {
            // Le .dmg reste où il est : on le montre, pour une installation à la main.
            Noter("installation impossible : " + exception.Message);
            fenetre.Terminer();
            await Fenetres.Informer(Langues.F(T.MAJ_Manuelle, exception.Message));
            Plateforme.MontrerDansDossier(destination);
            return;
        }

        File.Delete(destination);
        fenetre.Terminer();

        Noter($"version {version} prête, remplacement à la fermeture");

        // L'application ne peut pas réécrire son propre .app tant qu'elle tourne.
        // Elle se referme donc et c'est un script, à part, qui fait l'échange.
        var consigne = new ProcessStartInfo("/bin/sh")
        {
            ArgumentList = { "-c", Remplacement, "sh", Environment.ProcessId.ToString(), appli },
        };
        Process.Start(consigne);

        if (Avalonia.Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime bureau
            || bureau.TryShutdown() is false)
        {
            await Fenetres.Informer(Plateforme.AvecCmd(T.MAJ_QuitterPourInstaller));
        }
    }

    static string? installateurALaSortie;

    /// <summary>
    /// Sous Windows, le fichier téléchargé est l'installateur Inno Setup.
    /// On le lance quand l'application se ferme vraiment : lancé maintenant,
    /// Inno Setup verrait des fichiers pris.
    /// </summary>
    static async Task InstallerWindows(string installateur, Version version)
    {
        if (!await Fenetres.Confirmer(
            Langues.F(T.MAJ_InstallerQuestion, version),
            T.MAJ_InstallerMaintenant, null,
            T.MAJ_PlusTard))
            return;

        if (Avalonia.Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime bureau)
            return;

        if (installateurALaSortie is null)
            bureau.Exit += (_, _) =>
            {
                try
                {
                    // /SILENT, pas /VERYSILENT : l'avancement reste visible.
                    // /CLOSEAPPLICATIONS ferme ce qui tient encore les fichiers.
                    Process.Start(new ProcessStartInfo(installateurALaSortie!)
                    {
                        ArgumentList = { "/SILENT", "/CLOSEAPPLICATIONS", "/NORESTARTAPPLICATIONS" },
                    });
                }
                catch (Exception exception)
                {
                    // Le journal, pas Informer() : Informer n'ouvre pas de
                    // fenêtre avec la boucle déjà sortie, et rien ne s'affichait.
                    Noter("installateur non lancé : " + exception.Message);
                }
            };
        installateurALaSortie = installateur;

        Noter($"version {version} prête, installateur lancé à la fermeture");
        if (bureau.TryShutdown() is false)
            await Fenetres.Informer(Plateforme.AvecCmd(T.MAJ_QuitterPourInstaller));
    }

    static string? appliRenommee;

    /// <summary>
    /// Le .app en cours d'exécution : <c>/.../DalsaLix.app/Contents/MacOS/DalsaLix</c>
    /// remonte en trois. Null ailleurs. Après <see cref="RenommerEnTelvavelErp"/>,
    /// le nouveau chemin.
    /// </summary>
    static string? Appli()
    {
        if (appliRenommee is not null) return appliRenommee;
        var chemin = Environment.ProcessPath;
        if (chemin is null) return null;
        var resultat = Path.GetFullPath(Path.Combine(chemin, "..", "..", ".."));
        return resultat.EndsWith(".app") ? resultat : null;
    }

    /// <summary>
    /// Sur macOS, renomme DalsaLix.app en TelvavelERP.app, à côté d'elle.
    /// </summary>
    static void RenommerEnTelvavelErp()
    {
        if (!OperatingSystem.IsMacOS() || Appli() is not { } courante
            || Path.GetFileName(courante) != "DalsaLix.app") return;
        var voulue = Path.Combine(Path.GetDirectoryName(courante)!, "TelvavelERP.app");

        // Une TelvavelERP.app existe déjà : on n'y touche pas.
        if (Directory.Exists(voulue)) return;

        try
        {
            Directory.Move(courante, voulue);
            appliRenommee = voulue;
            Noter(courante + " renommée en " + voulue);
        }
        catch (Exception exception)
        {
            // On réessaiera au prochain lancement.
            Noter("renommage en TelvavelERP.app impossible : " + exception.Message);
        }
    }

    /// <summary>
    /// Monte le .dmg, copie l'application qu'il contient à côté de l'actuelle,
    /// sous le nom <c>.nouveau</c>, la fait évaluer par Gatekeeper, puis démonte.
    /// </summary>
    static async Task Preparer(string dmg, string appli)
    {
        // L'application qu'on remplace n'est jamais celle qu'on écrit.
        string nouvelle = appli + ".nouveau";
        string montage = Directory.CreateTempSubdirectory("DalsaLix-maj").FullName;

        await Executer("hdiutil", "attach", "-nobrowse", "-readonly", "-noautoopen", "-mountpoint", montage, dmg);
        try
        {
            string source = Directory.GetDirectories(montage, "*.app").FirstOrDefault()
                            ?? throw new InvalidOperationException("pas d'application dans le .dmg");

            if (Directory.Exists(nouvelle)) Directory.Delete(nouvelle, recursive: true);
            await Executer("ditto", source, nouvelle);

            // Une copie que Gatekeeper refuse ne remplace pas l'application.
            await Executer("spctl", "--assess", "--type", "execute", nouvelle);
        }
        catch
        {
            if (Directory.Exists(nouvelle)) Directory.Delete(nouvelle, recursive: true);
            throw;
        }
        finally
        {
            await Executer("hdiutil", "detach", montage, "-quiet");
        }
    }

    static async Task Executer(string programme, params string[] arguments)
    {
        using var p = Process.Start(new ProcessStartInfo(programme, arguments)
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        })!;

        var sortie = p.StandardOutput.ReadToEndAsync();
        var erreur = p.StandardError.ReadToEndAsync();
        await p.WaitForExitAsync();
        await sortie;

        if (p.ExitCode != 0) throw new InvalidOperationException($"{programme} : {(await erreur).Trim()}");
    }

    /// <summary>
    /// Le script qui fait l'échange une fois l'application fermée : il attend la fin
    /// du processus ($1), met l'application actuelle ($2) de côté, pose la nouvelle,
    /// remet l'ancienne si cela échoue, puis rouvre l'application.
    /// </summary>
    private const string Remplacement =
        "while kill -0 \"$1\" 2>/dev/null; do sleep 0.5; done\n" +
        "rm -rf \"$2.ancienne\"\n" +
        "if mv \"$2\" \"$2.ancienne\"; then\n" +
        "    if mv \"$2.nouveau\" \"$2\"; then rm -rf \"$2.ancienne\"; else mv \"$2.ancienne\" \"$2\"; fi\n" +
        "fi\n" +
        "open \"$2\"";

    /// <summary>
    /// La dernière version dont on a montré les nouveautés, à côté des réglages du poste.
    /// </summary>
    static readonly string FichierVersionVue = Path.Combine(
        Path.GetDirectoryName(ReglagesShell.FichierDuPoste)!, "version-vue.txt");

    /// <summary>
    /// La version qui tourne : celle de l'assemblage, ramenée à trois nombres.
    /// </summary>
    public static Version Actuelle
    {
        get
        {
            var version = typeof(MiseAJour).Assembly.GetName().Version;
            return version is null
                ? new Version(0, 0, 0)
                : new Version(version.Major, version.Minor, Math.Max(0, version.Build));
        }
    }

    /// <summary>
    /// Les versions, une par ligne, telles que le fichier du site les donne :
    /// le numéro en tête, avant le premier '|'. Rend la plus haute.
    /// </summary>
    public static Version Derniere(string liste)
        => liste.Split('\n')
            .Select(l => Version.TryParse(l.Split('|')[0].Trim(), out var v) ? v : null)
            .OfType<Version>().Max()!;

    public static Version? Nouvelle(string liste, Version actuelle)
    {
        var derniere = Derniere(liste);
        return derniere != null && derniere > actuelle ? derniere : null;
    }
}
