using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.VisualTree;
using DalsaLix.Services;

namespace DalsaLix.Views;

/// <summary>
/// <c>Danse.Active="True"</c> : l'élément (le logo) se balance doucement tant qu'il est affiché,
/// signe que l'application travaille. Rien ne bouge quand le système demande moins d'animations.
/// </summary>
public abstract class Danse
{
    public static readonly AttachedProperty<bool> ActiveProperty =
        AvaloniaProperty.RegisterAttached<Danse, Visual, bool>("Active");

    public static bool GetActive(Visual v) => v.GetValue(ActiveProperty);
    public static void SetActive(Visual v, bool valeur) => v.SetValue(ActiveProperty, valeur);

    /// <summary>Une oscillation complète, en secondes.</summary>
    private const double Periode = 2.4;

    static Danse()
    {
        ActiveProperty.Changed.AddClassHandler<Visual>((v, _) =>
        {
            v.AttachedToVisualTree -= Commencer;
            if (GetActive(v) && !ApparenceShell.AnimationsReduitesParLeSysteme())
            {
                v.AttachedToVisualTree += Commencer;
                if (v.IsAttachedToVisualTree())
                    Pas(v, TimeSpan.Zero);
            }
        });
    }

    private static void Commencer(object? sender, VisualTreeAttachmentEventArgs e) => Pas((Visual)sender!, TimeSpan.Zero);

    /// <summary>Une image de la danse : un léger balancement et un petit saut ; la suivante est
    /// demandée tant que l'élément est affiché et actif.</summary>
    private static void Pas(Visual v, TimeSpan temps)
    {
        if (!GetActive(v) || TopLevel.GetTopLevel(v) is not { } fenetre)
            return;
        double phase = temps.TotalSeconds * 2 * Math.PI / Periode;
        v.RenderTransform = new TransformGroup
        {
            Children =
            {
                new RotateTransform(4 * Math.Sin(phase)),
                new TranslateTransform(0, -3 * Math.Abs(Math.Sin(phase))),
            },
        };
        fenetre.RequestAnimationFrame(t => Pas(v, t));
    }
}
