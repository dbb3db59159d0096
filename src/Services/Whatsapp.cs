namespace DalsaLix.Services;

/// <summary>
/// L'envoi par WhatsApp : le numéro au format international, le lien qui ouvre la conversation
/// avec le message prérempli, et la copie du fichier à joindre sous le nom de la pièce.
/// </summary>
public static class Whatsapp
{
    /// <summary>L'indicatif des numéros écrits sans indicatif : ceux d'Espagne, où est la société.</summary>
    const string IndicatifLocal = "34";

    /// <summary>
    /// Le numéro en chiffres seuls, indicatif compris (« 34612345678 »), comme WhatsApp l'attend :
    /// « +34 612 34 56 78 » et « 0034 612… » gardent leur indicatif, un numéro espagnol à neuf
    /// chiffres reçoit le 34. Rien quand il n'y a pas de numéro utilisable.
    /// </summary>
    public static string? NumeroInternational(string? telephone)
    {
        var t = (telephone ?? "").Trim();
        var chiffres = new string(t.Where(char.IsAsciiDigit).ToArray());
        if (!t.StartsWith('+'))
        {
            if (chiffres.StartsWith("00")) chiffres = chiffres[2..];
            else if (chiffres.Length == 9) chiffres = IndicatifLocal + chiffres;
        }
        // An international number has at least 8 digits with its country code.
        return chiffres.Length >= 8 ? chiffres : null;
    }

    /// <summary>
    /// Le lien de la conversation avec <paramref name="numero"/>, le message prérempli : l'application
    /// de bureau, ou WhatsApp Web dans le navigateur.
    /// </summary>
    public static string Lien(string numero, string message, OuvertureWhatsapp ouverture)
    {
        var texte = Uri.EscapeDataString(message);
        return ouverture == OuvertureWhatsapp.Application
            ? $"whatsapp://send?phone={numero}&text={texte}"
            : $"https://web.whatsapp.com/send?phone={numero}&text={texte}";
    }

    /// <summary>
    /// Une copie du fichier nommée <paramref name="nomPiece"/>, dans <paramref name="dossier"/> ou,
    /// à défaut, dans un dossier temporaire à elle : c'est ce nom que le destinataire verra.
    /// L'appelant la supprime une fois l'envoi fait.
    /// </summary>
    public static string CopierPourWhatsapp(string source, string nomPiece, string? dossier)
    {
        dossier ??= Directory.CreateTempSubdirectory("DalsaLix-wa").FullName;
        var copie = Path.Combine(dossier, nomPiece);
        File.Copy(source, copie, overwrite: true);
        return copie;
    }
}
