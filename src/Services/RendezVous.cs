using System.Globalization;

namespace DalsaLix.Services;

/// <summary>Photo des rendez-vous d'une note, avant travail (null = non modifié)</summary>
public record PhotoRdv(
    DateTime? Date, TimeSpan? Heure, decimal? Duree,
    IReadOnlyList<int> Responsables, bool Cloturee,
    IReadOnlyList<int> Salaries);

/// <summary>Itération de rendez-vous à tenir (invitations + re-invitations), création
/// comme mise à jour.</summary>
public record EnvoiRdv(
    TypeEnvoiRdv? Client,
    IReadOnlyList<int> ResponsablesInvites,
    IReadOnlyList<int> ResponsablesAnnules,
    IReadOnlyList<int> SalariesInvites,
    IReadOnlyList<int> SalariesAnnules)
{
    /// <summary>
    /// Shared empty value meaning nothing to send, with no client notice and empty lists.
    /// </summary>
    public static readonly EnvoiRdv Rien = new(null, [], [], [], []);
}

public static class RendezVous
{
    /// <summary>Fichier .ics joint aux convocations (ou annulation) — à importer
    /// dans l'agenda.</summary>
    public static string Ics(InfosRendezVous r, bool annulation)
    {
        // Local time with no 'Z' suffix, read against the TZID given on DTSTART and DTEND.
        static string Heure(DateTime d) => d.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture);
        // The end is the start plus the duration in hours converted to minutes; a duration of 1.5
        // ends 90 minutes after the start.
        var fin = r.Debut.AddMinutes((double)(r.Duree * 60));
        return string.Concat(new List<string>
        {
            "BEGIN:VCALENDAR", "VERSION:2.0", "PRODID:-//Telvavel//DalsaLix//FR",
            "METHOD:" + (annulation ? "CANCEL" : "REQUEST"),
            // Fuseau complet ; l'heure, elle, reste la nôtre, telle qu'enregistrée
            "BEGIN:VTIMEZONE", "TZID:Europe/Madrid",
            "BEGIN:DAYLIGHT", "TZOFFSETFROM:+0100", "TZOFFSETTO:+0200", "TZNAME:CEST",
            "DTSTART:19700329T020000", "RRULE:FREQ=YEARLY;BYMONTH=3;BYDAY=-1SU", "END:DAYLIGHT",
            "BEGIN:STANDARD", "TZOFFSETFROM:+0200", "TZOFFSETTO:+0100", "TZNAME:CET",
            "DTSTART:19701025T030000", "RRULE:FREQ=YEARLY;BYMONTH=10;BYDAY=-1SU", "END:STANDARD",
            "END:VTIMEZONE",
            "BEGIN:VEVENT",
            // L'identifiant ne dépend que de la note : modifier le RDV met
            // l'événement à jour dans l'agenda au lieu d'en créer un second
            $"UID:note-{r.SocieteId}-{r.NoteId}@telvavel.example",
            $"SEQUENCE:{r.Sequence}",
            "DTSTAMP:" + DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture),
            "DTSTART;TZID=Europe/Madrid:" + Heure(r.Debut),
            "DTEND;TZID=Europe/Madrid:" + Heure(fin),
            "SUMMARY:" + Echapper(r.Motif),
            "LOCATION:" + Echapper(r.Lieu),
            "ORGANIZER;CN=" + Echapper(r.NomSociete) + ":mailto:" + r.ExpediteurEmail,
            "STATUS:" + (annulation ? "CANCELLED" : "CONFIRMED"),
            "END:VEVENT", "END:VCALENDAR",
        }.Select(static l => l + "\r\n"));
    }

    /// <summary>
    /// Backslash is escaped first so the backslashes added for ';' ',' and line breaks are not
    /// doubled again. CRLF is replaced before lone LF so one line break yields a single "\n".
    /// </summary>
    static string Echapper(string texte) => texte
        .Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,")
        .Replace("\r\n", "\\n").Replace("\n", "\\n");

    /// <summary>Texte de l'avertissement mail, dans la langue du destinataire</summary>
    public static (string Objet, string Corps) Email(InfosRendezVous r, TypeEnvoiRdv type, string langue)
    {
        var date = r.Debut.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        var heure = r.Debut.ToString("HH:mm", CultureInfo.InvariantCulture);
        // Any type other than cancellation or reminder falls back to the confirmation texts.
        var clef = type is TypeEnvoiRdv.Annulation ? "annulation" : type is TypeEnvoiRdv.Rappel ? "rappel" : "confirmation";
        string Traduit(string cle, params object[] args) => AvertissementsTextes.T(langue, cle, args);
        var c = new System.Text.StringBuilder()
            .AppendLine(Traduit("rdv.intro." + clef)).AppendLine()
            .AppendLine(r.Motif)
            .AppendLine(Traduit("rdv.quand", date, heure, Duree(r.Duree)));
        // An empty place or signatory leaves its line out of the body.
        if (r.Lieu != "") c.AppendLine(Traduit("rdv.lieu", r.Lieu));
        c.AppendLine().AppendLine(Traduit("rdv.salut")).AppendLine();
        if (r.Signataire != "") c.AppendLine(r.Signataire);
        // The link language is restricted to es or en; any other language code sends French.
        c.AppendLine(r.NomSociete).AppendLine($"https://telvavel.example/?lang={(langue is "es" or "en" ? langue : "fr")}");
        return (Traduit("rdv.objet." + clef, date, heure, r.NomSociete), c.ToString());
    }

    /// <summary>Durée en heures lisible : 0,5 → "0 h 30", 2 → "2 h", 1,5 → "1 h 30"</summary>
    public static string Duree(decimal heures)
    {
        // Hours are rounded to the nearest minute before splitting; 1.25 gives 75 minutes, so "1 h
        // 15". Minutes are zero-padded to two digits, and whole hours drop the minutes part
        // entirely.
        var minutes = (int)Math.Round(heures * 60);
        return minutes % 60 == 0 ? $"{minutes / 60} h" : $"{minutes / 60} h {minutes % 60:00}";
    }
}
