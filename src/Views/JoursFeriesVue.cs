using System.CodeDom.Compiler;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class JoursFeriesVue : FeuilleVue
{
    public JoursFeriesVue()
    {
        InitializeComponent();
    }
}
