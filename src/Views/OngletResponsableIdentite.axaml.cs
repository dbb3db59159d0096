using Avalonia.Controls;

namespace DalsaLix.Views;

/// <summary>
/// L'identité d'un responsable : nom, e-mails, téléphone et langue de ses messages ; les liaisons
/// attendent un ResponsableViewModel.
/// </summary>
public partial class OngletResponsableIdentite : OngletFiche
{
    public OngletResponsableIdentite()
    {
        InitializeComponent();
    }
}
