using System;
using System.IO;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Avalonia.VisualTree;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>Comportements communs aux fiches : bandeaux, pli du menu, dépôt de fichiers, sélection et saisie dans les grilles.</summary>
public sealed class ComportementsFiche(ContentControl hote, IHoteFiche porteur)
{
	/// <summary>Contrôle racine du XAML auquel s'accrochent les comportements communs.</summary>
	private readonly ContentControl hote = hote;

	/// <summary>Ce que la fiche demande à sa fenêtre (son avertissement, ses plis).</summary>
	private readonly IHoteFiche porteur = porteur;

	/// <summary>Décalage du bouton de pli quand le menu des onglets est déployé.</summary>
	private const double LargeurMenuDeplie = 164;

	/// <summary>Comportements déjà posés.</summary>
	private bool installe;

	/// <summary>Vérifie périodiquement la fiche pendant qu'elle est affichée.</summary>
	private readonly DispatcherTimer verification = new() { Interval = TimeSpan.FromMilliseconds(600) };

	/// <summary>État des grilles à remettre après une relecture, le temps d'un passage.</summary>
	private List<EtatGrilles.Etat>? etatsEnAttente;

	/// <summary>Bandeaux posés au-dessus de la fiche.</summary>
	private readonly Border horsConnexion = Bandeau(T.Fiche_HorsConnexion);
	private readonly Border lectureSeule = Bandeau(T.Fiche_LectureSeule);

	/// <summary>Met en place ce que toutes les fiches ont en commun et que le XML ne peut pas décrire.</summary>
	/// <param name="suivreModifications">Vérifie périodiquement si la fiche a été modifiée.</param>
	public void Installer(bool suivreModifications = true)
	{
		// A second call does nothing, so the handlers and the timer tick are never attached twice.
		if (installe)
			return;
		installe = true;
		// The host must be focusable for ValiderSaisie to pull focus out of a cell editor.
		hote.Focusable = true;
		// la sélection des grilles est reportée sur le modèle de la fiche
		hote.AddHandler(DataGrid.SelectionChangedEvent, SelectionChangee, RoutingStrategies.Direct | RoutingStrategies.Bubble);
		hote.AddHandler(Avalonia.Controls.Primitives.SelectingItemsControl.SelectionChangedEvent, SelectionChangee, RoutingStrategies.Direct | RoutingStrategies.Bubble);
		// une cellule en saisie n'est validée qu'à Entrée ou en quittant la ligne : Tab en fin de ligne y fait tout à la fois
		hote.AddHandler(InputElement.KeyDownEvent, TabEnFinDeLigne, RoutingStrategies.Tunnel);
		MenuContextuel.Brancher(hote, porteur);
		// tirer un PDF dessus l'importe (à ce tiroir s'il l'offre), selon la fiche affichée par cette page
		DragDrop.SetAllowDrop(hote, true);
		hote.AddHandler(DragDrop.DragOverEvent, (_, e) =>
			e.DragEffects = hote.DataContext is IAccepteLesPdf && PdfsDeposes(e).Count > 0
				|| hote.DataContext is IRecoitDesFichiers && FichiersDeposes(e).Count > 0
				|| EstListe(hote.DataContext) && Deposes(e).Count > 0
					? DragDropEffects.Copy : DragDropEffects.None);
		hote.AddHandler(DragDrop.DropEvent, async (_, e) =>
		{
			// les fichiers vont tels quels à la fiche qui les reçoit
			if (hote.DataContext is IRecoitDesFichiers receveur && FichiersDeposes(e) is { Count: > 0 } fichiers)
			{
				receveur.Ajouter(fichiers);
				return;
			}
			// les listes reçoivent ce qui y est déposé
			if (EstListe(hote.DataContext) && Deposes(e) is { Count: > 0 } declarations)
			{
				await Fenetres.DeposerSurListe(hote.DataContext!, declarations);
				return;
			}
			// The order matches DragOver: file receivers first, then editable lists, then PDFs. A
			// fiche that is both a list and a PDF acceptor cannot exist, because EstListe excludes
			// PDF acceptors.
			if (hote.DataContext is not IAccepteLesPdf fiche || PdfsDeposes(e) is not { Count: > 0 } pdfs)
				return;
			// The tab is found by reference equality between its Tag and the command instance.
			// Only a visible tab is selected, and with none the PDFs are still added.
			var onglet = hote.GetVisualDescendants().OfType<TabItem>().FirstOrDefault(t =>
				ReferenceEquals(t.Tag, fiche.AjouterPdfCommand) && t.IsVisible);
			if (onglet is not null)
				onglet.IsSelected = true;
			// The files are awaited one after another, so they are added in drop order and never
			// concurrently.
			foreach (var chemin in pdfs)
				await fiche.AjouterPdfCommand.ExecuteAsync(chemin);
		});
		// une fiche arrive déjà photographiée : sinon ses modifications traîneraient à la sortie
		hote.DataContextChanged += (_, _) => (hote.DataContext as ViewModelBase)?.Photographier();
		// une autre page peut écrire pendant que celle-ci reste affichée
		if (suivreModifications)
			verification.Tick += (_, _) => (hote.DataContext as ViewModelBase)?.VerifierModifie();
	}

