using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels;

public partial class ConnexionViewModel : ObservableObject
{
    public System.Collections.ObjectModel.ObservableCollection<string> Comptes { get; } = new();

    // Anglais, espagnol ou français — relu aussitôt choisi.
    [ObservableProperty]
    public partial string Langue { get; set; } = PreferencesLangue.Lire();

    public ConnexionViewModel()
    {
        PeutChangerDeCompte = true;
        if (CompteMemorise.Lire() is var (identifiant, motDePasse)) { Identifiant = identifiant; MotDePasse = motDePasse; SeSouvenir = true; }
        foreach (var compte in CompteMemorise.Comptes()) Comptes.Add(compte);
        // AvecComptes is computed, so it has to be raised by hand whenever the list grows or
        // shrinks.
        Comptes.CollectionChanged += (_, _) => OnPropertyChanged(nameof(AvecComptes));
    }

    public bool AvecComptes => Comptes.Count > 0;

    /// <summary>Entrer directement dans un compte déjà connu — plus besoin de taper l'identifiant ni le mot de passe.</summary>
    [RelayCommand]
    private async Task ChoisirCompte(string identifiant)
    {
        if (EnCours) return;
        Identifiant = identifiant;
        MotDePasse = CompteMemorise.MotDePasse(identifiant) ?? "";
        SeSouvenir = true;
        Erreur = "";
        // An empty result means no stored password for this account. The fields are filled, and
        // the user has to type the password before connecting.
        if (MotDePasse != "") await Connecter();
    }

    /// <summary>Le retirer de la liste des comptes connus, comme s'il n'avait jamais été utilisé.</summary>
    [RelayCommand]
    private void OublierCompte(string identifiant)
    {
        CompteMemorise.OublierCompte(identifiant);
        Comptes.Remove(identifiant);
    }

    // Changer de société sans se reconnecter : le serveur est déjà ouvert, la liste déjà faite.
    public ConnexionViewModel(List<Societe> societes)
    {
        Societes = societes;
        // This keeps the company that is already open. If that company is not listed, the first
        // one is chosen, and an empty list gives null.
        SocieteChoisie = societes.FirstOrDefault(s => s.Id == Donnees.SocieteId) ?? societes.FirstOrDefault();
        Connecte = true;
    }

    // Le bandeau "DEV" n'apparaît que dans ce programme de développement, jamais dans la version livrée.
    public bool EstDev => Base.EstDev;
    public string TxtDev => T.Dev_Bandeau;

    public string Serveur => Langues.F(T.Connexion_Serveur, Base.Serveur);
    // Pied de l'écran : la version de l'appli, comme dans « À propos ».
    public string Version => Langues.F(T.Apropos_Version, Base.VersionAppli);

    public string TxtConnexion => T.Connexion_Titre;
    public string TxtIdentifiant => T.Connexion_Identifiant;
    public string TxtMotDePasse => T.Connexion_MotDePasse;
    public string TxtSeSouvenir => OperatingSystem.IsWindows() ? T.Connexion_SeSouvenirWindows : T.Connexion_SeSouvenir;
    public string TxtChoisirSociete => T.Connexion_ChoisirSociete;
    public string TxtOuvrir => T.Commun_Ouvrir;
    public string TxtChangerCompte => T.Connexion_ChangerCompte;
    public string TxtLangue => T.Connexion_Langue;

    public static IReadOnlyList<ChoixLangue> ChoixLangues { get; } =
    [
        new("fr", "Français"),
        new("es", "Español"),
        new("en", "English"),
    ];

    [ObservableProperty]
    public partial string Identifiant { get; set; } = "";

    [ObservableProperty]
    public partial string MotDePasse { get; set; } = "";

    [ObservableProperty]
    public partial bool SeSouvenir { get; set; }

