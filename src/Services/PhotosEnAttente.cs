using System.Text.Json;
using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>Photo d'un compte rendu prise mais pas encore envoyée. On la stocke sur le disque AVANT tout
/// envoi, et on ne l'efface qu'une fois le serveur d'accord.</summary>
public record PhotoEnAttente(string Dossier, int SocieteId, string Compte, string Identifiant,
    Proprietaire Fiche, int FicheId, string Format, string Annotation, DateTime PriseLe);

public sealed class PhotosEnAttente
{
    private readonly string Racine;
    private readonly Func<PhotoEnAttente, byte[], byte[], Task> EnvoyerPhoto;
    private readonly SemaphoreSlim UnSeul = new(1, 1);

    public PhotosEnAttente(string racine, Func<PhotoEnAttente, byte[], byte[], Task> envoyer)
    {
        Racine = racine;
        EnvoyerPhoto = envoyer;
    }

    /// <summary>Commodité pour les essais : une version bloquante.</summary>
    public PhotosEnAttente(string racine, Func<PhotoEnAttente, byte[], byte[], int> envoyer)
        : this(racine, (p, o, m) => Task.Run(() => envoyer(p, o, m))) { }

    const string Infos = "photo.json", Miniature = "miniature.jpg", Refusees = "refusees";

    /// <summary>Combien sont en attente en ce moment : les photos mises de côté ne comptent pas.</summary>
    public int Nombre => Dossiers().Count;

    /// <summary>Celles qui ont été mises de côté (refusées par le serveur ou illisibles) : elles sont
    /// gardées à part pour ne pas bloquer la file.</summary>
    public int NombreRefusees => Directory.Exists(Path.Combine(Racine, Refusees))
        ? Directory.GetDirectories(Path.Combine(Racine, Refusees)).Length : 0;

    public event Action? NombreChange;

    /// <summary>Nombre d'abonnés à NombreChange.</summary>
    public int Abonnes => NombreChange?.GetInvocationList().Length ?? 0;

    /// <summary>Les dossiers de photos en attente, dans l'ordre du dépôt.</summary>
    List<string> Dossiers()
    {
        if (!Directory.Exists(Racine)) return [];
        // The set-aside folder and folders without photo.json are excluded here. This keeps them
        // out of Nombre as well as out of sending.
        return Directory.GetDirectories(Racine)
            .Where(d => Path.GetFileName(d) != Refusees && File.Exists(Path.Combine(d, Infos)))
            .Order().ToList();  // le nom commence par un horodatage : l'ordre est celui du dépôt
    }

    /// <summary>Dépose une photo sur le disque avant même d'essayer de l'envoyer : c'est tout l'objet de la
    /// file. Le nom de dossier commence par un horodatage, l'envoi reprend donc dans l'ordre du dépôt.</summary>
    public PhotoEnAttente Deposer(int societeId, string compte, Proprietaire proprietaire, int proprietaireId,
        byte[] original, string format, byte[] miniature, string annotation, DateTime priseLe)
    {
        // The name starts with a UTC timestamp to 100 ns, for example 20240115093012.3456789
        // written as "202401150930123456789", so ordinal sorting follows deposit order. The GUID
        // suffix keeps two deposits in the same tick in separate folders.
        string identifiant = $"{DateTime.UtcNow:yyyyMMddHHmmssfffffff}-{Guid.NewGuid():N}";
        string dossier = Directory.CreateDirectory(Path.Combine(Racine, identifiant)).FullName;

        File.WriteAllBytes(Path.Combine(dossier, "original." + format), original);
        File.WriteAllBytes(Path.Combine(dossier, Miniature), miniature);

        PhotoEnAttente photo = new(dossier, societeId, compte, identifiant, proprietaire, proprietaireId,
            format, annotation, priseLe);
        // Dossiers() only lists folders that already contain photo.json. Writing it under a
        // temporary name and then renaming it means a crash mid-write leaves a folder the queue
        // ignores, never one with truncated metadata.
        string tmp = Path.Combine(dossier, Infos + ".tmp");
        // The path is not stored, because it is rebuilt from the folder actually read. This lets
        // the folder be moved to the set-aside area without going stale.
        File.WriteAllText(tmp, JsonSerializer.Serialize(photo with { Dossier = "" }));
        File.Move(tmp, Path.Combine(dossier, Infos));  // écrit d'un bloc à la fin : sinon un plantage en cours
        // d'écriture garderait une photo dont les métadonnées sont corrompues.

        NombreChange?.Invoke();
        return photo;
    }

