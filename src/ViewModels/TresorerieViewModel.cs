/*
 * Recomputes and shows a table of expected amounts per period. Rafraichir builds a Tableau from
 * Tresorerie.Calculer using the current sources, the scenarios whose boxes are ticked and the two
 * remembered options. It then derives the banner and low-point texts and re-applies the cell last
 * chosen for the detail list. The coches set, choisie, Appliques and Imprimes persist between
 * calls so later refreshes, the PDF and the printout use the same scenarios. Ticking a scenario,
 * toggling an option, recording a balance or adding a hypothesis all end in Rafraichir.
 */
using System.Globalization;
using System.IO;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;
using static DalsaLix.Services.Tresorerie;

namespace DalsaLix.ViewModels;

public partial class TresorerieViewModel : ViewModelBase
{
    /// <summary>
    /// Two decimals with the current culture's grouping, then the euro sign; under en-US, 1234.5
    /// gives "1,234.50 €".
    /// </summary>
    private static string Euro(decimal m) => m.ToString("N2", CultureInfo.CurrentCulture) + " €";

    [ObservableProperty]
    public partial Tableau? Tableau { get; set; }

    [ObservableProperty]
    public partial string Bandeau { get; set; } = "";

    [ObservableProperty]
    public partial string PointBas { get; set; } = "";

    [ObservableProperty]
    public partial bool PointBasNegatif { get; set; }

    [ObservableProperty]
    public partial string PointBasReel { get; set; } = "";

    [ObservableProperty]
    public partial bool PointBasReelNegatif { get; set; }

    [ObservableProperty]
    public partial List<MouvementPrevu> Detail { get; set; } = [];

    [ObservableProperty]
    public partial decimal? SoldeSaisi { get; set; }

    [ObservableProperty]
    public partial DateTime? DateSoldeSaisi { get; set; } = DateTime.Today;

    [RelayCommand]
    private async Task NoterSolde()
    {
        // Nothing happens when no amount is typed or when PeutEcrire is false.
        if (SoldeSaisi is not { } solde || !PeutEcrire)
        {
            return;
        }
        // Only the date part is kept, and a cleared date falls back to today.
        DateTime date = (DateSoldeSaisi ?? DateTime.Today).Date;
        // A future date is refused with a message and nothing is stored.
        if (date > DateTime.Today)
        {
            await Fenetres.Informer(T.Tre_SoldeFutur);
            return;
        }
        Donnees.NoterSoldeSaisi(solde, date);
        // Inputs are reset after storing so the next entry starts blank and dated today, then the
        // table is recomputed.
        SoldeSaisi = null;
        DateSoldeSaisi = DateTime.Today;
        Rafraichir();
    }

    [ObservableProperty]
    public partial string TitreDetail { get; set; } = "";

    /// <summary>
    /// Option marker files sit in the same folder as the language preferences file.
    /// </summary>
    private static string Fichier(string nom) => Path.Combine(Path.GetDirectoryName(PreferencesLangue.Fichier)!, nom);

    /// <summary>
    /// An option is remembered by the mere presence of an empty file: ticking writes it, unticking
    /// deletes it. IO and access errors are ignored, so the option simply stays unremembered.
    /// </summary>
    private static void Retenir(string nom, bool coche)
    {
        try
        {
            if (!coche)
            {
                File.Delete(Fichier(nom));
                return;
            }
            // The folder is created first because WriteAllText fails when it is missing.
            Directory.CreateDirectory(Path.GetDirectoryName(Fichier(nom))!);
            File.WriteAllText(Fichier(nom), "");
        }
        catch (Exception erreur) when (erreur is IOException or UnauthorizedAccessException) { }
    }

    /// <summary>
    /// Initial values come from the marker files when the view model is built.
    /// </summary>
    [ObservableProperty]
    public partial bool MoisSeulement { get; set; } = File.Exists(Fichier("tresorerie-mois"));

    [ObservableProperty]
    public partial bool SansPonderes { get; set; } = File.Exists(Fichier("tresorerie-sans-ponderes"));

    partial void OnMoisSeulementChanged(bool value)
    {
        Retenir("tresorerie-mois", value);
        // Changing this option changes the period columns, so the chosen cell is dropped instead
        // of being re-applied to a different column.
        choisie = null;
        Rafraichir();
    }