    /// <summary>
    /// This is only set in the sign-in constructor. When the screen is opened to switch company, it
    /// stays false.
    /// </summary>
    public bool PeutChangerDeCompte { get; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TexteConnecter))]
    public partial string Erreur { get; set; } = "";

    // Le bouton revient à SE CONNECTER aussitôt que l'on retape ses identifiants après un échec.
    public string TexteConnecter => Erreur == "" ? T.Connexion_SeConnecter : T.Connexion_Reessayer;

    [ObservableProperty]
    public partial bool EnCours { get; set; }

    // Vrai une fois connecté au serveur : les identifiants disparaissent, reste le choix de la société.
    [ObservableProperty]
    public partial bool Connecte { get; set; }

    // L'ouverture de la société choisie : la fenêtre principale prend la place de cet écran lui-même.
    public event System.Action? Ouverte;

    [ObservableProperty]
    public partial List<Societe> Societes { get; set; } = [];

    [ObservableProperty]
    public partial Societe? SocieteChoisie { get; set; }

    /// <summary>
    /// Reconnexion au démarrage : les identifiants se saisissent une seule fois —
    /// on s'y reconnecte tout seul, et seule la société se choisit chaque fois.
    /// </summary>
    public Task ConnexionAuto() => SeSouvenir ? Connecter() : Task.CompletedTask;

    [RelayCommand]
    private async Task Connecter()
    {
        if (EnCours) return;
        EnCours = true;
        Erreur = "";
        bool seule = false;
        try
        {
            // The fields are copied before Task.Run so the background work uses the values as they
            // were when the click happened, even if the bound fields change during the await.
            string identifiant = Identifiant.Trim();
            string motDePasse = MotDePasse;
            bool memoriser = SeSouvenir;
            int? derniere = null;
            Societes = await Task.Run(() =>
            {
                Base.Connecter(identifiant, motDePasse);
                if (memoriser) CompteMemorise.Ecrire(identifiant, motDePasse);
                else { CompteMemorise.OublierCompte(identifiant); CompteMemorise.Oublier(); }
                derniere = CompteMemorise.Societe();
                return Base.Societes();
            });
            // The variable derniere is filled inside the background lambda and read only after the
            // await. If the last company is no longer listed, the first one is chosen. An empty
            // list leaves the selection null.
            SocieteChoisie = Societes.FirstOrDefault(s => s.Id == derniere)
                          ?? Societes.FirstOrDefault();
            // One company opens directly. Zero companies keep the form shown with no selection.
            seule = Societes.Count == 1;
            
            // Si une seule société, on l'ouvre direct (plus de sélecteur à afficher)
            // Plusieurs sociétés : le sélecteur prend la place du formulaire, qui disparaît.
            Connecte = !seule;
        }
        catch (Exception ex)
        {
            // Mot de passe vraiment refusé : on l'oublie pour ne pas reproposer une connexion qui échouera pareil.
            if (ex is Npgsql.PostgresException { SqlState: "28P01" })
            {
                // The account is trimmed the same way as in the try, so it matches the key under
                // which it was stored.
                CompteMemorise.OublierCompte(Identifiant.Trim());
                CompteMemorise.Oublier();
                Comptes.Remove(Identifiant.Trim());
                MotDePasse = "";
            }
            Erreur = Base.Message(ex);
        }
        finally { EnCours = false; }

        // Hors de la sous-portée du try — sinon un échec du chargement se retrouverait rattrapé
        // par le catch juste au-dessus et le message d'erreur écraserait la page suivante.
        if (seule)
        {
            // This runs only after the finally has reset EnCours. Called inside the try, Ouvrir
            // would see EnCours still true and return without opening anything.
            await Ouvrir();
            // Si Ouvrir() a rencontré une erreur, revenir au formulaire de connexion possible
            if (Erreur != "") Connecte = true;
        }
    }

    partial void OnLangueChanged(string value)
    {
        Langues.Appliquer(value);
        // An empty property name tells the bindings that every property changed, so all the Txt
        // labels are read again in the new language.
        OnPropertyChanged(string.Empty);
    }

   /// <summary>Ouvre la société sélectionnée — appelé par le bouton, ou de lui-même (connexion automatique).</summary>
    [RelayCommand]
    private async Task Ouvrir()
    {
        // A double click while loading, or an empty list, leaves nothing to open.
        if (EnCours || SocieteChoisie is not { } societe) return;
        EnCours = true;
        Erreur = "";
        try
        {
            Donnees.Charger(await Task.Run(() => Stockage.Charger(societe.Id)));
            // The company and the language are saved only after loading has succeeded, so a failed
            // load is not offered again on the next start.
            CompteMemorise.EcrireSociete(societe.Id);
            PreferencesLangue.Choisir(Langue);
            Ecoute.Demarrer();
            // This is raised last: the listener replaces this screen, so everything above must
            // already be done.
            Ouverte?.Invoke();
        }
        catch (Exception ex)
        {
            Erreur = Base.Message(ex);
        }
        finally { EnCours = false; }
    }

    [RelayCommand]
    private void ChangerDeCompte()
    {
        CompteMemorise.Deconnecter();
        MotDePasse = "";
        SeSouvenir = false;
        Erreur = "";
        Connecte = false;
    }

}

public partial class ChoixListeContacts(ListeContacts valeur, string nom) : ObservableObject
{
    public ListeContacts Valeur { get; } = valeur;
    public string Nom { get; } = nom;
    [ObservableProperty]
    public partial int Nombre { get; set; }
}
