/*
 * Avalonia view deriving from FicheVue; its constructor just loads the XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Input;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class BulletinVue : FicheVue
{
    public BulletinVue()
    {
        InitializeComponent();
    }
}
