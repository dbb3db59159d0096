/*
 * Adds tab-menu helpers to the shell window: opening the tabs menu calls BasculerBarre, each shell
 * tab becomes a menu item that activates it when clicked, and a helper binds a key gesture to an
 * action.
 */
using System;
using System.CodeDom.Compiler;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Input;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

#nullable disable
namespace DalsaLix.Views
{
    public partial class ShellWindow : Window
    {
        private void OuvrirMenuOnglets(object _, RoutedEventArgs __)
        {
            BasculerBarre();
        }

        private Control ConstruireItemMenuOnglet(DalsaLix.ViewModels.OngletShell onglet)
        {
            var item = new MenuItem { Header = onglet.Titre };
            // Only the active tab gets the check icon; the other items have none.
            item.Icon = onglet.EstActif
                ? new PathIcon { Data = Geometrie("IconeCoche") }
                : null;
            // Clicking sets the shell's active tab to this one.
            item.Click += (_, _) => shell.Actif = onglet;
            return item;
        }

        private void Raccourci(string geste, Action action)
        {
            // The gesture text is parsed at registration, so an invalid string throws here.
            KeyBindings.Add(new KeyBinding
            {
                Gesture = KeyGesture.Parse(geste),
                Command = new RelayCommand(action)
            });
        }
    }
}
