/*
 * Builds the whole General tab of the document form in code: the constructor makes a vertical
 * StackPanel the tab's Content and appends labels and inputs in display order, covering number,
 * Gestor number, affaire, tiers, proposed tiers, dates, credit note, totals, chantier, source
 * quote, category, recurrence, status and object. Controls take their value, visibility or
 * read-only state from bindings that name no source, so they resolve against the inherited
 * DataContext, and whole sections appear or vanish as its flags change. Lien builds those
 * bindings, Libelle and LibelleClasse build labels from keys, and Traduire applies a key's value
 * to a property. The only named control, ObjetTraduit, is registered in a name scope that is
 * attached and completed as the last step.
 */
using System;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// Onglet « Général » de la fiche Document.
/// </summary>
public partial class OngletDocumentGeneral : OngletFiche
{
    public OngletDocumentGeneral()
    {
        // Created before any control so that ObjetTraduit can be registered in it during
        // construction; it is attached to the tab only at the end.
        var portee = new NameScope();
        var racine = new StackPanel();
        // The panel is set as Content first and filled afterwards; the order of the Children.Add
        // calls below is the top-to-bottom display order.
        Content = racine;

        // Numéro du document
        racine.Children.Add(Libelle("Commun_Numero"));
        var numero = new TextBox();
        numero.Bind(TextBox.TextProperty, Lien("Document.Numero"));
        // While NumeroAutomatique is true the number cannot be typed; the aideAuto help text
        // further down is shown under the same flag.
        numero.Bind(TextBox.IsReadOnlyProperty, Lien("NumeroAutomatique"));
        racine.Children.Add(numero);

        var libelleGestor = Libelle("Doc_NumeroGestor");
        // The label and the zone below bind to the same EstFacture flag, so the Gestor section
        // shows or hides as one block.
        libelleGestor.Bind(Visual.IsVisibleProperty, Lien("EstFacture"));
        racine.Children.Add(libelleGestor);

        // DockPanel docks children in the order they are added and the last one fills what is
        // left: exportGestor takes the far right, the buttons sit just left of it, and
        // numeroGestor stretches over the remaining width.
        var zoneGestor = new DockPanel();
        zoneGestor.Bind(Visual.IsVisibleProperty, Lien("EstFacture"));

        // Disabled and bound OneWay below, so the box only reflects Document.ExportGestor: the
        // user cannot toggle it and nothing is written back.
        var exportGestor = new CheckBox
        {
            Margin = new Thickness(15, 0, 0, 0),
            IsEnabled = false
        };
        DockPanel.SetDock(exportGestor, Dock.Right);
        Traduire(exportGestor, ContentControl.ContentProperty, "Doc_ExportGestor");
        exportGestor.Bind(ToggleButton.IsCheckedProperty, Lien("Document.ExportGestor", BindingMode.OneWay));
        zoneGestor.Children.Add(exportGestor);

        var boutonsGestor = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Margin = new Thickness(8, 0, 0, 0)
        };
        DockPanel.SetDock(boutonsGestor, Dock.Right);
        var supprimerGestor = new Button();
        supprimerGestor.Classes.Add("icone");
        supprimerGestor.Bind(Button.CommandProperty, Lien("SupprimerNumeroGestorCommand"));
        // Shown only while the Gestor number has text; a null or "" number hides the delete
        // button, so there is nothing to delete.
        supprimerGestor.Bind(Visual.IsVisibleProperty, new Binding("Document.NumeroGestor") { Converter = StringConverters.IsNotNullOrEmpty });
        Traduire(supprimerGestor, ToolTip.TipProperty, "Gestor_Supprimer");
        // The tooltip and the automation name use the same key, so screen readers announce the
        // same text the tooltip shows.
        Traduire(supprimerGestor, AutomationProperties.NameProperty, "Gestor_Supprimer");
        supprimerGestor.Content = new PathIcon
        {
            Data = Application.Current?.FindResource("IconeSupprimer") as Geometry
        };
        boutonsGestor.Children.Add(supprimerGestor);
        zoneGestor.Children.Add(boutonsGestor);