    partial void OnSansPonderesChanged(bool value)
    {
        Retenir("tresorerie-sans-ponderes", value);
        Rafraichir();
    }

    public override string Titre => T.Tre_Titre;

    /// <summary>
    /// Ids of ticked scenarios. This set outlives rebuilds of ChoixScenarios and is pruned in
    /// Rafraichir.
    /// </summary>
    private readonly HashSet<int> coches = [];

    [ObservableProperty]
    public partial List<ChoixScenario> ChoixScenarios { get; set; } = [];

    /// <summary>
    /// Comma-separated names of the scenarios applied at the last refresh, used by the printout. An
    /// empty string means none.
    /// </summary>
    private string Imprimes = "";

    /// <summary>
    /// Scenarios applied at the last refresh, reused by Pdf.
    /// </summary>
    private List<Scenario> Appliques = [];

    /// <summary>Case cochée ou décochée dans la liste des scénarios : la trésorerie se recalcule tout de suite.</summary>
    private void CocheChange()
    {
        // The set is rebuilt from every row rather than toggling a single id.
        coches.Clear();
        coches.UnionWith(ChoixScenarios.Where(c => c.Coche).Select(c => c.Scenario.Id));
        Rafraichir();
    }

    [RelayCommand]
    private static void OuvrirScenarios() => Fenetres.Afficher(new ScenariosViewModel());

    public static Sources Sources(bool sansPonderes = false) => Tresorerie.SourcesActuelles(sansPonderes);

    public override void Rafraichir()
    {
        DateTime aujourdhui = DateTime.Today;
        // Sorting by name keeps the checkbox list in a stable order.
        List<Scenario> tous = [.. Donnees.Scenarios.OrderBy(x => x.Nom)];
        // Écarte les cases mémorisées qui ne désignent plus rien.
        coches.IntersectWith(tous.Select(x => x.Id));
        // Rows are rebuilt only when the scenario objects or their names differ from the current
        // rows, so unchanged rows keep their objects.
        if (!ChoixScenarios.Select(m => (m.Scenario, m.Nom)).SequenceEqual(tous.Select(x => (x, x.Nom))))
        {
            // Each new row starts ticked according to coches and calls CocheChange when toggled.
            ChoixScenarios = [.. tous.Select(x => new ChoixScenario(x, coches.Contains(x.Id), CocheChange))];
        }
        List<Scenario> applique = [.. tous.Where(x => coches.Contains(x.Id))];
        Tableau tableau = Tresorerie.Calculer(Sources(SansPonderes), aujourdhui, applique, MoisSeulement);
        // A statement more than seven days old is flagged. With today the 20th, one dated the 12th
        // is flagged but one dated the 13th is not.
        Bandeau = tableau.DateSolde is { } date
            ? Langues.F(T.Tre_SoldeAu, Impression.Date(date), Euro(tableau.SoldeDepart))
                + (date < aujourdhui.AddDays(-7) ? " — " + T.Tre_ReleveAncien : "")
            : T.Tre_AucunReleve;
        // Simulated wording is used when scenarios are applied, and only then is the real low
        // point shown beside it.
        PointBas = Langues.F(applique.Count == 0 ? T.Tre_PointBas : T.Tre_PointBasSimule, Euro(tableau.PointBas), tableau.PeriodePointBas.Titre);
        PointBasReel = applique.Count == 0 ? "" : Langues.F(T.Tre_PointBasReel,
            Euro(tableau.PointBasReel), tableau.PeriodePointBasReel.Titre);
        PointBasReelNegatif = applique.Count > 0 && tableau.PointBasReel < 0;
        Appliques = applique;
        Imprimes = string.Join(", ", applique.Select(x => x.Nom));
        PointBasNegatif = tableau.PointBas < 0;
        Tableau = tableau;
        // The last choice is re-applied only if a line with the same name still exists and its
        // period index is in range. A null period counts as 0, so it passes whenever there is at
        // least one period.
        if (choisie is var (nom, periode)
            && tableau.Lignes.FirstOrDefault(l => l.Nom == nom) is { } ligne
            && (periode ?? 0) < tableau.Periodes.Count)
        {
            Choisir(ligne, periode);
        }
        else
        {
            Detail = [];
            TitreDetail = T.Tre_ChoisirCase;
        }
        base.Rafraichir();
    }