	/// <summary>S'accroche à ce que la fenêtre vit pendant que la page est affichée : l'avertissement hors connexion, le
	/// pli du menu et les modifications enregistrées ailleurs (levé à la fermeture par <see cref="Arreter"/>).</summary>
	public void Demarrer(bool pliMaintenant = true)
	{
		AjouterBandeaux();
		if (pliMaintenant)
			AjouterPliDuMenu();
		Donnees.ConnexionChangee += MontrerConnexion;
		Donnees.Modifie += Rafraichir;
		Donnees.Enregistre += Photographier;
		// vérification périodique tant que la page est affichée
		if (!verification.IsEnabled)
			verification.Start();
	}

	public void Arreter()
	{
		// la fenêtre n'est pas toujours juste fermée au départ de la fiche (changement d'environnement sur place)
		verification.Stop();
		Donnees.ConnexionChangee -= MontrerConnexion;
		Donnees.Modifie -= Rafraichir;
		Donnees.Enregistre -= Photographier;
	}

	/// <summary>La fiche affichée est-elle une liste modifiable ?</summary>
	private static bool EstListe(object? vm) =>
		vm is ViewModelBase { Element: null } && vm is not IAccepteLesPdf and not IRecoitDesFichiers
		&& !Base.LectureSeule;

	/// <summary>Ce qui se dépose selon la fiche affichée : tous les fichiers à la banque, sinon PDFs et images.</summary>
	private List<string> Deposes(DragEventArgs e) =>
		hote.DataContext is BanqueViewModel ? FichiersDeposes(e) : PdfsDeposes(e);

	/// <summary>Les PDFs et les images du dépôt, images converties en PDF chemin à chemin.</summary>
	private static List<string> PdfsDeposes(DragEventArgs e) =>
		FichiersDeposes(e).Where(c => Path.GetExtension(c).Equals(".pdf", StringComparison.OrdinalIgnoreCase)
			|| ImportPdf.EstImageFichier(c)).Select(ImportPdf.EnPdf).ToList();

	/// <summary>Les chemins locaux de ce qui est déposé, s'ils existent.</summary>
	private static List<string> FichiersDeposes(DragEventArgs e) =>
		(e.DataTransfer.TryGetFiles() ?? Array.Empty<IStorageItem>()).Select(f => f.TryGetLocalPath()).OfType<string>()
			.Where(File.Exists).ToList();

