using System;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Controls = Avalonia.Controls;
using Interactivity = Avalonia.Interactivity;
using Media = Avalonia.Media;

namespace DalsaLix.Services.AideEcran;

/// <summary>
/// Flèche d'assistance dessinée pour la manette, et témoin du vrai pointeur. Les entrées
/// elles-mêmes passent par EntreesAvalonia.
/// </summary>
public static class Fleches
{
    /// <summary>Remis à chaque mouvement de la manette; au repos la flèche disparaît.</summary>
    public static TimeSpan Repos { get; set; } = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Red marks the remote pointer, blue the local one.
    /// </summary>
    private static readonly Media.Color Rouge = Media.Color.FromRgb(0xFF, 0x3B, 0x30);
    private static readonly Media.Color Bleu = Media.Color.FromRgb(0x00, 0x7A, 0xFF);
    private static readonly TimeSpan DureeRond = TimeSpan.FromMilliseconds(400);

    /// <summary>
    /// Identifiants des pointeurs injectés par EntreesAvalonia; le suivi du vrai pointeur les ignore.
    /// </summary>
    internal static readonly System.Collections.Concurrent.ConcurrentDictionary<int, byte> Injectes = new();
    // Vrai pendant une injection: une sortie du pointeur n'efface alors pas la position suivie.
    internal static bool EnInjection;

    private static CalqueAssistance? _calque;
    private static Controls.Panel? _couche;
    private static (TopLevel f, Point p)? _client;
    private static TopLevel? _hote;

    /// <summary>Position de la flèche d'assistance, tant qu'elle est visible.</summary>
    public static Point? PositionAssistance => _calque is { Visible: true } c ? c.Position : null;

    /// <summary>Dernière position du vrai pointeur dans ce top-level.</summary>
    public static Point? PositionClient(TopLevel f) => _client is { } c && c.f == f ? c.p : null;

    /// <summary>
    /// Appelé par EntreesAvalonia avant d'injecter: déplace l'assistance et, sur un clic,
    /// ajoute un rond à l'endroit touché.
    /// </summary>
    public static void Assistance(TopLevel f, Point p, bool clic)
    {
        // A single calque exists, tied to one top-level. Switching windows removes it from the old
        // overlay layer first.
        if (_calque is null || _hote != f)
        {
            RetirerCalque();
            // Le calque va dans la couche de superposition, au-dessus des contrôles.
            if (OverlayLayer.GetOverlayLayer(f) is not { } couche) return;
            // Not hit-testable, so injected and real clicks pass through to the controls below.
            _calque = new CalqueAssistance { IsHitTestVisible = false };
            couche.Children.Add(_calque);
            (_couche, _hote) = (couche, f);
        }
        // Le calque couvre toute la zone client.
        _calque.Width = f.ClientSize.Width;
        // Resized on every move because the window may have changed size since the last one.
        _calque.Height = f.ClientSize.Height;
        _calque.Bouger(p, clic);
    }

    /// <summary>Plus de manette: le calque ne sert plus.</summary>
    public static void Effacer()
    {
        RetirerCalque();
        _client = null;
    }

    private static void RetirerCalque()
    {
        if (_calque != null)
        {
            _calque.Arreter();
            _couche?.Children.Remove(_calque);
        }
        _calque = null;
        _couche = null;
        _hote = null;
    }

    private sealed class CalqueAssistance : Controls.Control
    {
        public Point Position { get; private set; }
        /// <summary>
        /// Visible for Repos (5 s by default) after the last Bouger. No hide event is needed; the
        /// timer redraws until it expires.
        /// </summary>
        public bool Visible => DateTime.UtcNow - _dernier < Repos;
        private DateTime _dernier;
        // Les clics récents, dessinés en ronds qui s'estompent.
        private readonly System.Collections.Generic.List<(Point p, DateTime quand)> _ronds = new();
        private readonly Avalonia.Threading.DispatcherTimer _minuteur = new() { Interval = TimeSpan.FromMilliseconds(33) };

        public CalqueAssistance()
        {
            _minuteur.Tick += (_, _) =>
            {
                // Rings older than 400 ms are dropped on each tick of about 30 per second.
                _ronds.RemoveAll(r => DateTime.UtcNow - r.quand > DureeRond);
                InvalidateVisual();
                // The timer stops itself once nothing remains to animate. Bouger restarts it.
                if (!Visible && _ronds.Count == 0) _minuteur.Stop();
            };
        }

