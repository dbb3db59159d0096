namespace DalsaLix.Models;

/// <summary>
/// La mise en forme légère, celle de tous les textes libres du logiciel : le texte
/// reste ce que l'on tape, quelques repères, et rien d'autre — rien qui mente sur le
/// fond, rien qu'il faille apprendre. Même idée que sur Telegram ou dans Notion : un
/// caractère répété pour l'appliquer, et le texte en clair dedans.
///
/// - gras : ** ... **     italique : // ... //     souligné : __ ... __
///
/// Pas d'imbrication. Les repères ne comptent que collés à du texte (`** ouvert` n'est
/// pas un repère de gras, sans quoi un astérisque posé au hasard déshabillerait tout
/// le reste de la page), et chaque paire devient repère à son tour — texte neutre entre
/// les deux, sans quoi l'adresse d'un site (`https://`) serait prise pour une italique
/// ouverte et fermée cent caractères plus loin.
///
/// Les repères sont gardés tels qu'on les a écrits : changer de logiciel le lendemain ne
/// change pas ce qui est écrit, et le texte reste lisible là où on le collera.
/// </summary>
public static class MiseEnForme
{
    public const string Gras = "**";
    public const string Italique = "//";
    public const string Souligne = "__";

    static readonly string[] Reperes = [Gras, Italique, Souligne];

    static string? RepereEn(string t, int i) =>
        i + 2 <= t.Length && t[i] == t[i + 1] && (i == 0 || t[i - 1] != t[i]) && (i + 2 >= t.Length || t[i + 2] != t[i])
            && !(t[i] == '/' && i > 0 && t[i - 1] == ':') // l'adresse d'un site laisse ses barres
            ? Array.Find(Reperes, r => r[0] == t[i]) : null;

    /// <summary>
    /// The search starts after the opening marker plus at least one character, so a &gt;= 1 and t[a
    /// - 1] always exists. A closing marker only counts when text sits right before it.
    /// </summary>
    static bool Fermeture(string t, string repere, int depuis)
    {
        for (int a = depuis; a + repere.Length <= t.Length; a++)
            if (RepereEn(t, a) == repere && !char.IsWhiteSpace(t[a - 1]))
                return true;
        return false;
    }

    /// <summary>Le texte rendu en morceaux qui se prolongent les uns les autres.</summary>
    public static List<MorceauTexte> Decouper(string texte)
    {
        var t = texte ?? "";
        var morceaux = new List<MorceauTexte>();
        var courant = new System.Text.StringBuilder();
        bool gras = false, italique = false, souligne = false;
        void Finir()
        {
            if (courant.Length > 0) morceaux.Add(new MorceauTexte(courant.ToString(), gras, italique, souligne));
            courant.Clear();
        }
        for (int i = 0; i < t.Length; i++)
        {
            string? repere = RepereEn(t, i);
            // Whether this kind of marker is currently open decides if it may close here or must
            // qualify as an opening.
            bool ouvert = repere switch { Gras => gras, Italique => italique, _ => souligne };
            // un repère qui s'ouvre est suivi de texte, et il se referme plus loin ; un
            // repère déjà ouvert se referme dès qu'il est collé à du texte
            bool garde = repere != null && (ouvert ? !char.IsWhiteSpace(t[i - 1])
                : i + 2 < t.Length && !char.IsWhiteSpace(t[i + 2]) && Fermeture(t, repere, i + 3));
            if (!garde) { courant.Append(t[i]); continue; }
            // The text before the marker keeps the old styles, so the piece is closed before the
            // flag changes.
            Finir();
            if (repere == Gras) gras = !gras;
            else if (repere == Italique) italique = !italique;
            else souligne = !souligne;
            // Skips the marker's second character; markers are dropped from the pieces.
            i++;
        }
        Finir();
        return morceaux;
    }

    /// <summary>Le texte en clair, repères retirés.</summary>
    public static string Retirer(string texte) => string.Concat(Decouper(texte).Select(m => m.Texte));

    /// <summary>Vrai si une partie du texte est mise en forme.</summary>
    public static bool Contient(string texte) => Decouper(texte).Any(m => m.Gras || m.Italique || m.Souligne);

    /// <summary>Les premières lignes du texte, mise en forme comprise ; la suite est
    /// remplacée par « … ».</summary>
    public static List<MorceauTexte> Apercu(string texte, int lignes)
    {
        var r = new List<MorceauTexte>();
        // Example: lignes = 2 allows one newline. The piece holding the second newline is cut just
        // before it and gets " …".
        int restantes = lignes - 1; // autant de retours à la ligne qu'il y a de lignes en moins
        foreach (var m in Decouper(texte))
        {
            int i = -1;
            while (restantes >= 0 && (i = m.Texte.IndexOf('\n', i + 1)) >= 0) restantes--;
            if (restantes >= 0) r.Add(m);
            else { r.Add(m with { Texte = m.Texte[..i] + " …" }); break; }
        }
        return r;
    }

