/*
 * Avalonia view subclassing FicheVue, whose constructor only loads its AXAML layout.
 */
using Avalonia.Controls;
using Avalonia.Input;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class ContactsVue : FicheVue
{
    public ContactsVue()
    {
        // Builds the controls declared in the AXAML before the view is used.
        InitializeComponent();
    }
}
