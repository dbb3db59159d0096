/*
 * A sheet view with no behaviour of its own beyond FeuilleVue; InitializeComponent builds its
 * content from its markup.
 */
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Transformation;
using Avalonia.Threading;
using DalsaLix.Models;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class FeuilleBudgetVue : FeuilleVue
{
    public FeuilleBudgetVue()
    {
        InitializeComponent();
    }
}
