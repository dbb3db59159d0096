/*
 * Avalonia view deriving from OngletFiche; its constructor only builds controls from the paired
 * markup.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.Views
{
    public partial class OngletTiersFactures : OngletFiche
    {
        /// <summary>
        /// Controls exist only after this call, so later code must run after it.
        /// </summary>
        public OngletTiersFactures() => InitializeComponent();
    }
}
