/*
 * A FeuilleVue view whose constructor only loads its Avalonia markup.
 */
using Avalonia.Controls;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class EnvoiPdfVue : FeuilleVue
{
    public EnvoiPdfVue()
    {
        InitializeComponent();
    }
}