        var numeroGestor = new TextBox { IsReadOnly = true };
        numeroGestor.Classes.Add("consultation");
        // OneWay because the box is read-only; the Gestor number is only changed through the
        // delete command.
        numeroGestor.Bind(TextBox.TextProperty, Lien("Document.NumeroGestor", BindingMode.OneWay));
        zoneGestor.Children.Add(numeroGestor);
        racine.Children.Add(zoneGestor);

        var aideProvisoire = new TextBlock { Margin = new Thickness(0, 2, 0, 0) };
        aideProvisoire.Classes.Add("aide");
        // This help text and aideAuto depend on separate flags, so either, both or neither can be
        // visible.
        aideProvisoire.Bind(Visual.IsVisibleProperty, Lien("Document.Provisoire"));
        Traduire(aideProvisoire, TextBlock.TextProperty, "Doc_NumeroProvisoire");
        racine.Children.Add(aideProvisoire);

        var aideAuto = new TextBlock { Margin = new Thickness(0, 2, 0, 0) };
        aideAuto.Classes.Add("aide");
        aideAuto.Bind(Visual.IsVisibleProperty, Lien("NumeroAutomatique"));
        Traduire(aideAuto, TextBlock.TextProperty, "Doc_NumeroAuto");
        racine.Children.Add(aideAuto);

        // Affaire
        var libelleAffaire = Libelle("Aff_Singulier");
        libelleAffaire.Bind(Visual.IsVisibleProperty, Lien("AvecAffaire"));
        racine.Children.Add(libelleAffaire);

