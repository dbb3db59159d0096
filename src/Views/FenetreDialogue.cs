using Avalonia;
using Avalonia.Controls;
using Avalonia.Logging;

namespace DalsaLix.Views;

/// <summary>
/// Une Window modale qui accueille une <see cref="FeuilleVue"/> et renvoie sa réponse à l'appelant
/// via Close(reponse).
/// </summary>
public sealed class FenetreDialogue : Window
{
    public FenetreDialogue(FeuilleVue vue, string titre)
    {
        Title = titre;
        Content = new Border { Padding = new Thickness(24), Child = vue };
        // The window fits the sheet's size, so the sheet's min and max widths bound the dialog.
        SizeToContent = SizeToContent.WidthAndHeight;
        CanResize = false;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        // The sheet's answer becomes the dialog result: true, false, or null for cancel.
        vue.Terminee += reponse => Close(reponse);
    }
}
