/*
 * Avalonia view derived from FicheVue; its constructor only loads the controls declared in its
 * markup.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class BulletinVue : FicheVue
{
    public BulletinVue()
    {
        InitializeComponent();
    }
}