        var grilleAffaire = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            ColumnSpacing = 8
        };
        grilleAffaire.Bind(Visual.IsVisibleProperty, Lien("AvecAffaire"));
        var affaire = new TextBox { IsReadOnly = true };
        // FallbackValue makes the box show an empty string instead of the binding's default
        // fallback when the path cannot be resolved, for example while Affaire is null.
        affaire.Bind(TextBox.TextProperty, new Binding("Affaire.Libelle") { Mode = BindingMode.OneWay, FallbackValue = "" });
        // The attached property receives the Affaire object itself, not its label.
        affaire.Bind(OeilFiche.FicheProperty, Lien("Affaire"));
        grilleAffaire.Children.Add(affaire);
        racine.Children.Add(grilleAffaire);

        // Tiers
        var libelleTiers = new TextBlock();
        libelleTiers.Bind(TextBlock.TextProperty, Lien("LibelleTiers"));
        racine.Children.Add(libelleTiers);

        var grilleTiers = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto"),
            ColumnSpacing = 8
        };
        // Searchable picker: its items come from ListeTiers, the chosen item is bound to Tiers,
        // and its "new" action and that action's visibility come from AjouterTiersCommand and
        // AjoutTiersPossible.
        var choixTiers = new ListeCherchable { HorizontalAlignment = HorizontalAlignment.Stretch };
        choixTiers.Bind(ItemsControl.ItemsSourceProperty, Lien("ListeTiers"));
        choixTiers.Bind(ListeCherchable.ChoisiProperty, Lien("Tiers"));
        choixTiers.Bind(Visual.IsVisibleProperty, Lien("TiersModifiable"));
        choixTiers.Bind(ListeCherchable.NouveauProperty, Lien("AjouterTiersCommand"));
        choixTiers.Bind(ListeCherchable.NouveauVisibleProperty, Lien("AjoutTiersPossible"));
        grilleTiers.Children.Add(choixTiers);

        var nomTiers = new TextBox { IsReadOnly = true };
        nomTiers.Bind(TextBox.TextProperty, Lien("NomTiers", BindingMode.OneWay));
        // The "!" prefix negates the bound value, so exactly one of choixTiers and nomTiers is
        // visible for a given TiersModifiable.
        nomTiers.Bind(Visual.IsVisibleProperty, Lien("!TiersModifiable"));
        nomTiers.Bind(OeilFiche.FicheProperty, Lien("Tiers"));
        grilleTiers.Children.Add(nomTiers);
        racine.Children.Add(grilleTiers);

        // Tiers proposé
        var cadrePropose = new Border();
        cadrePropose.Classes.Add("propose");
        // The frame appears only while TiersPropose is non-null; the text boxes inside bind to its
        // Nom, Societe and NumeroFiscal in default mode, so edits go back into that proposed
        // object.
        cadrePropose.Bind(Visual.IsVisibleProperty, new Binding("TiersPropose") { Converter = ObjectConverters.IsNotNull });
        var propose = new StackPanel { Spacing = 4 };

        var titrePropose = new TextBlock { TextWrapping = TextWrapping.Wrap };
        Traduire(titrePropose, TextBlock.TextProperty, "Doc_TiersPropose");
        propose.Children.Add(titrePropose);

        propose.Children.Add(LibelleClasse("Commun_Nom"));
        var nomPropose = new TextBox();
        nomPropose.Bind(TextBox.TextProperty, Lien("TiersPropose.Nom"));
        propose.Children.Add(nomPropose);

        propose.Children.Add(LibelleClasse("Commun_Societe"));
        var societePropose = new TextBox();
        societePropose.Bind(TextBox.TextProperty, Lien("TiersPropose.Societe"));
        propose.Children.Add(societePropose);

        propose.Children.Add(LibelleClasse("Doc_NumeroFiscal"));
        var numeroFiscalPropose = new TextBox();
        numeroFiscalPropose.Bind(TextBox.TextProperty, Lien("TiersPropose.NumeroFiscal"));
        propose.Children.Add(numeroFiscalPropose);

        cadrePropose.Child = propose;
        racine.Children.Add(cadrePropose);

        // Dates
        var grilleDates = new Grid { ColumnDefinitions = new ColumnDefinitions("*,16,*") };
        var colonneDate = new StackPanel();
        colonneDate.Children.Add(Libelle("Commun_Date"));
        var date = new CalendarDatePicker { HorizontalAlignment = HorizontalAlignment.Stretch };
        date.Bind(CalendarDatePicker.SelectedDateProperty, Lien("Document.Date"));
        colonneDate.Children.Add(date);
        grilleDates.Children.Add(colonneDate);

        var colonneEcheance = new StackPanel();
        // Column 2 is the right-hand star column, after the gutter.
        Grid.SetColumn(colonneEcheance, 2);
        var libelleEcheance = new TextBlock();
        // The due-date label is bound to LibelleEcheance rather than to a fixed key, so its
        // wording comes from the DataContext.
        libelleEcheance.Bind(TextBlock.TextProperty, Lien("LibelleEcheance"));
        colonneEcheance.Children.Add(libelleEcheance);
        var echeance = new CalendarDatePicker { HorizontalAlignment = HorizontalAlignment.Stretch };
        echeance.Bind(CalendarDatePicker.SelectedDateProperty, Lien("Document.Echeance"));
        colonneEcheance.Children.Add(echeance);
        grilleDates.Children.Add(colonneEcheance);
        racine.Children.Add(grilleDates);

        // Avoir
        var avoir = new CheckBox();
        Traduire(avoir, ContentControl.ContentProperty, "Doc_Avoir");
        avoir.Bind(ToggleButton.IsCheckedProperty, Lien("EstAvoir"));
        // The credit-note checkbox edits EstAvoir but is shown only for invoices, like the Gestor
        // section.
        avoir.Bind(Visual.IsVisibleProperty, Lien("EstFacture"));
        Traduire(avoir, ToolTip.TipProperty, "Doc_AvoirAide");
        racine.Children.Add(avoir);

        // Totaux
        var grilleTotaux = new Grid { ColumnDefinitions = new ColumnDefinitions("*,16,*") };
        var colonneHt = new StackPanel();
        colonneHt.Children.Add(Libelle("Commun_TotalHT"));
        var totalHt = new TextBox { IsReadOnly = true, TextAlignment = TextAlignment.Right };
        // N2 formats with two decimals and group separators, e.g. 1234.5 shows as 1,234.50 with
        // en-US separators; the separators follow the culture used by the binding.
        totalHt.Bind(TextBox.TextProperty, new Binding("TotalHT") { StringFormat = "N2", Mode = BindingMode.OneWay });
        colonneHt.Children.Add(totalHt);
        grilleTotaux.Children.Add(colonneHt);

        var colonneTtc = new StackPanel();
        Grid.SetColumn(colonneTtc, 2);
        colonneTtc.Children.Add(Libelle("Commun_TotalTTC"));
        var totalTtc = new TextBox { IsReadOnly = true, TextAlignment = TextAlignment.Right };
        totalTtc.Bind(TextBox.TextProperty, new Binding("TotalTTC") { StringFormat = "N2", Mode = BindingMode.OneWay });
        // The computed total and the typed total in saisieTtc below bind to opposite SaisieLibre
        // values, so only one of them is visible at a time.
        totalTtc.Bind(Visual.IsVisibleProperty, Lien("!SaisieLibre"));
        colonneTtc.Children.Add(totalTtc);

        var saisieTtc = new TextBox { TextAlignment = TextAlignment.Right };
        // The source is updated only when the box loses focus, so a half-typed amount is not
        // pushed to TtcSaisi on each keystroke.
        saisieTtc.Bind(TextBox.TextProperty, new Binding("TtcSaisi") { UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
        saisieTtc.Bind(Visual.IsVisibleProperty, Lien("SaisieLibre"));
        // TtcQuitte is attached for LostFocus raised directly on the box or bubbling up to it.
        saisieTtc.AddHandler(InputElement.LostFocusEvent, new EventHandler<RoutedEventArgs>(TtcQuitte), RoutingStrategies.Direct | RoutingStrategies.Bubble);
        Traduire(saisieTtc, ToolTip.TipProperty, "Doc_TtcDocumentAide");
        colonneTtc.Children.Add(saisieTtc);

        var avertissementTtc = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 2, 0, 0)
        };
        avertissementTtc.Classes.Add("aide");
        avertissementTtc.Bind(TextBlock.TextProperty, Lien("AvertissementTtc"));
        // The warning's visibility depends on its own text, so an empty or null AvertissementTtc
        // hides the line entirely.
        avertissementTtc.Bind(Visual.IsVisibleProperty, new Binding("AvertissementTtc") { Converter = StringConverters.IsNotNullOrEmpty });
        colonneTtc.Children.Add(avertissementTtc);
        grilleTotaux.Children.Add(colonneTtc);
        racine.Children.Add(grilleTotaux);

        // Chantier du document
        var libelleChantier = Libelle("Commun_Chantier");
        libelleChantier.Bind(Visual.IsVisibleProperty, Lien("ChantierVisible"));
        racine.Children.Add(libelleChantier);

        var grilleChantier = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            ColumnSpacing = 8
        };
        // The label and this grid share ChantierVisible; inside, ChantierModifiable picks between
        // the picker and the read-only name.
        grilleChantier.Bind(Visual.IsVisibleProperty, Lien("ChantierVisible"));
        var choixChantier = new ListeCherchable
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            PlaceholderText = "—"
        };
        choixChantier.Bind(ItemsControl.ItemsSourceProperty, Lien("ListeChantiers"));
        choixChantier.Bind(ListeCherchable.ChoisiProperty, Lien("Chantier"));
        choixChantier.Bind(Visual.IsVisibleProperty, Lien("ChantierModifiable"));
        grilleChantier.Children.Add(choixChantier);

        var nomChantier = new TextBox { IsReadOnly = true };
        // Shows an empty string while Chantier is null instead of the binding's default fallback.
        nomChantier.Bind(TextBox.TextProperty, new Binding("Chantier.Nom") { Mode = BindingMode.OneWay, FallbackValue = "" });
        nomChantier.Bind(Visual.IsVisibleProperty, Lien("!ChantierModifiable"));
        nomChantier.Bind(OeilFiche.FicheProperty, Lien("Chantier"));
        grilleChantier.Children.Add(nomChantier);
        racine.Children.Add(grilleChantier);

        // Chantier issu du devis
        var libelleChantierDevis = Libelle("Commun_Chantier");
        // A second chantier block controlled by its own flag, ChantierDevisVisible, independent of
        // ChantierVisible.
        libelleChantierDevis.Bind(Visual.IsVisibleProperty, Lien("ChantierDevisVisible"));
        racine.Children.Add(libelleChantierDevis);

        var grilleChantierDevis = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            ColumnSpacing = 8
        };
        grilleChantierDevis.Bind(Visual.IsVisibleProperty, Lien("ChantierDevisVisible"));
        var chantierDevis = new TextBox { IsReadOnly = true };
        chantierDevis.Bind(TextBox.TextProperty, new Binding("ChantierDevis.Nom") { Mode = BindingMode.OneWay, FallbackValue = "" });
        // The placeholder appears when the text is empty, which includes the case where
        // ChantierDevis is null and the fallback "" applies.
        Traduire(chantierDevis, TextBox.PlaceholderTextProperty, "Doc_ChantierAcceptation");
        chantierDevis.Bind(OeilFiche.FicheProperty, Lien("ChantierDevis"));
        grilleChantierDevis.Children.Add(chantierDevis);
        racine.Children.Add(grilleChantierDevis);

        var aideHorsActivite = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            Margin = new Thickness(0, 2, 0, 0)
        };
        aideHorsActivite.Classes.Add("aide");
        aideHorsActivite.Bind(Visual.IsVisibleProperty, Lien("HorsActivite"));
        Traduire(aideHorsActivite, TextBlock.TextProperty, "Doc_HorsActivite");
        racine.Children.Add(aideHorsActivite);

        // Devis d'origine
        var libelleDevis = Libelle("Commun_Devis");
        libelleDevis.Bind(Visual.IsVisibleProperty, Lien("DevisVisible"));
        racine.Children.Add(libelleDevis);

        var grilleDevis = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            ColumnSpacing = 8
        };
        grilleDevis.Bind(Visual.IsVisibleProperty, Lien("DevisVisible"));
        var numeroDevis = new TextBox { IsReadOnly = true };
        // Read-only display of the source quote's number; the attached property below receives the
        // DevisOrigine object itself.
        numeroDevis.Bind(TextBox.TextProperty, new Binding("DevisOrigine.Numero") { Mode = BindingMode.OneWay, FallbackValue = "" });
        numeroDevis.Bind(OeilFiche.FicheProperty, Lien("DevisOrigine"));
        grilleDevis.Children.Add(numeroDevis);
        racine.Children.Add(grilleDevis);

        // Catégorie
        var libelleCategorie = Libelle("Commun_Categorie");
        libelleCategorie.Bind(Visual.IsVisibleProperty, Lien("SaisieLibre"));
        racine.Children.Add(libelleCategorie);

        var grilleCategorie = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto"),
            ColumnSpacing = 8
        };
        // Category, like the recurrence section and the typed TTC, is shown only in SaisieLibre
        // mode.
        grilleCategorie.Bind(Visual.IsVisibleProperty, Lien("SaisieLibre"));
        var choixCategorie = new ListeCherchable { HorizontalAlignment = HorizontalAlignment.Stretch };
        choixCategorie.Bind(ItemsControl.ItemsSourceProperty, Lien("Categories"));
        choixCategorie.Bind(ListeCherchable.ChoisiProperty, Lien("Categorie"));
        Traduire(choixCategorie, ComboBox.PlaceholderTextProperty, "Tiers_AucuneCategorie");
        // No NouveauVisibleProperty binding here, unlike the tiers picker, so the "new" action
        // keeps the control's own visibility setting.
        choixCategorie.Bind(ListeCherchable.NouveauProperty, Lien("AjouterCategorieCommand"));
        grilleCategorie.Children.Add(choixCategorie);
        racine.Children.Add(grilleCategorie);

        // Chantier à affecter
        var libelleAffectation = Libelle("Commun_Chantier");
        libelleAffectation.Bind(Visual.IsVisibleProperty, Lien("AffectationChantierVisible"));
        racine.Children.Add(libelleAffectation);

        var grilleAffectation = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto"),
            ColumnSpacing = 8
        };
        grilleAffectation.Bind(Visual.IsVisibleProperty, Lien("AffectationChantierVisible"));
        var choixAffectation = new ListeCherchable { HorizontalAlignment = HorizontalAlignment.Stretch };
        choixAffectation.Bind(ItemsControl.ItemsSourceProperty, Lien("ListeChantiers"));
        // Bound to the same Chantier property as choixChantier; the two pickers are gated by
        // different flags, ChantierVisible and AffectationChantierVisible.
        choixAffectation.Bind(ListeCherchable.ChoisiProperty, Lien("Chantier"));
        Traduire(choixAffectation, ComboBox.PlaceholderTextProperty, "Commun_Aucun");
        choixAffectation.Bind(ListeCherchable.NouveauProperty, Lien("AjouterChantierCommand"));
        grilleAffectation.Children.Add(choixAffectation);
        racine.Children.Add(grilleAffectation);

        // Récurrence
        var libelleRecurrence = Libelle("Rec_Titre");
        libelleRecurrence.Bind(Visual.IsVisibleProperty, Lien("SaisieLibre"));
        racine.Children.Add(libelleRecurrence);

        var recurrence = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 24
        };
        recurrence.Bind(Visual.IsVisibleProperty, Lien("SaisieLibre"));

        // Items come from a static list on DocumentViewModel; each item's Valeur is the selected
        // value bound to FrequenceId, and its Texte is what the list displays.
        var frequence = new ComboBox
        {
            ItemsSource = DocumentViewModel.FrequencesRecurrence,
            SelectedValueBinding = new Binding("Valeur"),
            DisplayMemberBinding = new Binding("Texte"),
            Width = 200,
            VerticalAlignment = VerticalAlignment.Bottom
        };
        frequence.Bind(SelectingItemsControl.SelectedValueProperty, Lien("FrequenceId"));
        recurrence.Children.Add(frequence);

        var colonneJour = new StackPanel();
        // The day and end-date columns share RecurrenceActiveSiFrequence, so they hide together.
        colonneJour.Bind(Visual.IsVisibleProperty, Lien("RecurrenceActiveSiFrequence"));
        colonneJour.Children.Add(LibelleClasse("Rec_Jour"));
        // The day is limited to 1 through 31 and shown as a whole number; a value outside the
        // range is clamped, e.g. 40 becomes 31.
        var jour = new NumericUpDown
        {
            Minimum = 1,
            Maximum = 31,
            Increment = 1,
            FormatString = "0",
            Width = 160
        };
        jour.Bind(NumericUpDown.ValueProperty, Lien("Document.RecurrenceJour"));
        colonneJour.Children.Add(jour);
        recurrence.Children.Add(colonneJour);

        var colonneFin = new StackPanel();
        colonneFin.Bind(Visual.IsVisibleProperty, Lien("RecurrenceActiveSiFrequence"));
        colonneFin.Children.Add(LibelleClasse("Rec_Fin"));
        var fin = new CalendarDatePicker { Width = 200 };
        fin.Bind(CalendarDatePicker.SelectedDateProperty, Lien("Document.RecurrenceFin"));
        colonneFin.Children.Add(fin);
        recurrence.Children.Add(colonneFin);
        racine.Children.Add(recurrence);

        // Statut
        racine.Children.Add(Libelle("Commun_Statut"));
        var statut = new ComboBox();
        statut.Bind(ItemsControl.ItemsSourceProperty, Lien("Statuts"));
        // Each status item is a code string; the template shows Services.Langues.Affichage(code),
        // while SelectedItem below stores the code itself in Document.Statut.
        statut.ItemTemplate = new Avalonia.Controls.Templates.FuncDataTemplate<string>((code, _) => new TextBlock { Text = Services.Langues.Affichage(code) });
        statut.Bind(SelectingItemsControl.SelectedItemProperty, Lien("Document.Statut"));
        racine.Children.Add(statut);

        // Objet
        racine.Children.Add(Libelle("Commun_Objet"));
        var objet = new TextBox();
        objet.Bind(TextBox.TextProperty, Lien("Document.Objet"));
        // ObjetVerrouille makes the object field read-only without hiding it.
        objet.Bind(TextBox.IsReadOnlyProperty, Lien("ObjetVerrouille"));
        racine.Children.Add(objet);

        var libelleObjetTraduit = new TextBlock();
        libelleObjetTraduit.Bind(TextBlock.TextProperty, Lien("LibelleObjetTraduit"));
        libelleObjetTraduit.Bind(Visual.IsVisibleProperty, Lien("TraductionVisible"));
        racine.Children.Add(libelleObjetTraduit);

        // Name and Register use the same string so the box can be found by name through the scope
        // attached below.
        var objetTraduit = new TextBox { Name = "ObjetTraduit" };
        portee.Register("ObjetTraduit", objetTraduit);
        objetTraduit.Bind(TextBox.TextProperty, Lien("Document.ObjetTraduction"));
        objetTraduit.Bind(Visual.IsVisibleProperty, Lien("TraductionVisible"));
        racine.Children.Add(objetTraduit);

        // The scope is attached after all registrations, and Complete comes last because a
        // completed scope accepts no further registrations.
        NameScope.SetNameScope(this, portee);
        portee.Complete();
    }

    /// <summary>
    /// Default mode means the binding uses the target property's own default, e.g. two-way for
    /// TextBox.Text; callers pass OneWay where a read-only display must never write back.
    /// </summary>
    private static Binding Lien(string chemin, BindingMode mode = BindingMode.Default)
        => new Binding(chemin) { Mode = mode };

    /// <summary>
    /// Builds an unstyled label whose text comes from the given key through Traduire.
    /// </summary>
    private static TextBlock Libelle(string cle)
    {
        var texte = new TextBlock();
        Traduire(texte, TextBlock.TextProperty, cle);
        return texte;
    }

    /// <summary>
    /// Same as Libelle plus the "libelle" style class, which is used for the field labels inside
    /// the proposed-tiers frame and the recurrence columns.
    /// </summary>
    private static TextBlock LibelleClasse(string cle)
    {
        var texte = Libelle(cle);
        texte.Classes.Add("libelle");
        return texte;
    }

    /// <summary>
    /// Applies whatever the object built from the key provides: if it is a binding, the property is
    /// bound to it and follows its source; any other value is set once as a fixed value.
    /// </summary>
    private static void Traduire(AvaloniaObject cible, AvaloniaProperty propriete, string cle)
    {
        // ProvideValue is called with a null service provider.
        object valeur = new T(cle).ProvideValue(null!);
        if (valeur is BindingBase liaison)
            cible.Bind(propriete, liaison);
        else
            cible.SetValue(propriete, valeur);
    }
}
