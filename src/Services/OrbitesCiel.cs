using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace DalsaLix.Services;

/// <summary>
/// La couche de Mira consacrée aux satellites et aux comètes.
///
/// Sources officielles uniquement :
/// - CelesTrak pour les éléments orbitaux des satellites : <see cref="Groupes"/> ci-dessous.
/// - le Minor Planet Center (IAU) pour les orbites cométaires.
///
/// Chaque fichier est téléchargé par un <c>HTTP GET</c>, vérifié, puis envoyé en <c>SFTP</c> sur le site.
/// </summary>
public static class OrbitesCiel
{
    public const string AdresseCometes = "https://www.minorplanetcenter.net/iau/MPCORB/CometEls.txt";

    public static string AdresseGroupe(string groupe) => "https://celestrak.org/NORAD/elements/gp.php?GROUP=" + groupe + "&FORMAT=csv";

    /// <summary>Les groupes CelesTrak utiles à Mira : la station, les satellites visibles et Starlink.</summary>
    public static readonly string[] Groupes = ["stations", "visual", "starlink"];

    /// <summary>
    /// Au moins trois heures entre deux tentatives par groupe, que la précédente ait réussi ou non.
    /// </summary>
    public static readonly TimeSpan EcartSatellites = TimeSpan.FromHours(3);

    /// <summary>Les orbites cométaires changent rarement : au moins vingt heures entre deux tentatives.</summary>
    public static readonly TimeSpan EcartCometes = TimeSpan.FromHours(20);

    public static bool CsvValide(string texte)
    {
        // Une coupure en plein transfert donne un CSV tronqué : on vérifie que la dernière
        // ligne a bien le même nombre de champs que l'en-tête, sans quoi Mira calculerait la position à partir d'un TLE amputé.
        var lignes = texte.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();
        // Fewer than two non-empty lines means a header with no data, so it is rejected. The
        // header must start with OBJECT_NAME and carry NORAD_CAT_ID, which catches an error page
        // or another format served with a 200 status.
        if (lignes.Count < 2 || !lignes[0].StartsWith("OBJECT_NAME,", StringComparison.Ordinal) || !lignes[0].Contains(",NORAD_CAT_ID,")) return false;
        // Only the last row is compared, because a cut transfer truncates the end. With a 17-field
        // header, a last row of 12 fields fails.
        return Colonnes(lignes[^1]) == Colonnes(lignes[0]);
    }

    /// <summary>Compte les colonnes en tenant compte des guillemets : un objet peut s'appeler "plein, d'espace" sans que cela décale rien.</summary>
    private static int Colonnes(string ligne)
    {
        // A line with no comma counts as one field, so "a,b,c" gives 3.
        var n = 1;
        var dansGuillemets = false;
        foreach (var c in ligne)
        {
            // Doubled quotes inside a quoted field toggle the flag twice, leaving the count
            // unchanged.
            if (c == '"') dansGuillemets = !dansGuillemets;
            else if (c == ',' && !dansGuillemets) n++;
        }
        return n;
    }

    /// <summary>
    /// A trailing newline shows the file ended cleanly, and the 300-line floor rejects a short or
    /// partial body. Blank lines do not count toward that floor.
    /// </summary>
    public static bool CometesValide(string texte) => texte.EndsWith('\n') && texte.Split('\n').Count(l => l.Trim().Length > 0) >= LignesCometesMinimum;
    private const int LignesCometesMinimum = 300;

    public static (string Sujet, string Corps) Email(BilanOrbites b, DateTime maintenant)
    {
        var s = new StringBuilder($"Orbites pour l'app Mira (telvavel.com/ciel/orbites/), passage du {maintenant.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture)} (heure d'Espagne).\n\n");
        s.AppendLine("Résultat : ÉCHEC pour au moins un fichier. Les fichiers en échec gardent leur version précédente sur le site.").AppendLine();
        s.AppendLine("Détail :");
        foreach (var e in b.Etapes) s.AppendLine(e);
        s.AppendLine().AppendLine("Journal sur le VPS : journalctl -u telvavel-orbites");
        return ("[Site] Orbites de Mira : ÉCHEC", s.ToString());
    }