    void MettreDeCote(string dossier, string? message = null)
    {
        if (message != null) File.WriteAllText(Path.Combine(dossier, "erreur.txt"), message);  // pour le retrouver
        string refusees = Directory.CreateDirectory(Path.Combine(Racine, Refusees)).FullName;
        // The folder keeps its timestamped name, so MisesDeCote lists set-aside photos in their
        // original deposit order.
        Directory.Move(dossier, Path.Combine(refusees, Path.GetFileName(dossier)));
        NombreChange?.Invoke();
    }

    /// <summary>Les photos mises de côté — pour la fenêtre « dépôts échoués ».</summary>
    public List<PhotoEnAttente> MisesDeCote()
    {
        string refusees = Path.Combine(Racine, Refusees);
        if (!Directory.Exists(refusees)) return [];
        List<PhotoEnAttente> liste = [];
        // Folders whose metadata cannot be read are left out of this list, but NombreRefusees
        // still counts them.
        foreach (string d in Directory.GetDirectories(refusees).Order())
            try { liste.Add(JsonSerializer.Deserialize<PhotoEnAttente>(File.ReadAllText(Path.Combine(d, Infos)))! with { Dossier = d }); }
            catch (Exception ex) when (ex is JsonException or IOException or NullReferenceException) { }
        return liste;
    }

    /// <summary>Le fichier de l'original, pour l'afficher dans la fiche.</summary>
    public static string Original(PhotoEnAttente p) => Path.Combine(p.Dossier, "original." + p.Format);

    public void Retirer(PhotoEnAttente p)
    {
        // This works for both queued and set-aside photos, because Dossier holds the folder's
        // current full path.
        Directory.Delete(p.Dossier, recursive: true);
        NombreChange?.Invoke();
    }

    /// <summary>Envoie les photos de ce compte au serveur. S'arrête dès qu'un envoi échoue : c'est que la
    /// connexion est coupée, inutile d'insister. Le verrou évite deux passages qui enverraient en double.
    /// Le compte filtre, la société aussi si elle est donnée : les autres photos restent pour plus tard.</summary>
    public async Task<int> Envoyer(string compte, int? societe = null)
    {
        // Released in finally, so an unexpected exception escaping the loop never leaves later
        // passes waiting forever.
        await UnSeul.WaitAsync();
        int envoyees = 0;
        try
        {
            foreach (string dossier in Dossiers())
            {
                PhotoEnAttente photo;
                byte[] original, miniature;
                try
                {
                    photo = JsonSerializer.Deserialize<PhotoEnAttente>(File.ReadAllText(Path.Combine(dossier, Infos)))!
                        with { Dossier = dossier };
                    // Photos of another account or company are skipped but left on disk, so a
                    // later pass for that account still sends them.
                    if (photo.Compte != compte || (societe.HasValue && photo.SocieteId != societe.Value)) continue;
                    original = File.ReadAllBytes(Path.Combine(dossier, "original." + photo.Format));
                    miniature = File.ReadAllBytes(Path.Combine(dossier, Miniature));
                }
                catch (Exception ex) when (ex is JsonException or IOException or NullReferenceException)
                { MettreDeCote(dossier); continue; }  // fichiers illisibles : rien à faire

                // PostgresException derives from NpgsqlException, so its filter must come before
                // the network catch. Otherwise a permission or constraint refusal would stop the
                // queue instead of setting the photo aside.
                try { await EnvoyerPhoto(photo, original, miniature); }
                catch (Npgsql.PostgresException ex) when (ex.SqlState == "42501" || ex.SqlState.StartsWith("23"))
                { MettreDeCote(dossier); continue; }  // refusée définitivement (droits insuffisants ou contrainte
                // violée) : toute la file serait bloquée sinon.
                catch (Exception ex) when (ex is ArgumentException or ChantierSansSalarieException)
                { MettreDeCote(dossier, Base.Message(ex)); continue; }
                catch (InvalidOperationException ex) when (ex.Message == T.Err_TropEssais) { break; }  // plafond
                // d'essais atteint : on s'arrête là, le prochain passage reprendra.
                catch (Exception ex) when (ex is Npgsql.NpgsqlException or TimeoutException
                                               or IOException or System.Net.Sockets.SocketException)
                { break; }

                // The folder is deleted only after EnvoyerPhoto returns without throwing. A crash
                // before this line resends the photo on the next pass.
                Directory.Delete(dossier, recursive: true);
                envoyees++;
                NombreChange?.Invoke();
            }
            return envoyees;
        }
        finally { UnSeul.Release(); }
    }
}
