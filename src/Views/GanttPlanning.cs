/*
 * Draws a Gantt view of a PlanningViewModel. A top bar shifts the period and picks its length, a
 * custom Surface paints day columns, section titles, employee rows, absences, overload days, bars
 * and appointments, and a legend sits below. The outer control follows the view model's
 * PropertyChanged and redraws the whole surface on any change. While painting, Surface records the
 * rectangle and object of each item it draws. Tooltips, double-click opening, the context-menu
 * lookup and scissors cutting all hit-test that list, so it only reflects the last render.
 */
using System.ComponentModel;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// Le planning en Gantt d'un <see cref="PlanningViewModel"/> : les jours de la période en
/// colonnes, une ligne par salarié (groupées par chantier au besoin) où ses barres s'étagent, ses
/// congés, ses rendez-vous et ses jours trop chargés. Un double clic ouvre une barre ; en mode
/// ciseaux, un clic la coupe au jour cliqué (<see cref="Couper"/>). Au-dessus, la période se
/// déplace et change de durée ; en dessous, la légende.
/// </summary>
public class GanttPlanning : UserControl
{
    private readonly Surface surface;
    private readonly ScrollViewer defilement;
    private readonly TextBlock periode = new() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0) };
    private readonly Button precedent, aujourdhui, suivant;
    /// <summary>
    /// The view model currently subscribed to, kept so its handler can be removed when the
    /// DataContext changes.
    /// </summary>
    private PlanningViewModel? suivi;

    public GanttPlanning()
    {
        // Surface reads the view model and the scroll offset through this outer control.
        surface = new Surface(this);
        defilement = new ScrollViewer
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            Content = surface,
        };
        // The day header stays at the top of the view: it is drawn again at each scroll.
        defilement.ScrollChanged += (_, _) => surface.InvalidateVisual();

        precedent = Bouton("IconePrecedent", T.Plan_PeriodePrecedente);
        aujourdhui = new Button { Content = T.Plan_Aujourdhui, VerticalAlignment = VerticalAlignment.Center };
        suivant = Bouton("IconeSuivant", T.Plan_PeriodeSuivante);
        var barre = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            Margin = new Thickness(0, 0, 0, 8),
            Children = { precedent, aujourdhui, suivant, periode, Duree(T.Plan_Semaine, 7), Duree(T.Plan_DeuxSemaines, 14), Duree(T.Plan_Mois, 28) },
        };
        DockPanel.SetDock(barre, Dock.Top);
        var legende = Legende();
        DockPanel.SetDock(legende, Dock.Bottom);
        // The scroller is added last, so the DockPanel gives it all the space left between the top
        // bar and the legend.
        Content = new DockPanel { Children = { barre, legende, defilement } };
    }

    /// <summary>
    /// Null when the DataContext is not a PlanningViewModel; the public actions below then do
    /// nothing.
    /// </summary>
    private PlanningViewModel? Planning => DataContext as PlanningViewModel;

    /// <summary>La barre sous le point d'un clic droit, et le dernier jour qu'y garderait une
    /// coupe (aucun sur son dernier jour) ; null hors d'une barre.</summary>
    public (Planning Barre, DateTime? DernierJour)? BarreA(ContextRequestedEventArgs e) =>
        e.TryGetPosition(surface, out var point) ? surface.BarreA(point) : null;

    /// <summary>Coupe la barre : elle s'arrête au <paramref name="dernierJour"/>, la suite devient une autre barre.</summary>
    public void Couper(Planning barre, DateTime dernierJour) => Planning?.Couper(barre, dernierJour);

    public void Ouvrir(Planning barre) => Planning?.Ouvrir(barre);

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        // The old view model is unsubscribed before the new one is followed, so a replaced model
        // no longer triggers redraws.
        if (suivi is not null)
            suivi.PropertyChanged -= Change;
        suivi = Planning;
        if (suivi is not null)
            suivi.PropertyChanged += Change;
        // Setting null commands when there is no view model leaves the buttons with nothing to
        // run.
        precedent.Command = suivi?.PeriodePrecedenteCommand;
        aujourdhui.Command = suivi?.AujourdhuiCommand;
        suivant.Command = suivi?.PeriodeSuivanteCommand;
        // An immediate refresh shows the new period without waiting for a property change.
        Change(null, null);
    }

    private void Change(object? sender, PropertyChangedEventArgs? e)
    {
        // Any property change rebuilds the label, then forces a new measure, because row heights
        // may change, and a new paint.
        periode.Text = suivi is null ? "" : $"{suivi.Debut:d MMM} – {suivi.Fin:d MMM yyyy}";
        surface.InvalidateMeasure();
        surface.InvalidateVisual();
    }

    private static Button Bouton(string icone, string nom)
    {
        // A missing resource, or one that is not a Geometry, leaves the icon empty.
        var b = new Button
        {
            Classes = { "icone" },
            Content = new PathIcon { Data = Application.Current?.FindResource(icone) as Geometry },
        };
        ToolTip.SetTip(b, nom);
        Avalonia.Automation.AutomationProperties.SetName(b, nom);
        return b;
    }

    private Button Duree(string nom, int jours)
    {
        var b = new Button { Content = nom, VerticalAlignment = VerticalAlignment.Center };
        // The new length reaches the screen only if the view model raises PropertyChanged for it.
        b.Click += (_, _) => { if (Planning is { } vm) vm.NombreJours = jours; };
        return b;
    }

    private static Control Legende()
    {
        static StackPanel Entree(string nom, IBrush fond, Control? dessus = null) => new()
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4,
            Children =
            {
                new Border { Width = 18, Height = 10, CornerRadius = new CornerRadius(2), Background = fond, Child = dessus, VerticalAlignment = VerticalAlignment.Center },
                new TextBlock { Text = nom, FontSize = 11 },
            },
        };
        // The legend reuses Surface's brushes and first palette colour so that the samples look
        // like the drawn items.
        var barre = new SolidColorBrush(Surface.Palette[0]);
        return new WrapPanel
        {
            Margin = new Thickness(0, 8, 0, 0),
            ItemSpacing = 16,
            Children =
            {
                Entree(T.Plan_LegBarre, barre),
                Entree(T.Plan_LegChome, new SolidColorBrush(Surface.Palette[0], 0.4)),
                Entree(T.Plan_LegReporte, barre, new Ellipse { Width = 4, Height = 4, Fill = Brushes.White }),
                Entree(T.Plan_LegConge, Surface.Conge),
                Entree(T.Plan_LegRendezVous, new SolidColorBrush(Surface.Palette[0], 0.25)),
                Entree(T.Plan_LegSurcharge, Surface.Surcharge),
                Entree(T.Plan_LegAujourdhui, new SolidColorBrush(Surface.Palette[0], 0.3)),
            },
        };
    }

    /// <summary>La grille dessinée : en-tête des jours, titres des lignes, barres.</summary>
    private sealed class Surface : Control
    {
        /// <summary>
        /// Widths and heights in pixels: the title column, the day header, a section band, one
        /// stacking level, and the padding above and below a row's levels.
        /// </summary>
        private const double Titres = 180, Entete = 40, TitreSection = 28, Niveau = 24, Marge = 4;

        /// <summary>Les couleurs des chantiers, tour à tour.</summary>
        internal static readonly Color[] Palette =
        [
            Color.Parse("#2563EB"), Color.Parse("#059669"), Color.Parse("#D97706"), Color.Parse("#7C3AED"),
            Color.Parse("#DC2626"), Color.Parse("#0891B2"), Color.Parse("#DB2777"), Color.Parse("#65A30D"),
        ];

        internal static readonly IBrush Conge = new SolidColorBrush(Color.FromArgb(70, 128, 128, 128));
        internal static readonly IBrush Surcharge = new SolidColorBrush(Color.FromArgb(60, 220, 38, 38));
        /// <summary>
        /// Translucent brushes layered over what is already drawn. Ferme faintly shades closed
        /// days, and Chome pales a bar on its idle days.
        /// </summary>
        private static readonly IBrush Ferme = new SolidColorBrush(Color.FromArgb(18, 128, 128, 128));
        private static readonly IBrush Chome = new SolidColorBrush(Color.FromArgb(110, 255, 255, 255));

        private readonly GanttPlanning gantt;
        /// <summary>Ce que le dernier dessin a posé où : barres, rendez-vous, jours de l'en-tête.</summary>
        private readonly List<(Rect Zone, object Element)> zones = [];

        public Surface(GanttPlanning gantt)
        {
            this.gantt = gantt;
            // Columns never go below 12 pixels, so on a narrow control the grid may run past the
            // right edge; clipping keeps that inside the control.
            ClipToBounds = true;
        }

        private PlanningViewModel? Vm => gantt.Planning;

        /// <summary>
        /// Day width, e.g. a width of 880 with 14 days gives (880 − 180) / 14 = 50. A width of 480
        /// with 28 days would give about 10.7, which is raised to 12.
        /// </summary>
        private double Colonne => Math.Max(12, (Bounds.Width - Titres) / Math.Max(1, Vm?.Jours.Count ?? 1));

        /// <summary>
        /// A row's height covers at least one level. For example, Niveaux 3 gives 3 × 24 + 8 = 80,
        /// and Niveaux 0 still gives 32.
        /// </summary>
        private static double Hauteur(LignePlanning l) => Math.Max(1, l.Niveaux) * Niveau + 2 * Marge;

        protected override Size MeasureOverride(Size disponible)
        {
            if (Vm is not { } vm)
                return default;
            // For example, one titled section with rows of Niveaux 1 and 3 gives 40 + 28 + 32 + 80
            // = 180.
            double hauteur = Entete + vm.Sections.Sum(s => (Titre(s) is null ? 0 : TitreSection) + s.Lignes.Sum(Hauteur));
            // An unbounded width falls back to 36 pixels per day after the title column, e.g. 180
            // + 36 × 14 = 684.
            double largeur = double.IsInfinity(disponible.Width) ? Titres + 36 * vm.Jours.Count : disponible.Width;
            return new Size(largeur, hauteur);
        }

        /// <summary>
        /// A section with neither its own title nor a chantier gets no title band.
        /// </summary>
        private static string? Titre(SectionPlanning s) => s.Titre ?? s.Chantier?.NomAvecClient;

        /// <summary>
        /// Looks the key up under the current theme variant, and falls back to the default when the
        /// key is absent or is not a brush.
        /// </summary>
        private IBrush Ressource(string cle, IBrush defaut) =>
            this.TryFindResource(cle, ActualThemeVariant, out var r) && r is IBrush b ? b : defaut;

        private void Texte(DrawingContext dc, string texte, Point ou, double largeur, IBrush pinceau, double taille = 12, bool gras = false)
        {
            // Spaces of 4 pixels or less and empty strings draw nothing.
            if (largeur <= 4 || texte == "")
                return;
            // One line at most, cut with an ellipsis at the given width.
            var ft = new FormattedText(texte, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily.Default, weight: gras ? FontWeight.SemiBold : FontWeight.Normal), taille, pinceau)
            {
                MaxTextWidth = largeur,
                MaxLineCount = 1,
                Trimming = TextTrimming.CharacterEllipsis,
            };
            dc.DrawText(ft, ou);
        }

        public override void Render(DrawingContext dc)
        {
            // The hit zones are emptied first, so after an empty paint no click or tooltip finds a
            // stale item.
            zones.Clear();
            if (Vm is not { } vm || vm.Jours.Count == 0)
                return;
            // haut is the vertical scroll offset; drawing the header at that height keeps it at
            // the top of the visible part.
            double w = Colonne, largeur = Bounds.Width, haut = gantt.defilement.Offset.Y;
            // Text takes the inherited foreground, or black when none is set.
            var texte = TextElement.GetForeground(this) ?? Brushes.Black;
            var secondaire = Ressource("TexteSecondaire", Brushes.Gray);
            var trait = new Pen(Ressource("Bordure", Brushes.LightGray), 1);
            var accent = Ressource("TacheBleue", new SolidColorBrush(Palette[0]));
            double X(int c) => Titres + c * w;

            // Closed days and today, down the whole grid; a line between days.
            for (int c = 0; c < vm.Jours.Count; c++)
            {
                var j = vm.Jours[c];
                // Weekends and holidays are shaded down the full height, under the rows drawn
                // afterwards.
                if (j.WeekEnd || j.Ferie is not null)
                    dc.FillRectangle(Ferme, new Rect(X(c), 0, w, Bounds.Height));
                if (j.Aujourdhui)
                    dc.FillRectangle(new SolidColorBrush(Palette[0], 0.08), new Rect(X(c), 0, w, Bounds.Height));
                dc.DrawLine(trait, new Point(X(c), 0), new Point(X(c), Bounds.Height));
            }

            double y = Entete;
            foreach (var section in vm.Sections)
            {
                if (Titre(section) is { } titre)
                {
                    dc.FillRectangle(Ferme, new Rect(0, y, largeur, TitreSection));
                    // Hours use "0.##", so 37.5 shows as 37.5 and 40 as 40.
                    var totaux = Langues.F(T.Plan_TotalBarre, section.Totaux.Jours, section.Totaux.Heures.ToString("0.##"));
                    Texte(dc, $"{titre} — {totaux}", new Point(8, y + 6), largeur - 16, texte, 13, gras: true);
                    y += TitreSection;
                }
                foreach (var ligne in section.Lignes)
                {
                    double h = Hauteur(ligne);
                    Texte(dc, ligne.Titre, new Point(8, y + Marge + 4), Titres - 16, texte);
                    foreach (var a in ligne.Absences)
                        dc.FillRectangle(Conge, new Rect(X(a.Colonne), y, a.Etendue * w, h));
                    foreach (var c in ligne.ColonnesSurcharge)
                        dc.FillRectangle(Surcharge, new Rect(X(c), y, w, h));
                    foreach (var b in ligne.Barres)
                        Barre(dc, b, new Rect(X(b.Colonne) + 1, y + Marge + b.Niveau * Niveau + 1, b.Etendue * w - 2, Niveau - 2), w);
                    foreach (var r in ligne.RendezVous)
                    {
                        // An appointment fills one day cell of its level, inset by 2 pixels on
                        // each side.
                        var zone = new Rect(X(r.Colonne) + 2, y + Marge + r.Niveau * Niveau + 2, w - 4, Niveau - 4);
                        // The colour index wraps over the 8 palette entries, so Couleur 10 picks
                        // entry 2 and Couleur −3 picks entry 3.
                        var couleur = Palette[Math.Abs(r.Couleur) % Palette.Length];
                        dc.DrawRectangle(new SolidColorBrush(couleur, 0.25), new Pen(new SolidColorBrush(couleur), 1), zone, 3, 3);
                        Texte(dc, r.Libelle, new Point(zone.X + 2, zone.Y + 3), zone.Width - 4, texte, 10);
                        zones.Add((zone, r));
                    }
                    y += h;
                    dc.DrawLine(trait, new Point(0, y), new Point(largeur, y));
                }
            }
            // The separator for the title column is drawn after the rows so that no section band
            // covers it.
            dc.DrawLine(trait, new Point(Titres, 0), new Point(Titres, Bounds.Height));

            // The day header, over the rows at the top of what shows.
            dc.FillRectangle(Ressource("Carte", ActualThemeVariant == ThemeVariant.Dark ? Brushes.Black : Brushes.White), new Rect(0, haut, largeur, Entete));
            // Only the month of Debut is shown, even if the period runs into the next month.
            Texte(dc, vm.Debut.ToString("MMMM yyyy"), new Point(8, haut + 12), Titres - 16, texte, 13, gras: true);
            var culture = CultureInfo.CurrentCulture.DateTimeFormat;
            for (int c = 0; c < vm.Jours.Count; c++)
            {
                var j = vm.Jours[c];
                var zone = new Rect(X(c), haut, w, Entete);
                if (j.Aujourdhui)
                    dc.FillRectangle(accent, zone.Deflate(2));
                else if (j.WeekEnd || j.Ferie is not null)
                    dc.FillRectangle(Ferme, zone);
                // Today's label is white on the accent fill, holidays use the secondary brush, and
                // other days use the normal text brush.
                var pinceau = j.Aujourdhui ? Brushes.White : j.Ferie is not null ? secondaire : texte;
                Texte(dc, culture.GetShortestDayName(j.Date.DayOfWeek), new Point(zone.X + 3, haut + 4), w - 4, pinceau, 10);
                // The first day of a month is bold to mark where the month begins.
                Texte(dc, j.Date.Day.ToString(), new Point(zone.X + 3, haut + 19), w - 4, pinceau, 13, gras: j.Date.Day == 1);
                // Header days are added after the bars, so where the header overlaps scrolled
                // rows, a hit test returns the day.
                zones.Add((zone, j));
            }
            dc.DrawLine(trait, new Point(0, haut + Entete), new Point(largeur, haut + Entete));
        }

        /// <summary>Une barre : sa couleur de chantier, ses jours chômés pâlis, un point sur les jours
        /// reportés ; carrée du côté où elle dépasse la période.</summary>
        private void Barre(DrawingContext dc, BarrePlanning b, Rect zone, double w)
        {
            var couleur = new SolidColorBrush(Palette[Math.Abs(b.Couleur) % Palette.Length]);
            dc.DrawRectangle(couleur, null, zone, 4, 4);
            if (b.CoupeeAvant)
                dc.FillRectangle(couleur, new Rect(zone.X, zone.Y, Math.Min(4, zone.Width), zone.Height));
            if (b.CoupeeApres)
                dc.FillRectangle(couleur, new Rect(Math.Max(zone.X, zone.Right - 4), zone.Y, Math.Min(4, zone.Width), zone.Height));
            // A null set of idle columns is treated as empty. Each pale overlay is clipped to the
            // bar rectangle.
            foreach (var c in b.ColonnesChomees ?? new HashSet<int>())
                dc.FillRectangle(Chome, new Rect(Titres + c * w, zone.Y, w, zone.Height).Intersect(zone));
            foreach (var c in b.ColonnesReportees)
                dc.DrawEllipse(Brushes.White, null, new Point(Titres + (c + 0.5) * w, zone.Bottom - 4), 2.5, 2.5);
            // The label is clipped to the bar so a long name cannot spill onto neighbouring cells.
            using (dc.PushClip(zone))
                Texte(dc, b.Libelle, new Point(zone.X + 6, zone.Y + 4), zone.Width - 8, Brushes.White);
            zones.Add((zone, b));
        }

        /// <summary>Ce qui est sous le point : le dernier dessiné d'abord, l'en-tête passe devant.</summary>
        private object? ElementA(Point p) => zones.LastOrDefault(z => z.Zone.Contains(p)).Element;

        /// <summary>Le jour de la colonne sous le point.</summary>
        private DateTime? Jour(Point p)
        {
            // For example, with a 50-pixel day width, X 300 gives floor(120 / 50) = 2, the third
            // day. A point in the title column is rejected by the X ≥ Titres test.
            int c = (int)Math.Floor((p.X - Titres) / Colonne);
            return Vm is { } vm && p.X >= Titres && c < vm.Jours.Count ? vm.Jours[c].Date : null;
        }

        public (Planning Barre, DateTime? DernierJour)? BarreA(Point p)
        {
            // Both a bar under the point and a day column are required; otherwise there is no
            // result.
            if (ElementA(p) is not BarrePlanning b || Jour(p) is not DateTime jour)
                return null;
            // A cut keeps the clicked day: none is possible on the bar's last day.
            return (b.Planning, jour >= b.Planning.Du.Date && jour < b.Planning.Au.Date ? jour : null);
        }

        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            base.OnPointerPressed(e);
            // Cuts only with scissors mode on, editing allowed and the left button down. The
            // pattern fails when DernierJour is null, so a click on a bar's last day cuts nothing
            // and the event is not marked handled.
            if (Vm is { ModeCiseaux: true, LectureSeule: false } && e.GetCurrentPoint(this).Properties.IsLeftButtonPressed
                && BarreA(e.GetPosition(this)) is (var barre, DateTime dernierJour))
            {
                // For example, a bar from the 3rd to the 5th clicked on the 4th keeps the 3rd and
                // 4th.
                gantt.Couper(barre, dernierJour);
                e.Handled = true;
            }
        }

        protected override void OnDoubleTapped(TappedEventArgs e)
        {
            base.OnDoubleTapped(e);
            // Bars open in the planning view model, and appointments open their note through
            // Fenetres.Ouvrir; other items and empty space do nothing.
            switch (ElementA(e.GetPosition(this)))
            {
                case BarrePlanning b:
                    gantt.Ouvrir(b.Planning);
                    break;
                case RendezVousPlanning r:
                    Fenetres.Ouvrir(r.Note);
                    break;
            }
        }

        protected override void OnPointerMoved(PointerEventArgs e)
        {
            base.OnPointerMoved(e);
            // Header days give a tooltip only when their Ferie value is set, and that value is
            // shown as is.
            var infobulle = ElementA(e.GetPosition(this)) switch
            {
                BarrePlanning b => $"{b.Planning.NomSalarie} — {b.Planning.NomChantier}\n"
                                   + $"{b.Planning.Du:dd/MM/yyyy} – {b.Planning.Au:dd/MM/yyyy}, {b.Planning.HeuresParJour:0.##} h\n{b.Libelle}",
                RendezVousPlanning r => r.Libelle,
                JourEntete { Ferie: { } ferie } => ferie,
                _ => null,
            };
            // The tooltip is set only when its content changes, so moving within one item does not
            // reset it.
            if (!Equals(ToolTip.GetTip(this), infobulle))
                ToolTip.SetTip(this, infobulle);
        }
    }
}