	/// <summary>Pose sur le menu des onglets un bouton qui le replie ou le déplie.</summary>
	public void AjouterPliDuMenu()
	{
		var onglets = hote.GetVisualDescendants().OfType<TabControl>()
			.FirstOrDefault(t => t.Classes.Contains("menu"));
		if (onglets is null)
			return;

		var fleche = new PathIcon { Width = 14, Height = 14 };
		var bouton = new Button
		{
			Name = "PlierMenu", Content = fleche,
			Width = 26, Height = 26,
			Padding = new Thickness(0), Background = Brushes.Transparent,
			HorizontalContentAlignment = Avalonia.Layout.HorizontalAlignment.Center,
			VerticalContentAlignment = Avalonia.Layout.VerticalAlignment.Center,
			HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Left,
			VerticalAlignment = Avalonia.Layout.VerticalAlignment.Top
		};

		void Bascule(object? _, RoutedEventArgs __)
		{
			// Toggling the class both folds the menu through the styles and drives the icon in
			// Dessiner.
			onglets.Classes.Set("replie", !onglets.Classes.Contains("replie"));
			Dessiner();
		}

		void Dessiner()
		{
			var replie = onglets.Classes.Contains("replie");
			var etiquette = replie ? T.Menu_Deplier : T.Menu_Replier;
			fleche.Data = (Avalonia.Media.Geometry)Avalonia.Application.Current!.FindResource(replie ? "IconeSuivant" : "IconePrecedent")!;
			// The button sits 164 from the left while the menu is deployed and 4 once it is
			// folded.
			bouton.Margin = new Thickness(replie ? 4 : LargeurMenuDeplie, 8, 0, 0);
			ToolTip.SetTip(bouton, etiquette);
			Avalonia.Automation.AutomationProperties.SetName(bouton, etiquette);
		}

		bouton.Click += Bascule;
		Dessiner();

		// par-dessus le côté gauche du menu ; le repli décalerait ses propres marges
		var superpose = new Panel { Margin = onglets.Margin };
		DockPanel.SetDock(superpose, DockPanel.GetDock(onglets));
		Grid.SetRow(superpose, Grid.GetRow(onglets));
		Grid.SetColumn(superpose, Grid.GetColumn(onglets));
		Grid.SetRowSpan(superpose, Grid.GetRowSpan(onglets));
		Grid.SetColumnSpan(superpose, Grid.GetColumnSpan(onglets));
		switch (onglets.Parent)
		{
			case Panel panel:
				// Reinserting at the same index keeps the child order, which decides docking in a
				// DockPanel.
				var index = panel.Children.IndexOf(onglets);
				panel.Children.RemoveAt(index);
				panel.Children.Insert(index, superpose);
				break;
			case ContentControl contenu:
				contenu.Content = superpose;
				break;
			default:
				// For any other parent the tree is left untouched and no button is added.
				return;
		}

		onglets.Margin = new Thickness();
		superpose.Children.Add(onglets);
		superpose.Children.Add(bouton);
	}

	/// <summary>Remet le focus sur la fiche.</summary>
	public void ValiderSaisie() => hote.Focus();

	/// <summary>Refixe le moment de référence des fiches que la prochaine sortie montrera modifiées, et leur fait relire l'élément.</summary>
	private void Photographier(IReadOnlyCollection<object> fiches)
	{
		// Only a fiche concerned by the saved set gets a new reference point.
		if (hote.DataContext is ViewModelBase vm && vm.Concerne(fiches))
		{
			vm.Photographier();
			vm.Relire();
		}
	}

	/// <summary>Relit la fiche en gardant l'état de ses grilles.</summary>
	public void Rafraichir()
	{
		if (hote.DataContext is not ViewModelBase vm)
			return;
		var saisie = TopLevel.GetTopLevel(hote)?.FocusManager?.GetFocusedElement() as TextBox;
		// l'état des grilles est relevé avant la relecture
		var etats = etatsEnAttente ??= EtatGrilles.Relever(hote, g => saisie is not null && g.IsVisualAncestorOf(saisie));
		vm.Rafraichir();
		// une fois la mise en page repassée, on remet l'état relevé
		Avalonia.Threading.Dispatcher.UIThread.Post(() =>
		{
			// Only the first posted callback restores and clears the pending state. Callbacks
			// posted by the repeated calls find it null and do nothing.
			if (etatsEnAttente is null)
				return;
			etatsEnAttente = null;
			EtatGrilles.Remettre(hote, etats);
		}, Avalonia.Threading.DispatcherPriority.Loaded);
	}

	/// <summary>Fait voir la ligne choisie de chaque grille visible.</summary>
	public void MontrerLignesChoisies()
	{
		foreach (var grille in hote.GetVisualDescendants().OfType<DataGrid>()
			.Where(g => g.IsEffectivelyVisible && g.SelectedItem is not null))
			EtatGrilles.Montrer(grille, grille.SelectedItem!);
	}

	/// <summary>Un bandeau posé par programme.</summary>
	private static Border Bandeau(string texte) => new()
	{
		Padding = new Thickness(16, 8),
		Child = new TextBlock { Text = texte, TextWrapping = Avalonia.Media.TextWrapping.Wrap }
	};