    /// <summary>
    /// Une passée complète. Un fichier qui n'a pas pu être mis à jour reste tel quel sur le site.
    /// </summary>
    public static BilanOrbites Passer(string dossierEtat, Func<AccesOvh> acces, Func<DateTime> horloge, Action<string> journal, Func<string, string>? telecharger = null)
    {
        var etapes = new List<string>();

        void Noter(string texte)
        {
            var ligne = horloge().ToString("HH:mm:ss", CultureInfo.InvariantCulture) + "  " + texte;
            etapes.Add(ligne);
            journal(ligne);
        }

        using var http = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromMinutes(5) };
        http.DefaultRequestHeaders.UserAgent.ParseAdd("TelvavelAgent/1.0 (+https://telvavel.com)");
        telecharger ??= adresse =>
        {
            using var rep = http.Send(new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, adresse));
            if (rep.StatusCode != System.Net.HttpStatusCode.OK) throw new InvalidDataException($"HTTP {(int)rep.StatusCode}");
            using var lecteur = new StreamReader(rep.Content.ReadAsStream());
            return lecteur.ReadToEnd();
        };

        // Satellite groups come first and comets last. Each file carries its own interval and
        // check.
        var taches = Groupes.Select(g => (Nom: g + ".csv", Adresse: AdresseGroupe(g), Ecart: EcartSatellites, Valide: (Func<string, bool>)CsvValide))
            .Append((Nom: "cometes.txt", Adresse: AdresseCometes, Ecart: EcartCometes, Valide: (Func<string, bool>)CometesValide));

        var ok = true;
        var dossier = Path.Combine(Path.GetTempPath(), $"telvavel-orbites-{Guid.NewGuid():N}");
        try
        {
            Directory.CreateDirectory(dossier);
            foreach (var t in taches)
            {
                var marqueur = Path.Combine(dossierEtat, t.Nom + ".essai");
                // The marker's write time is when the last attempt happened. Failures wait the
                // full interval too, so a failing source is not hit on every run.
                if (File.Exists(marqueur) && DateTime.UtcNow - File.GetLastWriteTimeUtc(marqueur) < t.Ecart)
                {
                    Noter($"{t.Nom} : dernier essai il y a moins de {t.Ecart.TotalHours:0} h, rien à faire.");
                    continue;
                }
                // The marker is touched before the download, so even an attempt that throws counts
                // toward the interval.
                File.WriteAllText(marqueur, "");

                // Each file has its own try block, so one failure does not stop the others. The
                // failing file keeps its previous remote version.
                try
                {
                    var texte = telecharger(t.Adresse);
                    if (!t.Valide(texte)) throw new InvalidDataException($"contenu reçu incomplet ou inattendu ({texte.Length} caractères) : l'ancien fichier reste.");
                    var local = Path.Combine(dossier, t.Nom);
                    // The file is written as UTF-8 without a BOM, so the uploaded bytes match the
                    // received text with no prefix added.
                    File.WriteAllText(local, texte, new UTF8Encoding(false));

                    Envoyer(acces(), local, t.Nom);
                    Noter($"{t.Nom} : mis à jour ({texte.Split('\n').Count(l => l.Trim().Length > 0)} lignes).");
                }
                catch (Exception e)
                {
                    // Any failure turns the whole run into a failure, and the e-mail is built from
                    // that outcome.
                    ok = false;
                    Noter($"{t.Nom} : ÉCHEC : {e.Message}");
                }
            }
        }
        finally
        {
            // Deletion errors are ignored so that cleanup cannot hide the run's result. The folder
            // name holds a fresh GUID, so runs never share it.
            try { Directory.Delete(dossier, true); } catch (IOException) { }
        }
        return new(ok, etapes);
    }

    private static void Envoyer(AccesOvh o, string local, string nom)
    {
        var dossier = o.Dossier.TrimEnd('/');
        // The local byte length is what the remote listing must report for the .part upload to
        // count as complete.
        var attendue = new FileInfo(local).Length;
        BaseGeo.Curl(o, ["--ftp-create-dirs", "--upload-file", local, BaseGeo.Sftp(o, dossier + "/" + nom + ".part")]);
        // The directory listing is the only check of what arrived. A missing .part gives null,
        // which never equals the expected size.
        var vu = BaseGeo.Curl(o, [BaseGeo.Sftp(o, dossier + "/")]);
        var taille = BaseGeo.TailleDansListe(vu, nom + ".part");
        if (taille != attendue) throw new InvalidDataException($"taille sur OVH incorrecte ({taille?.ToString() ?? "fichier absent"}, attendu {attendue}) : l'ancien fichier reste.");

        // Le <code>.part</code> même nom même répertoire = renommage atomique côté OVH : /ciel/ n'aura jamais un fichier à moitié écrit.
        BaseGeo.Curl(o, ["--quote", "*rm " + dossier + "/" + nom, "--quote", $"rename {dossier}/{nom}.part {dossier}/{nom}",
                         "--output", "/dev/null", BaseGeo.Sftp(o, dossier + "/")]);
    }
}
