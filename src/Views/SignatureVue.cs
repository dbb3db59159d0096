/*
 * Accepts the signature sheet only when its SignatureViewModel reports no refusal; a refusal
 * becomes the shown error and the sheet stays open.
 */
using Avalonia;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using DalsaLix;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class SignatureVue : FeuilleVue
{
    public SignatureVue() => InitializeComponent();

    protected override void Accepter(object sender, RoutedEventArgs e)
    {
        Focus();
        if (DataContext is SignatureViewModel vm)
        {
            if (vm.Refus is { } refus) { vm.Erreur = refus; return; }
        }
        // Also reached when DataContext is not a SignatureViewModel, so no check applies then.
        Terminer(true);
    }
}
