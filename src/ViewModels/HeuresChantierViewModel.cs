using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels;

/// <summary>
/// Les heures d'un chantier, montrées un jour à la fois ou toutes ensemble.
/// </summary>
public partial class HeuresChantierViewModel(Chantier chantier) : ObservableObject
{
    public Chantier Chantier { get; } = chantier;

    [ObservableProperty] public partial DateTime? Jour { get; set; } = DateTime.Today;
    [ObservableProperty] public partial bool ToutAfficher { get; set; }
    [ObservableProperty] public partial List<HeuresChantier> Lignes { get; set; } = [];
    /// <summary>
    /// Les salariés disponibles le jour affiché, plus celui qu'une ligne peut garder alors qu'il ne l'est plus.
    /// </summary>
    [ObservableProperty] public partial List<Salarie> Salaries { get; set; } = [];
    [ObservableProperty] public partial HeuresChantier? LigneSelectionnee { get; set; }
    [ObservableProperty] public partial CalculsHeures.Totaux TotalJour { get; set; } = new(0, 0, 0);
    [ObservableProperty] public partial CalculsHeures.Totaux TotalChantier { get; set; } = new(0, 0, 0);
    [ObservableProperty] public partial int Nombre { get; set; }

    /// <summary>
    /// De quoi reconnaître les lignes dont on a soi-même changé quelque chose : la version et le contenu de chaque ligne telle qu'elle a été lue ou enregistrée.
    /// </summary>
    readonly Dictionary<HeuresChantier, (int Version, string Photo)> photos = new(ReferenceEqualityComparer.Instance);

    static string Json(HeuresChantier h) => JsonSerializer.Serialize(h);

    DateTime JourChoisi => (Jour ?? DateTime.Today).Date;

    /// <summary>
    /// Les heures de ce chantier seul, celles d'un même ouvrier sur un autre chantier n'y figurent pas.
    /// </summary>
    IEnumerable<HeuresChantier> DuChantier => Donnees.Heures.Where(H => H.ChantierId == Chantier.Id);

    [RelayCommand]
    void JourPrecedent() => Jour = JourChoisi.AddDays(-1);

    [RelayCommand]
    void JourSuivant() => Jour = JourChoisi.AddDays(1);

    /// <summary>
    /// Reprend la photo des lignes dont la version a changé, puis les lignes et les salariés affichés.
    /// </summary>
    public void Rafraichir()
    {
        // Only lines already saved (Version > 0) get a photo. An existing photo is kept while the
        // version is unchanged, so local edits are still measured against it.
        foreach (var H in DuChantier.Where(H => H.Version > 0 && (!photos.TryGetValue(H, out var p) || p.Version != H.Version)))
            photos[H] = (H.Version, Json(H));

        Donnees.SuivreTauxDesSalaries(DuChantier);

        // In day view, a line with no date never matches the chosen day and is not shown.
        Lignes = ToutAfficher ? DuChantier.OrderBy(H => H.Date).ThenBy(H => H.NomSalarie).ToList() : [.. DuChantier.Where(H => H.Date?.Date == JourChoisi).OrderBy(H => H.Id)];
        var disponibles = Conges.SalariesDisponibles(Donnees.Salaries, Donnees.Absences, JourChoisi);
        // The employee of an existing line is added even if no longer available that day, so the
        // line can still show them. Except keeps anyone from appearing twice.
        Salaries = [.. disponibles.Concat(Lignes.Select(H => Donnees.Salarie(H.SalarieId)).OfType<Salarie>().Except(disponibles)).OrderBy(S => S.Nom)];
        RafraichirTotaux();
    }

    void RafraichirTotaux()
    {
        // The day total covers this site only. The 24-hour check in Enregistrees counts every
        // site.
        TotalJour = CalculsHeures.Total(DuChantier.Where(H => H.Date?.Date == JourChoisi));
        TotalChantier = CalculsHeures.Total(DuChantier);
        Nombre = DuChantier.Count();
    }

