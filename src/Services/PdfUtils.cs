using DalsaLix.Models;
using DalsaLix.ViewModels;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using System.Text.Json;

namespace DalsaLix.Services;

/// <summary>
/// Contenu textuel commun à toutes les fiches PDF. Mis en forme par
/// <see cref="DocumentPdf"/> : mêmes marges, même en-tête, même police, partout.
/// </summary>
public record ContenuFiche(
    string Titre, IReadOnlyList<string> Dates,
    string NomEmetteur, IReadOnlyList<string> Emetteur,
    string LibelleDestinataire, string NomDestinataire, IReadOnlyList<string> Destinataire,
    IReadOnlyList<SectionPdf> Sections, byte[] Logo,
    string ModelePage, string Vide, bool Paysage = false);

public static class FichePdf
{
    /// <summary>
    /// Returns the PDF bytes together with the flag that DocumentPdf.Logo sets through its out
    /// parameter, so the caller can tell what happened with the logo.
    /// </summary>
    public static (byte[] Pdf, bool Logo) Generer(ContenuFiche c)
    {
        QuestPDF.Infrastructure.Image logo = DocumentPdf.Logo(c.Logo, out bool surLogo);
        byte[] pdf = QuestPDF.Fluent.Document.Create(doc => doc.Page(page =>
        {
            DocumentPdf.Mise(page);
            // This runs after Mise, so the landscape size and the 8-point text override whatever
            // Mise set for the page.
            if (c.Paysage)
            {
                page.Size(QuestPDF.Helpers.PageSizes.A4.Landscape());
                page.DefaultTextStyle(t => t.FontSize(8).FontColor("#222222"));
            }
            page.Content().Column(col =>
            {
                col.Spacing(10);
                DocumentPdf.EnTete(col, logo, c.NomEmetteur, c.Emetteur, c.Titre, c.Dates);
                // An empty label means the recipient box is left out entirely, whatever
                // NomDestinataire and Destinataire hold.
                if (c.LibelleDestinataire != "")
                    DocumentPdf.Cadre(col, c.LibelleDestinataire, c.NomDestinataire, c.Destinataire);

                foreach (SectionPdf s in c.Sections)
                    Section(col, s, c.Vide);
            });
            DocumentPdf.Pied(page.Footer(), "", "", c.ModelePage);
        })).GeneratePdf();
        return (pdf, surLogo);
    }

    private static void Section(QuestPDF.Fluent.ColumnDescriptor colonne, SectionPdf s, string vide)
    {
        // EnsureSpace(80) moves the section to the next page when less than 80 points remain, so a
        // title never sits alone at the foot of a page.
        colonne.Item().EnsureSpace(80).Column(col =>
        {
            col.Spacing(10);
            if (s.Titre != "")
                col.Item().PaddingTop(6).Text(s.Titre).FontSize(12).SemiBold().FontColor("#9A3F2B");

            // A section with headers but no rows prints the empty-list text instead of a table. A
            // section with no headers prints no table at all, even if it has rows.
            if (s.EnTetes.Count > 0 && s.Lignes.Count == 0)
            {
                col.Item().Text(vide).FontColor("#666666");
            }
            else if (s.EnTetes.Count > 0)
            {
                col.Item().Table(t =>
                {
                    t.ColumnsDefinition(cd =>
                    {
                        // One relative column per width, so Largeurs must have as many entries as
                        // EnTetes. With widths 2 and 1, the first column takes two thirds of the
                        // row.
                        foreach (float w in s.Largeurs)
                            cd.RelativeColumn(w);
                    });
                    t.Header(h =>
                    {
                        for (int i = 0; i < s.EnTetes.Count; i++)
                        {
                            IContainer c = h.Cell().Background("#F2EDE6").Padding(4);
                            (s.Nombres.Contains(i) ? c.AlignRight() : c).Text(s.EnTetes[i]).SemiBold();
                        }
                    });
                    for (int r = 0; r < s.Lignes.Count; r++)
                    {
                        // A null Grasses means no bold rows.
                        bool gras = s.Grasses?.Contains(r) == true;
                        string[] ligne = s.Lignes[r];
                        for (int i = 0; i < ligne.Length; i++)
                        {
                            IContainer c = t.Cell().BorderBottom(0.5f).BorderColor("#EEEEEE").Padding(4);
                            TextBlockDescriptor texte = (s.Nombres.Contains(i) ? c.AlignRight() : c).Text(ligne[i]);
                            if (gras)
                                texte.SemiBold();
                            // Red is only used for bold cells in a number column whose text starts
                            // with '-'. Negatives in ordinary rows stay in the default colour.
                            if (gras && s.Nombres.Contains(i) && ligne[i].StartsWith('-'))
                                texte.FontColor("#C42B1C");
                        }
                    }
                });
            }

            if (s.Totaux.Count > 0)
                DocumentPdf.Totaux(col, s.Totaux, s.TotalRouge);
            foreach (string n in s.Notes)
            {
                // When there are totals, notes sit right-aligned in grey under them. Otherwise
                // they flow as plain text.
                if (s.Totaux.Count > 0)
                    col.Item().AlignRight().Text(n).FontColor("#666666");
                else
                    col.Item().Text(n);
            }
        });
    }
}

