using System.Text.Json;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.Threading;

namespace DalsaLix.Services;

/// <summary>
/// La disposition retenue des vues arrimées au shell : l'ordre et la largeur des colonnes de leurs
/// grilles, et les hauteurs des rangées qu'une vue laisse régler. Un fichier du dossier des
/// réglages, relu une fois puis réécrit à chaque changement.
/// </summary>
public static class PositionsFenetres
{
    private static readonly string Fichier = Path.Combine(Plateforme.DossierReglages, "positions.json");

    /// <summary>La place d'une colonne et sa largeur, quand l'utilisateur l'a fixée.</summary>
    public record Colonne(int Rang, double? Largeur);

    private sealed class Dispositions
    {
        /// <summary>Par vue, puis par grille (son nom, sinon son rang dans la vue) : ses colonnes.</summary>
        public Dictionary<string, Dictionary<string, List<Colonne>>> Vues { get; set; } = [];
        public Dictionary<string, List<double>> Hauteurs { get; set; } = [];
    }

    private static Dispositions? lues;

    private static Dispositions Lues => lues ??= Lire();

    private static Dispositions Lire()
    {
        try { return JsonSerializer.Deserialize<Dispositions>(File.ReadAllText(Fichier)) ?? new(); }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or JsonException) { return new(); }
    }

    private static void Ecrire()
    {
        try { File.WriteAllText(Fichier, JsonSerializer.Serialize(Lues)); }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException) { }
    }

    /// <summary>Les grilles de la vue, chacune avec sa clé.</summary>
    private static IEnumerable<(string Cle, DataGrid Grille)> Grilles(Control vue)
        => vue.GetLogicalDescendants().OfType<DataGrid>()
            .Select((g, i) => (string.IsNullOrEmpty(g.Name) ? i.ToString() : g.Name, g)).DistinctBy(x => x.Item1);

    /// <summary>
    /// Remet sur les grilles de la vue les colonnes retenues, une fois la vue posée. Une grille dont
    /// les colonnes ont changé depuis garde les siennes.
    /// </summary>
    public static void SuivreVue(Control vue, string cle)
    {
        if (!Lues.Vues.TryGetValue(cle, out var retenues)) return;
        Dispatcher.UIThread.Post(() =>
        {
            foreach (var (nom, grille) in Grilles(vue))
            {
                if (!retenues.TryGetValue(nom, out var colonnes) || colonnes.Count != grille.Columns.Count) continue;
                // Posées dans l'ordre des places : chaque place prise décale celles qui suivent.
                foreach (var (colonne, retenue) in grille.Columns.Zip(colonnes).OrderBy(x => x.Second.Rang).ToList())
                {
                    colonne.DisplayIndex = retenue.Rang;
                    if (retenue.Largeur is { } largeur) colonne.Width = new DataGridLength(largeur);
                }
            }
        }, DispatcherPriority.Loaded);
    }

    /// <summary>Retient l'ordre des colonnes et les largeurs fixées des grilles de la vue.</summary>
    public static void RetenirVue(Control vue, string cle)
    {
        var grilles = Grilles(vue).ToDictionary(x => x.Cle, x => x.Grille.Columns
            .Select(c => new Colonne(c.DisplayIndex, c.Width.IsAbsolute ? c.Width.Value : null)).ToList());
        if (grilles.Count == 0) return;
        // Les grilles absentes cette fois (un onglet jamais ouvert) gardent ce qu'elles avaient.
        var retenues = Lues.Vues.TryGetValue(cle, out var avant) ? avant : Lues.Vues[cle] = [];
        foreach (var (nom, colonnes) in grilles) retenues[nom] = colonnes;
        Ecrire();
    }

    /// <summary>Les hauteurs retenues des rangées réglables d'une vue ; null s'il n'y en a pas.</summary>
    public static IReadOnlyList<double>? Hauteurs(string cle) => Lues.Hauteurs.GetValueOrDefault(cle);

    public static void RetenirHauteurs(string cle, IReadOnlyList<double> hauteurs)
    {
        Lues.Hauteurs[cle] = [.. hauteurs];
        Ecrire();
    }
}