	/// <summary>Pose les bandeaux hors connexion et lecture seule au-dessus du contenu de la fiche.</summary>
	private void AjouterBandeaux()
	{
		if (hote.Content is not Control contenu)
			return;
		horsConnexion.Background = new SolidColorBrush(Avalonia.Media.Color.Parse("#C42B1C"));
		((TextBlock)horsConnexion.Child!).Foreground = Brushes.White;
		lectureSeule.Bind(Border.BackgroundProperty, hote.GetResourceObservable("Ligne"));
		lectureSeule.IsVisible = Base.LectureSeule;
		MontrerConnexion();
		// The content is detached first because a control can have only one parent, and it is
		// moved into the DockPanel below.
		hote.Content = null;
		var pile = new DockPanel();
		DockPanel.SetDock(horsConnexion, Avalonia.Controls.Dock.Top);
		DockPanel.SetDock(lectureSeule, Avalonia.Controls.Dock.Top);
		pile.Children.AddRange([horsConnexion, lectureSeule]);
		// la barre d'aide ne vit que dans une fenêtre
		if (hote is Window)
		{
			var aide = new BandeauAide();
			DockPanel.SetDock(aide, Avalonia.Controls.Dock.Top);
			pile.Children.Add(aide);
		}
		pile.Children.Add(contenu);
		hote.Content = pile;
	}

	private void MontrerConnexion() => horsConnexion.IsVisible = Donnees.HorsConnexion;

	/// <summary>Reporte la sélection d'une grille sur le modèle, puis la ligne supprimable de l'onglet affiché.</summary>
	private void SelectionChangee(object? sender, SelectionChangedEventArgs e)
	{
		// Grids classed "liens" and grids inside a SectionVolet never replace the model's
		// selection.
		if (e.Source is DataGrid grille && !grille.Classes.Contains("liens") && grille.FindAncestorOfType<SectionVolet>() is null
			&& hote.DataContext is ViewModelBase modele)
			modele.Selections = [.. grille.SelectedItems.Cast<object>()];
		// Posting at Loaded reads the visibility after a tab switch has been laid out. Only the
		// first TabControl and its first visible deletable selection count, and with none the
		// value is null.
		Dispatcher.UIThread.Post(() =>
		{
			if (hote.DataContext is not ViewModelBase vm)
				return;
			var onglets = hote.GetVisualDescendants().OfType<TabControl>().FirstOrDefault();
			vm.SelectionOnglet = onglets?.GetVisualDescendants().OfType<DataGrid>()
				.Where(g => g.IsEffectivelyVisible && !g.Classes.Contains("liens"))
				.Select(g => g.SelectedItem)
				.FirstOrDefault(ViewModelBase.Supprimable);
		}, DispatcherPriority.Loaded);
	}

	/// <summary>Ajoute une ligne à l'onglet affiché et la met en saisie, ou à défaut ouvre une nouvelle fiche.</summary>
	public void Nouveau(object? sender, RoutedEventArgs e)
	{
		if (hote.GetVisualDescendants().OfType<TabControl>().FirstOrDefault()?.SelectedItem is TabItem onglet
			&& onglet.Tag is ICommand ajouter)
		{
			// When the command refuses, nothing happens, not even opening a new fiche.
			if (!ajouter.CanExecute(null))
				return;
			// The first editable grid in the tab is the one that receives the new row in edit
			// mode.
			var grille = onglet.GetLogicalDescendants().OfType<DataGrid>().FirstOrDefault(g => !g.IsReadOnly);
			// The rows are captured before Execute so the added row can be told apart.
			var avant = Lignes(grille);
			ajouter.Execute(null);
			if (grille is not null)
				EntrerEnSaisie(grille, avant);
			return;
		}
		(hote.DataContext as ViewModelBase)?.OuvrirNouvelleFiche();
	}

	/// <summary>Met en saisie la ligne que la commande du bouton ajoute à sa grille.</summary>
	public void AjouterEnSaisie(object? sender, RoutedEventArgs e)
	{
		if (sender is Button { Tag: DataGrid grille })
			EntrerEnSaisie(grille, Lignes(grille));
	}

	/// <summary>Les lignes présentes dans la grille, comparées par référence.</summary>
	private static HashSet<object> Lignes(DataGrid? grille) =>
		new(grille?.ItemsSource?.Cast<object>() ?? Array.Empty<object>(), ReferenceEqualityComparer.Instance);