    /// <summary>
    /// Line name and period index of the last detail shown; a null index means the whole span.
    /// </summary>
    private (string, int?)? choisie;

    /// <summary>Affiche l'origine des montants d'une ligne : toute la période si aucune n'est choisie.</summary>
    public void Choisir(LigneTresorerie ligne, int? periode)
    {
        if (Tableau is not { } tableau)
        {
            return;
        }
        choisie = (ligne.Nom, periode);
        // With no period index, a period is built from the first start to the last end with an
        // empty title; this needs at least one period.
        Periode p = periode is { } i ? tableau.Periodes[i]
            : new Periode(tableau.Periodes[0].Du, tableau.Periodes[^1].Au, "");
        // A line without a filter shows every movement in the range.
        Func<MouvementPrevu, bool> filtre = ligne.Filtre ?? (_ => true);
        Detail = [.. tableau.Mouvements.Where(m => m.Date >= p.Du && m.Date <= p.Au && filtre(m))];
        // Empty parts are dropped, so the whole-span title has no blank segment.
        TitreDetail = string.Join(" — ", new[] { ligne.Nom, p.Titre,
            Euro(Detail.Sum(m => m.Montant)) }.Where(x => x != ""));
    }

    public (byte[] Fichier, bool SansLogo) Pdf()
    {
        // Uses the scenarios of the last refresh, and passes true where the screen passes
        // MoisSeulement.
        Tableau tableau = Tresorerie.Calculer(Sources(SansPonderes), DateTime.Today, Appliques, true);
        return FichePdf.Generer(TresoreriePdf.De(tableau, Appliques.Select(x => x.Nom).ToList()));
    }

    [RelayCommand]
    private async Task GenererPdf()
    {
        (byte[] fichier, bool sansLogo) = Pdf();
        // Each generation gets a fresh temporary folder, so the same dated name never overwrites
        // an earlier copy.
        string dossier = Directory.CreateTempSubdirectory("DalsaLix-pdf").FullName;
        string chemin = Path.Combine(dossier, NomPdf);
        await File.WriteAllBytesAsync(chemin, fichier);
        Plateforme.OuvrirFichier(chemin);
        if (sansLogo)
        {
            await Fenetres.Informer(T.Doc_LogoIgnore);
        }
    }

    private string NomPdf
    {
        get
        {
            // Splitting on invalid file-name characters and joining the pieces removes those
            // characters.
            string nom = string.Concat($"{Langues.Texte("Tre_TitrePdf", Langues.Courante)} {DateTime.Today:yyyy-MM-dd}".Split(Path.GetInvalidFileNameChars()));
            return nom + ".pdf";
        }
    }

    [RelayCommand]
    private async Task EnvoyerPdf()
    {
        // Stops silently when SmtpPret returns false.
        if (!await EnvoiPdf.SmtpPret())
        {
            return;
        }
        Responsable? moi = EnvoiPdf.Moi;
        if (moi is null)
        {
            await Fenetres.Informer(T.Env_SansMoi);
            return;
        }
        (byte[] fichier, _) = Pdf();
        // A confirmation is shown only when ParEmail returns a non-null recipient list.
        if (await EnvoiPdf.ParEmail(PourEmail(moi), fichier) is { } envoyes)
        {
            await Fenetres.Informer(Langues.F(T.Env_Envoye, string.Join(", ", envoyes)));
        }
    }

    internal EnvoiPdfViewModel PourEmail(Responsable moi)
    {
        // The title and body use the current language, but the date is always dd/MM/yyyy.
        string titre = Langues.Texte("Tre_TitrePdf", Langues.Courante), date = DateTime.Today.ToString("dd/MM/yyyy"),
            societe = Donnees.Societe.Nom;
        // In the body template, placeholder 0 is the date, 1 the signature and 2 the company name.
        return new(titre, NomPdf, moi, "", $"{titre} {date} — {societe}",
            string.Format(Langues.Texte("Env_CorpsTresorerie", Langues.Courante),
                date, moi.SignatureEmail, societe));
    }

