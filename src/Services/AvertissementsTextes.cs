/*
 * Holds the texts of the warning, summary and appointment emails in French, Spanish and English,
 * and fills them in on request. A caller passes a language code, a text key and the values to
 * insert. T picks that language's table and falls back to French when the code is null or unknown.
 * It then reads the entry for the key and replaces its {0}, {1}, {2} placeholders with the values
 * under the invariant culture. The three tables carry the same set of keys, so every key found in
 * French is also found in Spanish and English.
 */
using System.Globalization;

namespace DalsaLix.Services;

/// <summary>
/// Textes des emails d'avertissement, dans la langue du destinataire
/// quand on la connaît, en français sinon.
/// </summary>
public static class AvertissementsTextes
{
    /// <summary>
    /// Outer key is a language code and inner key a text id; values are composite format strings.
    /// The fallback in T works per language, not per key, so a new language table must contain
    /// every key or lookups of the missing ones fail. Entries without a placeholder, such as
    /// etape.Signee or genre.rappel, come back unchanged whatever arguments are passed; for example
    /// etape.DevisEnvoye in "es" yields "Presupuesto enviado".
    /// </summary>
    public static readonly Dictionary<string, Dictionary<string, string>> Textes = new()
    {
        ["fr"] = new()
        {
            ["objet.retard"] = "[CRM] En retard depuis le {0} — {1}",
            ["objet.rappel"] = "[CRM] Rappel : action le {0} — {1}",
            ["objet.premier"] = "[CRM] Action le {0} — {1}",

            ["affaire"] = "Affaire : {0}",
            ["fiche.contact"] = "Contact : {0}",
            ["chantier"] = "Chantier : {0}",
            ["responsable"] = "Responsable : {0}",
            ["etape"] = "Étape : {0}",
            ["etape.Nouvelle"] = "Nouvelle",
            ["etape.DevisEnvoye"] = "Devis envoyé",
            ["etape.Signee"] = "Signée",
            ["etape.Perdue"] = "Perdue",
            ["etape.Cloturee"] = "Clôturée",
            ["prevue"] = "Action prévue le : {0}",
            ["coordonnees"] = "Coordonnées : {0}",
            ["interlocuteur"] = "Interlocuteur : {0}",

            ["genre.retard"] = "En retard",
            ["genre.rappel"] = "Rappel",
            ["genre.premier"] = "Premier",
            ["depuis"] = "depuis le",
            ["actionle"] = "action le",

            ["recap.entete"] = "{0} — avertissements envoyés le {1} à {2} :",
            ["recap.nonenvoyes"] = "Non envoyés (ou adresses refusées) :",
            ["recap.objet"] = "[CRM] Récapitulatif du {0} {1} — {2} avertissement(s) envoyé(s)",

            // Les emails de rendez-vous adressés aux clients
            // dans leur langue.
            ["rdv.objet.confirmation"] = "Rendez-vous le {0} à {1} — {2}",
            ["rdv.objet.annulation"] = "Rendez-vous annulé : {0} à {1} — {2}",
            ["rdv.objet.rappel"] = "Rappel : rendez-vous le {0} à {1} — {2}",
            ["rdv.intro.confirmation"] = "Bonjour,\n\nNous vous confirmons le rendez-vous suivant :",
            ["rdv.intro.annulation"] = "Bonjour,\n\nLe rendez-vous suivant est annulé :",
            ["rdv.intro.rappel"] = "Bonjour,\n\nNous vous rappelons notre rendez-vous :",
            ["rdv.quand"] = "Le {0} à {1} (durée : {2})",
            ["rdv.lieu"] = "Lieu : {0}",
            ["rdv.salut"] = "Cordialement,",
        },

        ["es"] = new()
        {
            ["objet.retard"] = "[CRM] Retrasada desde el {0} — {1}",
            ["objet.rappel"] = "[CRM] Recordatorio: acción el {0} — {1}",
            ["objet.premier"] = "[CRM] Acción el {0} — {1}",

            ["affaire"] = "Negocio: {0}",
            ["fiche.contact"] = "Contacto: {0}",
            ["chantier"] = "Obra: {0}",
            ["responsable"] = "Responsable: {0}",
            ["etape"] = "Etapa: {0}",
            ["etape.Nouvelle"] = "Nuevo",
            ["etape.DevisEnvoye"] = "Presupuesto enviado",
            ["etape.Signee"] = "Firmado",
            ["etape.Perdue"] = "Perdido",
            ["etape.Cloturee"] = "Cerrado",
            ["prevue"] = "Acción prevista el: {0}",
            ["coordonnees"] = "Datos de contacto: {0}",
            ["interlocuteur"] = "Interlocutor: {0}",

            ["genre.retard"] = "Retrasada",
            ["genre.rappel"] = "Recordatorio",
            ["genre.premier"] = "Primero",
            ["depuis"] = "desde el",
            ["actionle"] = "acción el",

            ["recap.entete"] = "{0} — avisos enviados el {1} a las {2}:",
            ["recap.nonenvoyes"] = "No enviados (o direcciones rechazadas):",
            ["recap.objet"] = "[CRM] Resumen del {0} {1} — {2} aviso(s) enviado(s)",

            ["rdv.objet.confirmation"] = "Cita el {0} a las {1} — {2}",
            ["rdv.objet.annulation"] = "Cita anulada: {0} a las {1} — {2}",
            ["rdv.objet.rappel"] = "Recordatorio: cita el {0} a las {1} — {2}",
            ["rdv.intro.confirmation"] = "Buenos días:\n\nLe confirmamos la siguiente cita:",
            ["rdv.intro.annulation"] = "Buenos días:\n\nLa siguiente cita queda anulada:",
            ["rdv.intro.rappel"] = "Buenos días:\n\nLe recordamos nuestra cita:",
            ["rdv.quand"] = "El {0} a las {1} (duración: {2})",
            ["rdv.lieu"] = "Lugar: {0}",
            ["rdv.salut"] = "Un saludo,",
        },

        ["en"] = new()
        {
            ["objet.retard"] = "[CRM] Overdue since {0} — {1}",
            ["objet.rappel"] = "[CRM] Reminder: action on {0} — {1}",
            ["objet.premier"] = "[CRM] Action on {0} — {1}",

            ["affaire"] = "Deal: {0}",
            ["fiche.contact"] = "Contact: {0}",
            ["chantier"] = "Site: {0}",
            ["responsable"] = "Manager: {0}",
            ["etape"] = "Stage: {0}",
            ["etape.Nouvelle"] = "New",
            ["etape.DevisEnvoye"] = "Quote sent",
            ["etape.Signee"] = "Signed",
            ["etape.Perdue"] = "Lost",
            ["etape.Cloturee"] = "Closed",
            ["prevue"] = "Action planned on: {0}",
            ["coordonnees"] = "Contact details: {0}",
            ["interlocuteur"] = "Contact person: {0}",

            ["genre.retard"] = "Overdue",
            ["genre.rappel"] = "Reminder",
            ["genre.premier"] = "First",
            ["depuis"] = "since",
            ["actionle"] = "action on",

            ["recap.entete"] = "{0} — warnings sent on {1} at {2}:",
            ["recap.nonenvoyes"] = "Not sent (or addresses refused):",
            ["recap.objet"] = "[CRM] Summary of {0} {1} — {2} warning(s) sent",

            ["rdv.objet.confirmation"] = "Appointment on {0} at {1} — {2}",
            ["rdv.objet.annulation"] = "Appointment cancelled: {0} at {1} — {2}",
            ["rdv.objet.rappel"] = "Reminder: appointment on {0} at {1} — {2}",
            ["rdv.intro.confirmation"] = "Hello,\n\nWe confirm the following appointment:",
            ["rdv.intro.annulation"] = "Hello,\n\nThe following appointment is cancelled:",
            ["rdv.intro.rappel"] = "Hello,\n\nThis is a reminder of our appointment:",
            ["rdv.quand"] = "On {0} at {1} (duration: {2})",
            ["rdv.lieu"] = "Location: {0}",
            ["rdv.salut"] = "Kind regards,",
        },
    };

    /// <summary>
    /// Formate un texte d'avertissement.
    /// </summary>
    public static string T(string langue, string cle, params object[] args)
    {
        // A null code or one absent from Textes selects the French table. The lookup uses the
        // dictionary's default comparer, which is case-sensitive, so "EN" or "de" both end up in
        // French rather than throwing.
        var table = Textes[langue != null && Textes.ContainsKey(langue) ? langue : "fr"];
        // An unknown key throws KeyNotFoundException, even after the French fallback. Passing
        // fewer arguments than the text's highest placeholder needs throws FormatException, while
        // extra arguments are ignored. The invariant culture fixes how numbers and dates inside
        // args are rendered, for instance a decimal 1.5 as "1.5" in every language. Example:
        // T("en", "objet.rappel", "A", "B") gives "[CRM] Reminder: action on A — B".
        return string.Format(CultureInfo.InvariantCulture, table[cle], args);
    }
}