	/// <summary>Une fois la ligne ajoutée, la choisit et ouvre sa première cellule modifiable.</summary>
	private static void EntrerEnSaisie(DataGrid grille, HashSet<object> avant)
	{
		Dispatcher.UIThread.Post(() =>
		{
			// The new row is whichever item is absent from the reference snapshot taken before the
			// command ran. If the command added nothing, nothing is selected. Posting at
			// Background lets the collection change and row generation settle first.
			var nouvelle = grille.ItemsSource?.Cast<object>().FirstOrDefault(l => !avant.Contains(l));
			if (nouvelle is null)
				return;
			grille.SelectedItem = nouvelle;
			// Columns are ranked by display order, not declaration order. When none is editable,
			// the row stays selected but no cell opens.
			var colonne = grille.Columns.Where(c => c.IsVisible && !c.IsReadOnly).OrderBy(c => c.DisplayIndex).FirstOrDefault();
			if (colonne is null)
				return;
			EtatGrilles.Montrer(grille, nouvelle);
			grille.ScrollIntoView(nouvelle, colonne);
			grille.Focus();
			// The grid must hold focus and a current column before BeginEdit has a cell to open.
			grille.CurrentColumn = colonne;
			grille.BeginEdit();
		}, DispatcherPriority.Background);
	}

	/// <summary>Tab sur la dernière cellule de la dernière ligne valide la saisie et ajoute une ligne.</summary>
	private void TabEnFinDeLigne(object? sender, KeyEventArgs e)
	{
		if (e.Key != Key.Tab || e.KeyModifiers != KeyModifiers.None || e.Source is not Visual source)
			return;
		var grille = source as DataGrid ?? source.FindAncestorOfType<DataGrid>();
		if (grille is null || grille.IsReadOnly || grille.SelectedItem is not { } ligne)
			return;
		var colonnes = grille.Columns.Where(c => c.IsVisible && !c.IsReadOnly).OrderBy(c => c.DisplayIndex).ToList();
		if (colonnes.Count == 0 || grille.CurrentColumn != colonnes[^1])
			return;
		// Only the last item qualifies. With rows A, B, C, a Tab on the last editable cell of B
		// moves on as usual, and only C triggers the add.
		if (!Equals(grille.ItemsSource?.Cast<object>().LastOrDefault(), ligne))
			return;
		if ((grille.Tag ?? grille.FindLogicalAncestorOfType<TabItem>()?.Tag) is not ICommand ajouter || !ajouter.CanExecute(null))
			return;
		// Marking the key handled keeps the grid from moving focus to its next cell as well.
		e.Handled = true;
		// The edit is committed before the snapshot and the command. The typed value then reaches
		// the current row before a new one is appended.
		grille.CommitEdit();
		var avant = Lignes(grille);
		ajouter.Execute(null);
		EntrerEnSaisie(grille, avant);
	}

	/// <summary>Ouvre la ligne choisie de la grille touchée ; un volet de détail garde la main sur la sienne.</summary>
	public void OuvrirLigne(object? sender, TappedEventArgs e)
	{
		// A detail grid opens its own selection and marks the tap handled, so the outer grid does
		// not open its row too.
		if ((e.Source as Visual)?.FindAncestorOfType<DataGrid>(true) is { } volet && volet.Classes.Contains("detail"))
		{
			OuvrirSelection(volet);
			e.Handled = true;
			return;
		}
		if (sender is DataGrid grille)
			OuvrirSelection(grille);
	}

	public void OuvrirSelection(DataGrid grille)
	{
		if (grille.SelectedItem is { } ligne)
			porteur.OuvrirLigneChoisie(grille, ligne);
	}

	/// <summary>Ouvre la fiche d'une ligne : une grille de détail l'ouvre sans la portée de la fiche affichée.</summary>
	public void OuvrirLigneParDefaut(DataGrid grille, object? ligne)
	{
		// A detail row opens with a null scope instead of the displayed fiche's scope.
		if (grille.Classes.Contains("detail"))
			Fenetres.Ouvrir(ligne, null, false);
		else
			Fenetres.Ouvrir(ligne, (hote.DataContext as ViewModelBase)?.Portee, false);
	}
}