        public void Bouger(Point p, bool clic)
        {
            Position = p;
            _dernier = DateTime.UtcNow;
            if (clic) _ronds.Add((p, _dernier));
            InvalidateVisual();
            _minuteur.Start();
        }

        public void Arreter() => _minuteur.Stop();

        public override void Render(Media.DrawingContext dc)
        {
            var maintenant = DateTime.UtcNow;
            foreach (var (point, quand) in _ronds)
            {
                // Rond rouge qui s'élargit et s'efface après le clic.
                var t = Math.Min(1, (maintenant - quand) / DureeRond);
                using (dc.PushOpacity(1 - t))
                    dc.DrawEllipse(null, new Media.Pen(new Media.SolidColorBrush(Rouge), 3), point, 4 + 22 * t, 4 + 22 * t);
            }
            if (Visible) Dessiner(dc, Position, Rouge, T.Aide_FlecheAssistance);
        }
    }

    /// <summary>
    /// Témoin bleu à la dernière position du vrai pointeur dans ce top-level.
    /// </summary>
    public static void DessinerClient(Media.DrawingContext dc, TopLevel w)
    {
        if (PositionClient(w) is { } p) Dessiner(dc, p, Bleu, T.Aide_FlecheClient);
    }

    private static void Dessiner(Media.DrawingContext dc, Point p, Media.Color couleur, string texte)
    {
        var flèche = new Media.StreamGeometry();
        using (var c = flèche.Open())
        {
            c.BeginFigure(new Point(0, 0), true);
            // Arrow outline with its tip at (0,0), so the translation puts the tip exactly on p.
            foreach (var (x, y) in new[] { (0.0, 17.0), (4.5, 13.0), (8, 20.5), (10.5, 19.5), (7, 12.5), (12.5, 12.5) })
                c.LineTo(new Point(x, y), true);
            c.EndFigure(true);
        }
        using (dc.PushTransform(Matrix.CreateTranslation(p.X, p.Y)))
            dc.DrawGeometry(new Media.SolidColorBrush(couleur), new Media.Pen(Media.Brushes.White, 1.5, lineJoin: Media.PenLineJoin.Round), flèche);

        var étiquette = new Media.FormattedText(texte, System.Globalization.CultureInfo.CurrentUICulture,
            Media.FlowDirection.LeftToRight,
            new Media.Typeface(Media.Typeface.Default.FontFamily, weight: Media.FontWeight.SemiBold), 11, Media.Brushes.White);
        // The label sits below and to the right of the tip, clear of the arrow, which ends at y
        // 20.5. It has 7 px of padding on each side.
        var boîte = new Rect(p.X + 14, p.Y + 18, étiquette.Width + 14, 18);
        dc.DrawRectangle(new Media.SolidColorBrush(couleur), new Media.Pen(Media.Brushes.White),
            boîte, 9, 9);
        dc.DrawText(étiquette, new Point(boîte.X + 7, boîte.Y + (18 - étiquette.Height) / 2));
    }

    /// <summary>Top-levels dont le vrai pointeur est déjà suivi.</summary>
    private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<TopLevel, object> _suivies = new();

    /// <summary>
    /// Suit le vrai pointeur de ce top-level, sans les pointeurs injectés.
    /// </summary>
    public static void Suivre(TopLevel w)
    {
        // Handlers are added only once per top-level. The weak table does not keep closed windows
        // alive.
        if (!_suivies.TryAdd(w, new object())) return;
        w.AddHandler(InputElement.PointerMovedEvent, (_, e) =>
        {
            if (!Injectes.ContainsKey(e.Pointer.Id))
                _client = (w, e.GetPosition(w));
        }, Interactivity.RoutingStrategies.Tunnel | Interactivity.RoutingStrategies.Bubble, handledEventsToo: true);
        w.AddHandler(InputElement.PointerExitedEvent, (_, e) =>
        {
            // Only clears when the exit is for the window currently tracked, so leaving another
            // window does not erase this one's position.
            if (!EnInjection && !Injectes.ContainsKey(e.Pointer.Id) && _client is { } c && c.f == w)
                _client = null;
        }, Interactivity.RoutingStrategies.Direct, handledEventsToo: true);
    }
}