public static class FichesJson
{
    private static readonly (Type Type, string Nom)[] Envoyees =
    [
        (typeof(Ligne), nameof(Ligne.Photos)),
        (typeof(Models.Document), nameof(Models.Document.PhotosLues)),
    ];

    public static readonly JsonSerializerOptions Options = new()
    {
        Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter(), new TotalJson() },
        TypeInfoResolver = new System.Text.Json.Serialization.Metadata.DefaultJsonTypeInfoResolver
        {
            Modifiers = { Reintegrer },
        },
    };

    /// <summary>
    /// For each listed type and property name, the default metadata is replaced by one whose getter
    /// and setter go through reflection. That way the property is written and read whatever the
    /// default resolver decided for it.
    /// </summary>
    private static void Reintegrer(System.Text.Json.Serialization.Metadata.JsonTypeInfo info)
    {
        foreach ((Type type, string nom) in Envoyees.Where(e => e.Type == info.Type))
        {
            // The '!' relies on every name in Envoyees being a public property of its type. A
            // rename there fails here at run time.
            System.Reflection.PropertyInfo prop = type.GetProperty(nom)!;
            var ancienne = info.Properties.FirstOrDefault(x => x.Name == nom);
            if (ancienne != null)
                info.Properties.Remove(ancienne);
            var p = info.CreateJsonPropertyInfo(prop.PropertyType, nom);
            p.Get = prop.GetValue;
            p.Set = prop.SetValue;
            info.Properties.Add(p);
        }
    }

    /// <summary>Un tuple ne se lit pas tel quel par System.Text.Json (Item1, Item2...).</summary>
    private sealed class TotalJson : System.Text.Json.Serialization.JsonConverter<(string Libelle, string Valeur, bool Gras)>
    {
        public override (string, string, bool) Read(ref System.Text.Json.Utf8JsonReader r, Type t, JsonSerializerOptions o)
        {
            var n = System.Text.Json.Nodes.JsonNode.Parse(ref r)!;
            // All three keys are required. A missing Libelle, Valeur or Gras makes the read throw.
            return (n["Libelle"]!.GetValue<string>(), n["Valeur"]!.GetValue<string>(), n["Gras"]!.GetValue<bool>());
        }
        public override void Write(System.Text.Json.Utf8JsonWriter w, (string Libelle, string Valeur, bool Gras) v, JsonSerializerOptions o)
        {
            w.WriteStartObject();
            w.WriteString("Libelle", v.Libelle);
            w.WriteString("Valeur", v.Valeur);
            w.WriteBoolean("Gras", v.Gras);
            w.WriteEndObject();
        }
    }

    /// <summary>
    /// The envelope stores the table name beside the data, so Lire can pick the concrete type to
    /// deserialize into.
    /// </summary>
    public static System.Text.Json.Nodes.JsonObject Ecrire(object fiche) => new()
    {
        ["table"] = Stockage.Table(fiche),
        ["fiche"] = System.Text.Json.JsonSerializer.SerializeToNode(fiche, fiche.GetType(), Options),
    };

    public static object Lire(System.Text.Json.Nodes.JsonObject enveloppe)
    {
        // A missing "table" key is passed on as an empty name.
        Type type = Stockage.TypeDeTable(enveloppe["table"]?.GetValue<string>() ?? "");
        return enveloppe["fiche"]!.Deserialize(type, Options) ?? throw new ArgumentException("Fiche vide.");
    }
}

