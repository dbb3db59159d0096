using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace DalsaLix.Views;

/// <summary>
/// Un formulaire présenté en feuille : il signale sa réponse par <see cref="Terminee"/> sans connaître
/// celui qui l'accueille.
/// </summary>
public class FeuilleVue : UserControl
{
    /// <summary>
    /// Uses the UserControl theme, so subclasses need no theme of their own.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(UserControl);
    public event Action<bool?>? Terminee;

    protected FeuilleVue() => Focusable = true;
    /// <summary>
    /// Does nothing when no host has subscribed.
    /// </summary>
    protected void Terminer(bool? reponse) => Terminee?.Invoke(reponse);
    /// <summary>
    /// Taking focus first moves it off any field being edited before the answer is reported.
    /// </summary>
    protected virtual void Accepter(object sender, RoutedEventArgs e) { Focus(); Terminer(true); }
    protected void Refuser(object sender, RoutedEventArgs e) => Terminer(null);
}