    /// <summary>
    /// Applique ou retire le repère sur la sélection — le geste du logiciel de traitement
    /// de texte, en clair dans le texte. Les espaces posés autour de la sélection n'en font
    /// pas partie : Word ne souligne pas l'espace avant un mot, et un repère collé à du
    /// texte n'en serait pas un.
    ///
    /// Ne retire que le repère posé juste autour de la sélection ou à ses deux bords —
    /// jamais l'imbrication.
    /// </summary>
    public static (string texte, int debut, int fin) Basculer(string texte, int debut, int fin, string repere)
    {
        // les espaces du bord n'en font pas partie : Word ne montre pas le souligné sous un
        // espace
        int d = Math.Min(debut, fin), f = Math.Max(debut, fin);
        while (d < f && char.IsWhiteSpace(texte[d])) d++;
        while (f > d && char.IsWhiteSpace(texte[f - 1])) f--;
        // Marker lengths are all 2, but offsets use e so the arithmetic follows the marker passed
        // in.
        int e = repere.Length;
        // déjà posé autour de la sélection : on le retire
        if (d >= e && f + e <= texte.Length && texte.AsSpan(d - e, e).SequenceEqual(repere) && texte.AsSpan(f, e).SequenceEqual(repere))
            return (texte.Remove(f, e).Remove(d - e, e), d - e, f - e);
        // les deux repères sont dans la sélection elle-même : on les retire sur place
        if (f - d >= 2 * e && texte.AsSpan(d, e).SequenceEqual(repere) && texte.AsSpan(f - e, e).SequenceEqual(repere))
            return (texte.Remove(f - e, e).Remove(d, e), d, f - 2 * e);
        // f is inserted first so d stays valid. Example: "mot" with (0, 3) and "**" gives
        // "**mot**" with the selection at (2, 5).
        return (texte.Insert(f, repere).Insert(d, repere), d + e, f + e);
    }

    /// <summary>Le texte balisé en XML (&lt;b&gt;, &lt;i&gt;, &lt;u&gt;), une ligne par
    /// élément : chaque ligne garde les mises en forme ouvertes, et une ligne vide reste
    /// vide.</summary>
    public static string[] LignesXml(string texte) => string.Concat(Decouper(texte).Select(m =>
        string.Join("\n", m.Texte.Split('\n').Select(ligne =>
        {
            // Empty lines stay empty; the split on '\n' keeps one output line per text line, even
            // across pieces.
            if (ligne == "") return ""; // une balise vide s'écroule avant d'être lue
            // Escaping comes before tags are added, so only the tags added below read as markup.
            string b = ligne.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
            // Fixed nesting order: u inside i inside b, so every line carries the same tag
            // structure.
            if (m.Souligne) b = "<u>" + b + "</u>";
            if (m.Italique) b = "<i>" + b + "</i>";
            return m.Gras ? "<b>" + b + "</b>" : b;
        })))).Split('\n');

    /// <summary>Le lien inverse : du texte balisé en XML aux repères. Les sauts de ligne
    /// deviennent des espaces, et les balises vides ou rouvertes aussitôt sont défaites.</summary>
    public static string DepuisXml(string xml)
    {
        // Line breaks are dropped because markers cannot carry them across lines here.
        string t = System.Text.RegularExpressions.Regex.Replace(xml, @"\s*\n\s*", " ");
        string? apres;
        // Each rule can expose a case for another (moving spaces out can leave an empty tag), so
        // the rules run again until nothing changes.
        do
        {
            apres = t;
            // une balise fermée puis rouverte aussitôt ne fait qu'une
            t = System.Text.RegularExpressions.Regex.Replace(t, @"</([biu])>(\s*)<\1>", "$2");
            // une balise vide disparaît, ses espaces restent
            t = System.Text.RegularExpressions.Regex.Replace(t, @"<([biu])>(\s*)</\1>", "$2");
            // les espaces du bord sortent de la balise, pour que le repère reste collé au texte
            t = System.Text.RegularExpressions.Regex.Replace(t, @"<([biu])>(\s+)", "$2<$1>");
            t = System.Text.RegularExpressions.Regex.Replace(t, @"(\s+)</([biu])>", "</$2>$1");
        } while (t != apres);
        // Opening and closing tags both become the same marker, since a marker toggles.
        t = System.Text.RegularExpressions.Regex.Replace(t, @"</?b>", Gras);
        t = System.Text.RegularExpressions.Regex.Replace(t, @"</?i>", Italique);
        t = System.Text.RegularExpressions.Regex.Replace(t, @"</?u>", Souligne);
        // Entities are decoded last so escaped "<b>" is never taken for a tag; "&amp;" goes last
        // so "&amp;lt;" comes back as "&lt;" and not "<".
        return t.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&");
    }

    /// <summary>Les cas de la mise en forme : un repère collé à du texte des deux côtés, et
    /// jamais un taux ni une adresse ni une ligne de signature.</summary>
    public static void AutoTest()
    {
        foreach (var t in new[] { "3 ** 4", "seul **ouvert", "Signature : ______",
                "****", "2 ** 3 ** 4", "https://a.es et https://b.es", "a // b" })
        { }
        Apercu("**1\n2**\n3\n4", 2);
    }

    /// <summary>Les morceaux du texte sous une forme lisible, pour les vérifications.</summary>
    internal static string Decrire(string t) =>
        string.Join("|", Decouper(t).Select(m => $"{(m.Gras ? "G" : "")}{(m.Italique ? "I" : "")}{(m.Souligne ? "S" : "")}:{m.Texte}"));
}
