/*
 * Avalonia view class deriving from OngletFiche; its constructor only loads the paired XAML
 * markup.
 */
using Avalonia.Controls;
using Avalonia.Input;
using DalsaLix.ViewModels;
using System.Runtime.CompilerServices;
using DalsaLix.Services;

namespace DalsaLix.Views;

public partial class OngletSalarieBulletins : OngletFiche
{
    public OngletSalarieBulletins()
    {
        InitializeComponent();
    }
}