    /// <summary>Ce qu'une case du tableau permet d'essayer : décaler une échéance quand il y a
    /// une date dessus, et pour une affaire aussi essayer qu'elle soit gagnée ou perdue.</summary>
    public static List<(string Libelle, TypeHypothese Type)> ActionsSimulation(MouvementPrevu m)
    {
        // The affair comes either from the element itself or from the quote document that carries
        // it.
        Affaire? affaire = m.Element switch
        {
            Affaire a => a,
            Document { Type: TypeDocument.Devis } d => d.Affaire,
            _ => null,
        };
        // Without an affair, only documents and orders can be shifted. With one, shifting is
        // offered only for documents, and "won" only if the affair is not yet won and its
        // percentage is above zero. "Lost" and "other start" are always offered, so an unwon
        // affair at 0% gets just those two.
        return affaire is null
            ? (m.Element is Document or Commande ? [(T.Sim_DecalerPoints, TypeHypothese.Decaler)] : [])
            : [.. (m.Element is Document ? new[] { (T.Sim_DecalerPoints, TypeHypothese.Decaler) } : []),
                .. (!affaire.Gagnee && affaire.PourcentageReussite > 0 ? new[] { (T.Sim_TDevisGagne, TypeHypothese.DevisGagne) } : []),
                (T.Sim_TDevisPerdu, TypeHypothese.DevisPerdu),
                (T.Sim_AutreDebutPoints, TypeHypothese.AutreDebut)];
    }

    /// <summary>Demande l'hypothèse et la range aussitôt dans un scénario via <see cref="Ajouter"/>.</summary>
    public async Task Simuler(MouvementPrevu m, TypeHypothese type)
    {
        // Sources are taken with weighted items included, whatever the screen option.
        AjoutHypotheseViewModel ajout = new(m, type, Sources());
        if (await Fenetres.AjouterHypothese(ajout))
        {
            Ajouter(ajout);
        }
    }

    /// <summary>Ajoute l'hypothèse au scénario choisi (ou à un nouveau) et coche ce scénario dans la trésorerie
    /// simulée. Faux si rien ne s'écrit : le scénario créé est retiré de la liste.</summary>
    public bool Ajouter(AjoutHypotheseViewModel a)
    {
        // A null Scenario in the choice means a new scenario is wanted.
        bool nouveau = a.Choisi.Scenario is null;
        Scenario scenario = a.Choisi.Scenario ?? Donnees.NouveauScenario();
        if (nouveau)
        {
            // A blank name falls back to the hypothesis label.
            scenario.Nom = a.NomNouveau.Trim() is { Length: > 0 } n ? n : a.Hypothese.Libelle;
        }
        scenario.Hypotheses.Add(a.Hypothese);
        // If saving fails, the hypothesis is taken back out, and a new scenario is removed from
        // the list.
        if (!Donnees.Enregistrer(scenario))
        {
            scenario.Hypotheses.Remove(a.Hypothese);
            if (nouveau)
            {
                Donnees.Scenarios.Remove(scenario);
            }
            return false;
        }
        // The saved scenario is ticked, and clearing ChoixScenarios forces its row to be rebuilt
        // as ticked.
        coches.Add(scenario.Id);
        ChoixScenarios = [];
        Rafraichir();
        return true;
    }

    /// <summary>
    /// With no table the printout is empty. Otherwise it shows the title, banner, an optional
    /// scenario line and a table whose first header cell is blank. Zero amounts print blank, others
    /// have no decimals, and total lines are bold.
    /// </summary>
    protected override string HtmlImpression() => Tableau is { } t
        ? $"<h1>{Titre}</h1><p class=discret>{Impression.E(Bandeau)} · {Impression.E(PointBas + PointBasReel)}</p>"
            + (Imprimes == "" ? "" : "<p>" + Impression.E(Langues.F(T.Tre_ScenariosImprimes, Imprimes)) + "</p>")
            + Impression.Tableau([.. new[] { "" }.Concat(t.Periodes.Select(p => p.Titre))],
                [.. t.Lignes.Select(l => new[] { l.EstTotal ? "<b>" + Impression.E(l.Nom) + "</b>" : Impression.E(l.Nom) }
                    .Concat(l.Montants.Select(m => m == 0 ? "" : m.ToString("N0"))).ToArray())])
        : "";

    public partial class ChoixScenario(Scenario scenario, bool coche, Action change) : ObservableObject
    {
        public Scenario Scenario { get; } = scenario;

        public string Nom => Scenario.Nom;

        [ObservableProperty]
        public partial bool Coche { get; set; } = coche;

        partial void OnCocheChanged(bool value) => change();
    }
}
