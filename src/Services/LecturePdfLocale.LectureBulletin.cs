using DalsaLix.Models;

namespace DalsaLix.Services;

/// <summary>
/// La lecture d'un bulletin de salaire depuis son fichier (scan compris, par l'OCR) et
/// son contrôle face au salarié.
/// </summary>
public static partial class LecturePdfLocale
{
    /// <summary>Lit un bulletin de salaire : son texte, ou celui que l'OCR en tire
    /// pour un scan. Un PDF illisible lève une <see cref="InvalidOperationException"/>.</summary>
    public static async Task<DonneesBulletin> LireBulletin(string chemin)
    {
        if (!EstImage(chemin)) return await Task.Run(() => Bulletin(Rangees(chemin)));
        var rendu = await OcrLocal.Convertir(chemin) ?? throw new InvalidOperationException(T.Iem_Illisible);
        try { return await Task.Run(() => Bulletin(Rangees(rendu))); }
        finally { File.Delete(rendu); }
    }

    /// <summary>Ce qui reste à vérifier sur un bulletin lu pour ce salarié ; vide si tout concorde.</summary>
    public static List<string> ProblemesBulletin(DonneesBulletin d, Salarie salarie)
    {
        var problemes = new List<string>();
        if (d.Periode == null) problemes.Add("période non lue : à saisir");
        if (d.Brut == 0) problemes.Add("brut non lu");
        if (d.Net == 0) problemes.Add("net non lu");
        else if (d.Brut != 0 && d.TotalRetenues != 0 && !MontantsEgaux(d.Brut - d.TotalRetenues, d.Net))
            problemes.Add($"brut {Impression.EuroFr(d.Brut)} moins retenues {Impression.EuroFr(d.TotalRetenues)} ne font pas le net {Impression.EuroFr(d.Net)}");
        if (d.CoutDeduit) problemes.Add("charges patronales déduites du coût employeur : à vérifier");
        // Un numéro avec ou sans sa lettre de contrôle reste le même.
        if (Canonique(salarie.NumeroFiscal) is { Length: >= 7 } nif && d.Nif.Length >= 7 && !nif.StartsWith(d.Nif) && !d.Nif.StartsWith(nif))
            problemes.Add($"NIF du bulletin {d.Nif} différent de celui du salarié {salarie.NumeroFiscal}");
        if (Canonique(salarie.NumeroSecuriteSociale).TrimStart('0') is { Length: > 0 } nss && d.Nss != "" && nss != d.Nss.TrimStart('0'))
            problemes.Add($"numéro de sécurité sociale du bulletin {d.Nss} différent de celui du salarié {salarie.NumeroSecuriteSociale}");
        return problemes;
    }
}