/// <summary>
/// Les filtres du haut de chaque liste, retenus d'une session à l'autre dans un seul fichier,
/// dans le dossier des réglages (Plateforme.DossierReglages).
/// </summary>
public static class FiltresRetenus
{
    private static string fichier = Path.Combine(Plateforme.DossierReglages, "filtres.json");

    /// <summary>
    /// Les valeurs par vue, chargées une fois au premier accès, puis maintenues en mémoire
    /// et réécrites à chaque changement. Remises à zéro quand <see cref="Fichier"/> change.
    /// </summary>
    private static Dictionary<string, System.Text.Json.JsonElement>? valeurs;

    public static string Fichier
    {
        get => fichier;
        set
        {
            // Clearing the cache makes the next access reload from the new file.
            fichier = value;
            valeurs = null;
        }
    }

    /// <summary>
    /// The file is read once, on first access. Later changes go only through this dictionary.
    /// </summary>
    private static Dictionary<string, System.Text.Json.JsonElement> Valeurs =>
        valeurs ??= Lire();

    /// <returns>Les valeurs au format <c>Vue.Filtre</c> → élément JSON ; vide si
    /// le fichier n'existe pas ou ne se lit pas.</returns>
    private static Dictionary<string, System.Text.Json.JsonElement> Lire()
    {
        try
        {
            return JsonSerializer.Deserialize<Dictionary<string, System.Text.Json.JsonElement>>(File.ReadAllText(Fichier))
                   ?? new Dictionary<string, System.Text.Json.JsonElement>();
        }
        catch
        {
            return new Dictionary<string, System.Text.Json.JsonElement>();
        }
    }

    /// <summary>
    /// S'accroche au ViewModel : remet ses filtres du haut comme on les avait laissés,
    /// puis réécrit ceux que l'on coche ensuite. Une valeur qui ne passe plus
    /// (diagramme supprimé, personne enlevé) laisse le filtre sur tout.
    /// </summary>
    public static void Suivre(DalsaLix.ViewModels.ViewModelBase vm)
    {
        // Filters that are named twice are only handled once.
        var noms = vm.Filtres.ToHashSet();
        if (noms.Count == 0)
            return;

        foreach (string nom in noms)
        {
            var prop = vm.GetType().GetProperty(nom);
            // Keys are CleFiltres + "." + property name. Unknown or read-only properties are
            // skipped.
            if (prop is null || !prop.CanWrite || !Valeurs.TryGetValue(vm.CleFiltres + "." + nom, out var element))
                continue;
            try
            {
                object? valeur = element.Deserialize(prop.PropertyType);
                // ComboBox.SelectedValue ne prend une chaîne que si elle figure dans la liste :
                // sans ça, un diagramme supprimé ferait apparaître un filtre vide.
                if (valeur is string v
                    && vm.GetType().GetProperty(nom + "s")?.GetValue(vm) is IEnumerable<string> liste
                    && !liste.Contains(v))
                    continue;
                // Restored values are set before the PropertyChanged handler is attached, so
                // restoring them does not rewrite the file.
                prop.SetValue(vm, valeur);
            }
            catch
            {
                // Valeur plus lisible (type changé dans le code) : on laisse le filtre sur tout.
            }
        }

        vm.PropertyChanged += (_, e) =>
        {
            // Only changes to the listed filter properties are stored.
            if (e.PropertyName is null || !noms.Contains(e.PropertyName))
                return;
            Valeurs[vm.CleFiltres + "." + e.PropertyName] =
                System.Text.Json.JsonSerializer.SerializeToElement(
                    vm.GetType().GetProperty(e.PropertyName)!.GetValue(vm));
            Ecrire();
        };
    }

    /// <summary>Réécrit tout le fichier : il est assez petit pour.</summary>
    private static void Ecrire()
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Fichier)!);
            // Every change rewrites all views' values, not only the view that changed.
            File.WriteAllText(Fichier, JsonSerializer.Serialize(Valeurs));
        }
        catch
        {
            // Sans conséquence : le choix ne survit qu'à cette session.
        }
    }
}
