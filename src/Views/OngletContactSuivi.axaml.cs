/*
 * Declares a view deriving from OngletFiche whose constructor only loads its XAML layout.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using DalsaLix.Models;
using DalsaLix.ViewModels;

namespace DalsaLix.Views
{
    public partial class OngletContactSuivi : OngletFiche
    {
        public OngletContactSuivi()
        {
            // Builds the controls from markup; named controls stay unset until this runs.
            InitializeComponent();
        }
    }
}