    /// <summary>
    /// Ajoute une ligne à la date affichée, si le chantier est enregistré et ouvert.
    /// </summary>
    [RelayCommand]
    async Task AjouterLigne()
    {
        if (Donnees.EstNeuve(Chantier))
        {
            await Fenetres.Informer(T.ChVM_Enregistrez);
            return;
        }
        if (!Chantier.Ouvert)
        {
            await Fenetres.Informer(Langues.F(T.Inc_HeuresChantierFerme, Chantier));
            return;
        }

        // Switching back to day view makes the new line visible. The property change already
        // triggers a refresh before the line exists.
        if (ToutAfficher)
            ToutAfficher = false;

        var H = Donnees.NouvellesHeures(Chantier.Id, JourChoisi);

        // A second refresh is needed so the list contains the new line before it is selected.
        Rafraichir();
        LigneSelectionnee = H;
    }

    static bool Vide(HeuresChantier H) => H.SalarieId == 0 && H.Heures == 0;

    /// <summary>
    /// Ce qui sera envoyé : les lignes neuves qui ne sont pas vides, et celles dont on a changé quelque chose depuis leur photo.
    /// </summary>
    public List<HeuresChantier> AEnregistrer => [.. DuChantier.Where(H => Donnees.EstNeuve(H) ? !Vide(H) : photos.TryGetValue(H, out var p) && p.Version == H.Version && p.Photo != Json(H))];

    /// <summary>
    /// Un message qui dit lesquelles corriger.
    /// </summary>
    public string? Probleme()
    {
        var problemes = AEnregistrer.Select(h => new { H = h, Raison = Donnees.Incomplet(h) }).Where(x => x.Raison != null).OrderBy(x => x.H.Date).Select(x => Langues.F(T.Heu_LigneACorriger, Impression.Date(x.H.Date), x.H.NomSalarie == "" ? "?" : x.H.NomSalarie, x.H.Heures, x.Raison)).ToList();

        return problemes.Count != 0 ? T.Heu_LignesACorriger + string.Concat(problemes.Select(e => "\n• " + e)) : null;
    }

    /// <summary>
    /// Après l'enregistrement, reprend la photo des lignes parties et signale les jours de plus de 24 heures.
    /// </summary>
    public void Enregistrees(IEnumerable<HeuresChantier> lignes)
    {
        var avertissements = new List<string>();

        foreach (var H in lignes)
        {
            photos[H] = (H.Version, Json(H));

            // The daily total comes from all hours, so work on other sites counts toward the 24
            // hours.
            if (H.Date is { } date && CalculsHeures.HeuresDuJour(H.SalarieId, date, Donnees.Heures) is var total && total > 24)
                avertissements.Add(Langues.F(T.Heu_Plus24, H.NomSalarie, Impression.Date(date), total));
        }

        RafraichirTotaux();

        if (avertissements.Count > 0)
            _ = Fenetres.Informer(string.Join("\n", avertissements.Distinct()));
    }

    /// <summary>
    /// On retire les lignes neuves, on remet les autres telles qu'elles étaient.
    /// </summary>
    public void Abandonner()
    {
        // ToList is needed because Abandonner changes the collection being enumerated.
        foreach (var H in DuChantier.Where(Donnees.EstNeuve).ToList())
            Donnees.Abandonner(H);

        // This runs after new lines are removed, so every remaining line here has a photo to
        // restore from.
        foreach (var H in AEnregistrer)
            Donnees.Recopier(JsonSerializer.Deserialize<HeuresChantier>(photos[H].Photo)!, H);

        Rafraichir();
    }

    public void LigneQuittee() => RafraichirTotaux();

    /// <summary>
    /// Retire les lignes neuves restées vides, sans rien créer côté serveur.
    /// </summary>
    public void AbandonnerVides()
    {
        foreach (var H in DuChantier.Where(H => Donnees.EstNeuve(H) && Vide(H)).ToList())
            Donnees.Abandonner(H);
    }

    /// <summary>
    /// Empty new lines are dropped before the view moves, so they do not linger on a day no longer
    /// shown.
    /// </summary>
    partial void OnJourChanged(DateTime? value) { AbandonnerVides(); Rafraichir(); }
    partial void OnToutAfficherChanged(bool value) { AbandonnerVides(); Rafraichir(); }
}
