/*
 * Builds the payslip form in code. A status bar sits at the top, the payslip totals sit at the
 * foot, and a MenuListe in the middle holds group headers and tabs for the payslip fields, notes,
 * payments grid and PDF list. Small helpers turn translation keys into fixed labels, bind text
 * blocks by path, make amount fields that commit on focus loss, and wire icon buttons to commands
 * named as binding paths. Every binding is a path resolved against the DataContext, so the paths
 * must match the view model's properties.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using DalsaLix.Services;
using static DalsaLix.Services.CalculsHeures;
using DalsaLix.ViewModels;
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.Views;

// ════════════════════════════════════════════════════════════════════════
//  BulletinVue
//  Fiche d'un bulletin de salaire — STRUCTURE EN ONGLETS (Notes /
//  Documents liés), grille des paiements dans un cadre, journal PDF et
//  carte de CONTRÔLE DES HEURES.
// ════════════════════════════════════════════════════════════════════════
public partial class BulletinVue : FicheVue
{
    /// <summary>
    /// The translation is read once, when the control is built, so labels made with it do not
    /// follow a later language change.
    /// </summary>
    private static string Tr(string cle) => (string)new T(cle).ProvideValue(null!);

    private object? Ressource(string cle)
    {
        // The control's own resource tree is searched first, then the application's; a key found
        // in neither gives null.
        if (this.TryFindResource(cle, out var valeur))
            return valeur;
        // A null Application.Current also ends in null here instead of throwing.
        return Application.Current is { } app && app.TryFindResource(cle, out valeur) ? valeur : null;
    }

    private static TextBlock Texte(string cle, string? classe = null)
    {
        // The optional class lets a style named in the code, such as "fort", "libelle" or "aide",
        // apply to the label.
        var texte = new TextBlock { Text = Tr(cle) };
        if (classe != null)
            texte.Classes.Add(classe);
        return texte;
    }

    private static TextBlock TexteLie(string chemin, string? format = null)
    {
        var texte = new TextBlock();
        // With a format, the translated text is the pattern. For example, Tr("Bul_NetMontant")
        // wraps the value of Bulletin.NetAPayer.
        texte.Bind(TextBlock.TextProperty, new Binding(chemin) { StringFormat = format });
        return texte;
    }

    private static NumericUpDown Montant(string chemin)
    {
        // Minimum 0 keeps amounts non-negative, and N2 shows two decimals.
        var champ = new NumericUpDown { FormatString = "N2", Increment = 1m, Minimum = 0m };
        // The source is written only when the field loses focus, not on each keystroke.
        champ.Bind(NumericUpDown.ValueProperty, new Binding(chemin)
        {
            UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            Converter = VideEnZero.Instance,
        });
        return champ;
    }

    /// <summary>
    /// The command is given as a binding path, not an object, so a misspelt name gives a button
    /// with no command instead of an error here.
    /// </summary>
    private Button BoutonIcone(string commande, string cleInfobulle, string cleNom, string icone)
    {
        var bouton = new Button();
        bouton.Classes.Add("icone");
        bouton.Bind(Button.CommandProperty, new Binding(commande));
        // Tooltip and accessible name take separate keys and may differ, as with Doc_OuvrirPdf and
        // Doc_OuvrirLePdf.
        ToolTip.SetTip(bouton, Tr(cleInfobulle));
        AutomationProperties.SetName(bouton, Tr(cleNom));
        // A missing or non-geometry resource leaves the icon empty instead of throwing.
        bouton.Content = new PathIcon { Data = Ressource(icone) as Geometry };
        return bouton;
    }

    /// <summary>
    /// The label goes in column 0 and the value in column 1, aligned right; the row must exist in
    /// the grid's RowDefinitions.
    /// </summary>
    private static void LigneControle(Grid grille, int ligne, string cle, string chemin, string format, bool fort = false)
    {
        // With fort set, the label and the value both get the "fort" class.
        var libelle = Texte(cle, fort ? "fort" : null);
        Grid.SetRow(libelle, ligne);
        // The label sits in an Auto column, so this right margin is the only gap before the value.
        libelle.Margin = new Thickness(0, 0, 24, 0);
        grille.Children.Add(libelle);

        var valeur = TexteLie(chemin, format);
        if (fort)
            valeur.Classes.Add("fort");
        Grid.SetRow(valeur, ligne);
        Grid.SetColumn(valeur, 1);
        // Right alignment lines the amounts up in the card's fixed 140-wide value column.
        valeur.HorizontalAlignment = HorizontalAlignment.Right;
        grille.Children.Add(valeur);
    }

    /// <summary>
    /// The menu opens on index 1 because item 0 is the GroupeMenu header, not a tab.
    /// </summary>
    private void InitializeComponent()
    {
        FenetreLargeur = 720;
        FenetreHauteur = 700;

        var barreActions = new BarreActionsFiche();
        barreActions.SetValue(BarreActions.InfobulleNouveauProperty, Tr("Tiers_NouveauSelonOnglet"));
        Actions = barreActions;

        var racine = new DockPanel();
        Content = racine;

        // Barre d'état : progression + message
        var barre = new StackPanel();
        barre.Classes.Add("barre");
        DockPanel.SetDock(barre, Dock.Top);
        var progression = new ProgressBar { IsIndeterminate = true, Width = 80, VerticalAlignment = VerticalAlignment.Center };
        progression.Bind(Visual.IsVisibleProperty, new Binding("EnCours"));
        barre.Children.Add(progression);
        var statut = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Opacity = 0.7 };
        statut.Bind(TextBlock.TextProperty, new Binding("Etat"));
        barre.Children.Add(statut);
        racine.Children.Add(barre);

        // Totaux en pied
        var totaux = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 24,
            Margin = new Thickness(16, 0, 16, 12),
            HorizontalAlignment = HorizontalAlignment.Right,
        };
        DockPanel.SetDock(totaux, Dock.Bottom);
        totaux.Children.Add(TexteLie("Bulletin.CoutTotal", Tr("Bul_CoutTotalMontant")));
        var net = TexteLie("Bulletin.NetAPayer", Tr("Bul_NetMontant"));
        net.Classes.Add("gras");
        totaux.Children.Add(net);
        var reste = TexteLie("Bulletin.Reste", Tr("Sal_ResteAPayer"));
        reste.Classes.Add("gras");
        totaux.Children.Add(reste);
        racine.Children.Add(totaux);

        var menu = new MenuListe { SelectedIndex = 1 };
        racine.Children.Add(menu);

        menu.Items.Add(new GroupeMenu { Header = Tr("Commun_Fiche") });

        // ── Onglet Bulletin ──
        var fiche = new StackPanel();
        fiche.Children.Add(Texte("Rapp_Salarie"));

        var grilleSalarie = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto"), ColumnSpacing = 8 };
        var listeSalaries = new ListeCherchable { HorizontalAlignment = HorizontalAlignment.Stretch };
        listeSalaries.Bind(ItemsControl.ItemsSourceProperty, new Binding("SalariesListe"));
        listeSalaries.Bind(ListeCherchable.ChoisiProperty, new Binding("Salarie"));
        listeSalaries.Bind(Visual.IsVisibleProperty, new Binding("ChoixSalarie"));
        listeSalaries.Bind(ListeCherchable.NouveauProperty, new Binding("NouveauSalarieCommand"));
        grilleSalarie.Children.Add(listeSalaries);
        var salarieFixe = new TextBox { IsReadOnly = true };
        salarieFixe.Bind(TextBox.TextProperty, new Binding("NomSalarie") { Mode = BindingMode.OneWay });
        salarieFixe.Bind(Visual.IsVisibleProperty, new Binding("!ChoixSalarie"));
        salarieFixe.Bind(OeilFiche.FicheProperty, new Binding("Salarie"));
        grilleSalarie.Children.Add(salarieFixe);
        fiche.Children.Add(grilleSalarie);

        var propose = new Border();
        propose.Classes.Add("propose");
        propose.Bind(Visual.IsVisibleProperty, new Binding("SalariePropose") { Converter = ObjectConverters.IsNotNull });
        var champsProposes = new StackPanel { Spacing = 4 };
        var aidePropose = Texte("Bul_SalarieProposeAide");
        aidePropose.TextWrapping = TextWrapping.Wrap;
        champsProposes.Children.Add(aidePropose);
        champsProposes.Children.Add(Texte("Sal_NomPrenom", "libelle"));
        var nomPropose = new TextBox();
        nomPropose.Bind(TextBox.TextProperty, new Binding("SalariePropose.Nom"));
        champsProposes.Children.Add(nomPropose);
        champsProposes.Children.Add(Texte("Sal_DniNie", "libelle"));
        var dniPropose = new TextBox();
        dniPropose.Bind(TextBox.TextProperty, new Binding("SalariePropose.NumeroFiscal"));
        champsProposes.Children.Add(dniPropose);
        champsProposes.Children.Add(Texte("Sal_Naf", "libelle"));
        var nafPropose = new TextBox();
        nafPropose.Bind(TextBox.TextProperty, new Binding("SalariePropose.NumeroSecuriteSociale"));
        champsProposes.Children.Add(nafPropose);
        propose.Child = champsProposes;
        fiche.Children.Add(propose);

        fiche.Children.Add(Texte("Bul_PeriodeMois"));
        var periode = new CalendarDatePicker();
        periode.Bind(CalendarDatePicker.SelectedDateProperty, new Binding("Bulletin.Periode"));
        fiche.Children.Add(periode);

        var pagaExtra = new CheckBox { Content = Tr("Bul_PagaExtra") };
        pagaExtra.Bind(ToggleButton.IsCheckedProperty, new Binding("Bulletin.PagaExtra"));
        fiche.Children.Add(pagaExtra);

        fiche.Children.Add(Texte("Doc_NumeroGestor"));
        var ligneGestor = new DockPanel();
        var exportGestor = new CheckBox { Margin = new Thickness(15, 0, 0, 0), Content = Tr("Doc_ExportGestor"), IsEnabled = false };
        DockPanel.SetDock(exportGestor, Dock.Right);
        exportGestor.Bind(ToggleButton.IsCheckedProperty, new Binding("Bulletin.ExportGestor") { Mode = BindingMode.OneWay });
        ligneGestor.Children.Add(exportGestor);
        var actionsGestor = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(8, 0, 0, 0) };
        DockPanel.SetDock(actionsGestor, Dock.Right);
        var supprimerGestor = BoutonIcone("SupprimerNumeroGestorCommand", "Gestor_Supprimer", "Gestor_Supprimer", "IconeSupprimer");
        supprimerGestor.Bind(Visual.IsVisibleProperty, new Binding("Bulletin.NumeroGestor") { Converter = StringConverters.IsNotNullOrEmpty });
        actionsGestor.Children.Add(supprimerGestor);
        ligneGestor.Children.Add(actionsGestor);
        var numeroGestor = new TextBox { IsReadOnly = true };
        numeroGestor.Classes.Add("consultation");
        numeroGestor.Bind(TextBox.TextProperty, new Binding("Bulletin.NumeroGestor") { Mode = BindingMode.OneWay });
        ligneGestor.Children.Add(numeroGestor);
        fiche.Children.Add(ligneGestor);

        fiche.Children.Add(Texte("Bul_SalaireBrut"));
        fiche.Children.Add(Montant("Bulletin.Brut"));
        fiche.Children.Add(Texte("Bul_CotisationsSalariales"));
        fiche.Children.Add(Montant("Bulletin.CotisationsSalariales"));
        fiche.Children.Add(Texte("Bul_RetenueIrpf"));
        fiche.Children.Add(Montant("Bulletin.RetenueIrpf"));
        fiche.Children.Add(Texte("Bul_NetAPayerChamp"));
        fiche.Children.Add(Montant("Bulletin.NetAPayer"));
        fiche.Children.Add(Texte("Bul_ChargesPatronales"));
        fiche.Children.Add(Montant("Bulletin.CotisationsPatronales"));

        var controle = TexteLie("Bulletin.Ecart", Tr("Bul_Controle"));
        controle.Classes.Add("aide");
        controle.Margin = new Thickness(0, 8, 0, 0);
        fiche.Children.Add(controle);

        // Carte de contrôle des heures
        var carte = new Border { Margin = new Thickness(0, 16, 0, 0) };
        carte.Classes.Add("propose");
        carte.Bind(Visual.IsVisibleProperty, new Binding("Controle") { Converter = ObjectConverters.IsNotNull });
        var grilleControle = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,140"),
            RowDefinitions = new RowDefinitions("Auto,Auto,Auto,Auto,Auto,Auto"),
            HorizontalAlignment = HorizontalAlignment.Left,
        };
        var titreControle = Texte("Bul_ControleHeures", "fort");
        Grid.SetColumnSpan(titreControle, 2);
        titreControle.Margin = new Thickness(0, 0, 0, 8);
        grilleControle.Children.Add(titreControle);
        LigneControle(grilleControle, 1, "Heu_Heures", "Controle.Heures", Tr("Heu_FormatHeures"));
        LigneControle(grilleControle, 2, "Ctl_CoutEstime", "Controle.CoutEstime", "{0:N2} €");
        LigneControle(grilleControle, 3, "Ctl_CoutBulletin", "Controle.CoutBulletin", "{0:N2} €");
        LigneControle(grilleControle, 4, "Ctl_Ecart", "Controle.Ecart", "{0:N2} €", fort: true);
        LigneControle(grilleControle, 5, "Ctl_EcartPourcent", "Controle.EcartPourcent", "{0:N1} %");
        carte.Child = grilleControle;
        fiche.Children.Add(carte);

        var defilement = new ScrollViewer
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            Content = fiche,
        };
        menu.Items.Add(new TabItem { Header = Tr("Bul_Onglet"), Content = defilement });

        // ── Onglet Notes ──
        var notes = new TextBox
        {
            Margin = new Thickness(12),
            AcceptsReturn = true,
            TextWrapping = TextWrapping.Wrap,
        };
        notes.Bind(TextBox.TextProperty, new Binding("Bulletin.Notes"));
        menu.Items.Add(new TabItem { Header = Tr("Commun_Notes"), Content = notes });

        menu.Items.Add(new GroupeMenu { Header = Tr("Commun_DocumentsLies") });

        // ── Onglet Paiements ──
        var ongletPaiements = new OngletLie();
        ongletPaiements.Bind(Control.TagProperty, new Binding("NouveauPaiementCommand"));
        ongletPaiements.Bind(HeaderedContentControl.HeaderProperty, new Binding("Paiements.Count") { StringFormat = Tr("Sal_PaiementsCompte") });
        var dockPaiements = new DockPanel();
        var entetePaiements = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 16,
            Margin = new Thickness(0, 8, 0, 8),
        };
        DockPanel.SetDock(entetePaiements, Dock.Top);
        var titrePaiements = TexteLie("EtatPaiement");
        titrePaiements.Classes.Add("gras");
        titrePaiements.VerticalAlignment = VerticalAlignment.Center;
        entetePaiements.Children.Add(titrePaiements);
        var dejaPaye = TexteLie("Regle", Tr("Bul_DejaPaye"));
        dejaPaye.VerticalAlignment = VerticalAlignment.Center;
        entetePaiements.Children.Add(dejaPaye);
        dockPaiements.Children.Add(entetePaiements);

        var grillePaiements = new DataGrid { IsReadOnly = true };
        grillePaiements.Classes.Add("ouvrable");
        grillePaiements.Bind(DataGrid.ItemsSourceProperty, new Binding("Paiements"));
        grillePaiements.DoubleTapped += OuvrirLigne;
        grillePaiements.Columns.Add(new ColonneDate { Header = Tr("Commun_Date"), Champ = "Date" });
        grillePaiements.Columns.Add(new DataGridTextColumn
        {
            Header = Tr("Commun_Mode"),
            Binding = new Binding("Mode") { Mode = BindingMode.OneWay },
        });
        grillePaiements.Columns.Add(new DataGridTextColumn
        {
            Header = Tr("Commun_Reference"),
            Binding = new Binding("Reference") { Mode = BindingMode.OneWay },
            Width = new DataGridLength(260),
        });
        grillePaiements.Columns.Add(new ColonneNombre { Header = Tr("Commun_Montant"), Champ = "Montant" });
        var cadrePaiements = new HeaderedContentControl { Header = Tr("Grille_PaiementsBulletin"), Content = grillePaiements };
        cadrePaiements.Classes.Add("grilleTitre");
        dockPaiements.Children.Add(cadrePaiements);
        ongletPaiements.Content = dockPaiements;
        menu.Items.Add(ongletPaiements);

        // ── Onglet Journal PDF ──
        var ongletPdf = new OngletLie();
        ongletPdf.Bind(HeaderedContentControl.HeaderProperty, new Binding("Bulletin.PiecesJointes.Count") { StringFormat = Tr("Doc_PdfCompte") });
        ongletPdf.Bind(Control.TagProperty, new Binding("AjouterPdfCommand"));
        var dockPdf = new DockPanel();
        var boutonsPdf = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            Margin = new Thickness(0, 8, 0, 8),
        };
        DockPanel.SetDock(boutonsPdf, Dock.Top);
        var nouveauPdf = BoutonIcone("AjouterPdfCommand", "Bul_NouveauPdfAide", "Doc_NouveauPdf", "IconeNouveau");
        nouveauPdf.Classes.Add("accent");
        boutonsPdf.Children.Add(nouveauPdf);
        var analyser = new Button { Content = Tr("Bul_AnalyserRemplir") };
        analyser.Classes.Add("accent");
        analyser.Bind(Button.CommandProperty, new Binding("AnalyserPdfCommand"));
        analyser.Bind(InputElement.IsEnabledProperty, new Binding("!EnCours"));
        boutonsPdf.Children.Add(analyser);
        boutonsPdf.Children.Add(BoutonIcone("OuvrirPdfCommand", "Doc_OuvrirPdf", "Doc_OuvrirLePdf", "IconeOuvrir"));
        boutonsPdf.Children.Add(BoutonIcone("EnregistrerPdfCommand", "Doc_EnregistrerPdf", "Doc_EnregistrerPdf", "IconeTelecharger"));
        dockPdf.Children.Add(boutonsPdf);

        var aidePdf = Texte("Bul_PdfAide", "aide");
        DockPanel.SetDock(aidePdf, Dock.Bottom);
        aidePdf.Margin = new Thickness(0, 8, 0, 0);
        aidePdf.TextWrapping = TextWrapping.Wrap;
        dockPdf.Children.Add(aidePdf);

        var grillePdf = new DataGrid();
        grillePdf.Bind(DataGrid.ItemsSourceProperty, new Binding("Bulletin.PiecesJointes"));
        grillePdf.Bind(DataGrid.SelectedItemProperty, new Binding("PieceSelectionnee"));
        grillePdf.DoubleTapped += OuvrirPdf;
        grillePdf.Bind(DataGrid.IsReadOnlyProperty, new Binding("!PdfModifiables"));
        grillePdf.Columns.Add(new DataGridTemplateColumn { CellTemplate = Ressource("OeilPdf") as IDataTemplate });
        grillePdf.Columns.Add(new DataGridTextColumn
        {
            Header = Tr("Pdf_Designation"),
            Binding = new Binding("Designation"),
            Width = new DataGridLength(1, DataGridLengthUnitType.Star),
        });
        grillePdf.Columns.Add(new DataGridTextColumn
        {
            Header = Tr("Pdf_AjouteLe"),
            Binding = new Binding("DateAjout") { StringFormat = "dd/MM/yyyy HH:mm", Mode = BindingMode.OneWay },
            IsReadOnly = true,
        });
        dockPdf.Children.Add(grillePdf);
        ongletPdf.Content = dockPdf;
        menu.Items.Add(ongletPdf);
    }
}
