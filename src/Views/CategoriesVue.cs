/*
 * FicheVue-based Avalonia view; constructing it only builds the controls declared in its markup.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using DalsaLix.Models;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class CategoriesVue : FicheVue
{
    public CategoriesVue()
    {
        InitializeComponent();
    }
}
