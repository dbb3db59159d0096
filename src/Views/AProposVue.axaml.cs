/*
 * Builds the about page and fills its version text from the running assembly's version.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace DalsaLix.Views;

public partial class AProposVue : FeuilleVue
{
    public AProposVue()
    {
        InitializeComponent();
        Version.Text = DalsaLix.Services.Langues.F(T.Apropos_Version, typeof(AProposVue).Assembly.GetName().Version?.ToString(3));
    }
}
