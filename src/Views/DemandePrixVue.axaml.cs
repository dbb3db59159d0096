/*
 * A FicheVue-based view whose constructor only calls InitializeComponent.
 */
using DalsaLix.Models;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class DemandePrixVue : FicheVue
{
    public DemandePrixVue()
    {
        InitializeComponent();
    }
}
